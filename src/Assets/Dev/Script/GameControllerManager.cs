/*
 * Lets the player rearrange the on-screen touch buttons. OpenConfig takes a completion callback
 * and starts a per-frame coroutine that moves or rescales the buttons according to the selected
 * mode. The coroutine saves the layout once the exit handler clears IsConfig. The toggle handlers
 * switch the mode, and the initialize handler restores the layout captured at startup. Start
 * captures those defaults, then applies any saved layout, and the order of the buttons array is
 * the shared key between saved entries, default slots and the buttons themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game;
using UnityEngine.UI;

namespace Game
{
    public class GameControllerManager : SingletonMonoBehaviour<GameControllerManager>
    {
        public GameObject ConfigMenu;
        public MyTouchObject Axis;
        public MyTouchButton Search;
        public MyTouchButton Menu;
        public MyTouchButton Sound;
        public MyTouchButton Hint;
        /// <summary>
        /// Rebuilt in Start as Search, Menu, Sound, Hint; this order decides which saved entry and
        /// default slot belongs to which button, so reordering it would mismatch existing saved
        /// layouts.
        /// </summary>
        public MyTouchButton[] buttons;
        public Toggle MoveToggle;
        public Toggle ZoomOutToggle;
        public Toggle ZoomInToggle;
        public Toggle InitializeToggle;

        /// <summary>
        /// True while the edit coroutine runs; setting it false makes the coroutine save and finish
        /// on its next frame.
        /// </summary>
        public bool IsConfig;

        enum ConfigType
        {
            Move,
            ZoomIn,
            ZoomOut,
        }

        /// <summary>
        /// Scene layout captured in Start, parallel to buttons by index; the initialize handler
        /// restores from these.
        /// </summary>
        Vector3[] initPosition;
        Vector3[] initScale;

        /// <summary>
        /// Callback given to OpenConfig, invoked once when editing ends and then cleared.
        /// </summary>
        Action endAction;
        ConfigType _type;


        // Use this for initialization
        void Start()
        {
            Search.SetActive(false);

            buttons = new MyTouchButton[] { Search, Menu, Sound, Hint };

            initPosition = new Vector3[buttons.Length];
            initScale = new Vector3[buttons.Length];
            // Defaults are read before LoadKeyConfig runs, so they hold the scene layout rather
            // than the saved one.
            for (int I = 0; I < buttons.Length; I++)
            {
                initPosition[I] = buttons[I].transform.localPosition;
                initScale[I] = buttons[I].transform.localScale;
            }
            Hint.SetActive(false);

            LoadKeyConfig();
        }
        

        public void OpenConfig(System.Action endAction)
        {
            this.endAction = endAction;

            // Clears every child toggle and then selects the first, so each session starts in Move
            // mode; every child of ConfigMenu is expected to carry a Toggle.
            for (int I = 0; I < ConfigMenu.transform.childCount; I++)
            {
                ConfigMenu.transform.GetChild(I).GetComponent<Toggle>().isOn = false;
            }
            ConfigMenu.transform.GetChild(0).GetComponent<Toggle>().isOn = true;

            _type = ConfigType.Move;

            ConfigMenu.SetActive(true);
            // Search is made visible while configuring so it can be placed and sized like the
            // others.
            Search.SetActive(true);

            StartCoroutine(ConfigButton());
        }

        IEnumerator ConfigButton()
        {
            IsConfig = true;

            // Runs once per frame until IsConfig goes false; endAction must be set by then because
            // it is invoked directly.
            while (true)
            {
                if (!IsConfig)
                {
                    SaveKeyConfig();

                    endAction();
                    endAction = null;
                    yield break;
                }

                for (int I = 0; I < buttons.Length; I++)
                {
                    MyTouchInfo touch = MyTouch.GetTouchInfo(buttons[I].name);

                    switch (_type)
                    {
                        case ConfigType.Move:
                            if (touch.IsDrag)
                            {
                                Vector3 target = buttons[I].transform.localPosition;
                                // Only x and y of the drag delta are added, so the button keeps
                                // its local z.
                                target += new Vector3(touch.DragDeltaVector.x, touch.DragDeltaVector.y, 0);
                                buttons[I].transform.localPosition = target;
                            }
                            break;

                        case ConfigType.ZoomOut:
                            if (touch.IsDown)
                            {
                                Vector3 target = buttons[I].transform.localScale;
                                // Each tap shrinks by 0.1 with a floor of 0.1, e.g. 0.15 becomes
                                // max(0.1, 0.05) = 0.1; z scale is left alone.
                                target.x = Mathf.Max(0.1f, target.x - 0.1f);
                                target.y = Mathf.Max(0.1f, target.y - 0.1f);
                                buttons[I].transform.localScale = target;
                            }
                            break;

                        case ConfigType.ZoomIn:
                            if (touch.IsDown)
                            {
                                Vector3 target = buttons[I].transform.localScale;
                                // Growth has no upper bound: each tap adds 0.1, so 1.0 becomes
                                // 1.1.
                                target.x += 0.1f;
                                target.y += 0.1f;
                                buttons[I].transform.localScale = target;
                            }
                            break;
                    }

                }

                yield return null;
            }
        }

        public void SaveKeyConfig()
        {
            // A fresh array replaces any previous one, with one entry per button in buttons order.
            ConfigData.Instance.KeyConfigs = new ConfigData.KeyConfig[buttons.Length];

            for (int I = 0; I < buttons.Length; I++)
            {
                ConfigData.Instance.KeyConfigs[I] = new ConfigData.KeyConfig();
                ConfigData.Instance.KeyConfigs[I].Position = buttons[I].transform.localPosition;
                ConfigData.Instance.KeyConfigs[I].Scale = buttons[I].transform.localScale;
            }
        }

        public void LoadKeyConfig()
        {
            // With nothing saved, the layout captured in Start stays in place.
            if (ConfigData.Instance.KeyConfigs == null)
            {
                return;
            }

            // Entries are applied by index, so the saved array must not be longer than buttons.
            for (int I = 0; I < ConfigData.Instance.KeyConfigs.Length; I++)
            {
                ConfigData.KeyConfig key = ConfigData.Instance.KeyConfigs[I];

                buttons[I].transform.localPosition = key.Position;
                buttons[I].transform.localScale = key.Scale;
            }
        }

        public void On移動()
        {
            // Toggle events also fire when a toggle turns off, so only the newly selected toggle
            // changes the mode; the hint message appears the first time only, because the flag is
            // recorded before it is shown.
            if (MoveToggle.isOn)
            {
                _type = ConfigType.Move;
                if (!SaveData.Instance.IsFlag(SaveData.Flags.ボタンコンフィグ＿移動))
                {
                    SaveData.Instance.SetFlag(SaveData.Flags.ボタンコンフィグ＿移動, true);
                    SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("移動したいボタンをドラッグしてください", null);
                }

            }
        }

        public void On小さく()
        {
            if (ZoomOutToggle.isOn)
            {
                _type = ConfigType.ZoomOut;
                if (!SaveData.Instance.IsFlag(SaveData.Flags.ボタンコンフィグ＿小さく))
                {
                    SaveData.Instance.SetFlag(SaveData.Flags.ボタンコンフィグ＿小さく, true);
                    SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("小さくしたいボタンをタップしてください", null);
                }
            }
        }

        public void On大きく()
        {
            if (ZoomInToggle.isOn)
            {
                _type = ConfigType.ZoomIn;
                if (!SaveData.Instance.IsFlag(SaveData.Flags.ボタンコンフィグ＿大きく))
                {
                    SaveData.Instance.SetFlag(SaveData.Flags.ボタンコンフィグ＿大きく, true);
                    SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("大きくしたいボタンをタップしてください", null);
                }
            }
        }

        public void On終了()
        {
            // The coroutine sees this on its next frame, saves the layout and calls endAction.
            IsConfig = false;

            SingletonMonoBehaviour<PauseManager>.Instance.pausing = false;
            ConfigMenu.SetActive(false);
        }

        public void On初期化()
        {
            // Restores the defaults captured in Start only when the first choice, OK, is picked;
            // nothing is persisted until the exit handler ends editing.
            if (InitializeToggle.isOn)
            {
                SingletonMonoBehaviour<GameChoiceDialog>.Instance.ShowChoice("本当にキー情報を初期化をしますか？", new string[] { "OK", "CANCEL" },
                    (int _button) =>
                    {
                        if (_button == 0)
                        {
                            for (int I = 0; I < buttons.Length; I++)
                            {
                                buttons[I].transform.localPosition = initPosition[I];
                                buttons[I].transform.localScale = initScale[I];
                            }
                        }
                        // Whatever was chosen, the toggle for the current mode is turned back on,
                        // moving the selection off the initialize toggle; _type is unchanged, so
                        // the active mode carries on.
                        switch (_type)
                        {
                            case ConfigType.Move:
                                MoveToggle.isOn = true;
                                break;
                            case ConfigType.ZoomIn:
                                ZoomInToggle.isOn = true;
                                break;
                            case ConfigType.ZoomOut:
                                ZoomOutToggle.isOn = true;
                                break;
                        }
                    });
            }
        }
    }
}
