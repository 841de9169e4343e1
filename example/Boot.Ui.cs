// The start: the canvas of 常駐 (touch controls, windows and dialogs), each wired to the handlers its buttons call.
using Game;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Boot
    {
        // Builds every window under the canvas; returns Information (to be hidden once awake).
        static GameObject Canvas(Transform canvas)
        {
            // Full swaps the plain Transform of the Canvas root for a RectTransform of 640 by
            // 1136, the same size as the scaler's reference resolution below. The old Transform
            // reference would no longer point at the object's transform, so the variable is
            // reassigned from the result.
            canvas = Full(canvas.gameObject).transform; // now a RectTransform
            canvas.gameObject.AddComponent<Canvas>();
            var scaler = canvas.gameObject.AddComponent<CanvasScaler>();
            // This is a portrait reference of 640 wide by 1136 tall. Every hard-coded position in
            // this file, such as the touch buttons at ±250 and ±480, is measured against it.
            scaler.referenceResolution = new Vector2(640, 1136);
            // In Unity a match value of 0 weighs only width when the scaler scales, so a wider
            // screen scales the UI up and a taller one only gives more vertical room.
            scaler.matchWidthOrHeight = 0;
            // Sibling order is draw order in Unity UI: later children are drawn over earlier ones.
            // So the touch controls sit at the bottom and Dialogs, built last, sit on top.
            Controls(canvas);
            MessageWindow(canvas);
            Battle(canvas);
            // MenuWindow builds the menu first, then MessageLog adds the log window after it. The
            // log window object goes into the menu's 会話ログ field, which gives the menu the window
            // to open.
            MenuWindow(canvas).会話ログ = MessageLog(canvas);
            MiniStatus(canvas);
            StatusWindow(canvas);
            ItemWindow(canvas);
            Tokugi(canvas);
            ChoiceCharacter(canvas);
            Config(canvas);
            SoundConfig(canvas);
            // Information is built before NameInput and Dialogs, so those draw above it. Start
            // takes the returned object and hides it only after every root has been activated
            // once.
            var information = Information(canvas);
            NameInput(canvas);
            Dialogs(canvas);
            return information;
        }

        // The debug tools, a canvas of their own (DebugCanvas hides its children while a script runs): the item menu's
        // button (its child 0 the window: a row of name, count, + and - that it clones for each item; 閉じる) and 全快.
        static void DebugTools(Transform canvas)
        {
            // The debug tools live on a second canvas that is a separate root. They therefore draw
            // independently of the game canvas, with no CanvasScaler.
            canvas = Full(canvas.gameObject).transform;
            canvas.gameObject.AddComponent<Canvas>();
            canvas.gameObject.AddComponent<DebugCanvas>();
            // The item-menu button has no label, so its first child is the window built next
            // (child 0) and the caption text follows it.
            var open = Btn("アイテム増減", canvas, null, false);
            // The menu component sits on the opening button itself, so the window, caption and
            // rows are all children of that button.
            var menu = open.gameObject.AddComponent<DebugItemMenu>();
            open.onClick.AddListener(menu.Open);
            var window = Go("アイテム増減ウィンドウ", menu.transform, false).transform;
            Txt("アイテム増減", menu.transform, "アイテム増減");
            menu.Content = Go("Content", window).transform;
            // Only this one template row exists under Content. It holds name, count, + and -, and
            // the menu clones it for each item.
            var row = Go("項目", menu.Content).transform;
            Txt("アイテム名", row);
            Txt("個数", row);
            // Relay first looks for an overload taking a GameObject. If Add takes one, it receives
            // the pressed + button, from which the row is reachable. A clone's Relay points at the
            // clone's own menu reference, as the Relay summary describes.
            Relay.Add(MyBtn("+", row, null).gameObject, menu, nameof(DebugItemMenu.Add));
            Relay.Add(MyBtn("-", row, null).gameObject, menu, nameof(DebugItemMenu.Dec));
            Btn("閉じる", window, menu.Close);
            var zenkai = Btn("全快", canvas, null);
            // The DebugZenkai component is created on the 全快 button and its handler is added after
            // it exists. That is why the button is built with a null listener.
            zenkai.onClick.AddListener(zenkai.gameObject.AddComponent<DebugZenkai>().OnClick);
        }

        // The field's touch controls: the joystick area, the buttons (named as their touch names) and the layout editor.
        static void Controls(Transform canvas)
        {
            var gcm = Go("GameControllerManager", canvas).AddComponent<GameControllerManager>();
            // The joystick area is resized by Full to the whole 640 by 1136 reference rect, so a
            // touch anywhere that no button catches falls on it.
            var axis = Full(Go("Axis", gcm.transform));
            // The Image gives the area a graphic for Unity's UI raycasts. Without one, touches
            // would pass through it.
            axis.AddComponent<Image>();
            gcm.Axis = axis.AddComponent<MyTouchObject>();
            gcm.Axis.touchName = "Axis";
            Go("AxisCursor", axis.transform).AddComponent<Image>().gameObject.AddComponent<MyInputAxis>();
            // Positions are local offsets from the centre of a rect whose half-extents are 320 by
            // 568. For example, Menu at (250, 480) sits near the top-right corner and Sound at
            // (-250, 480) sits near the top-left.
            gcm.Search = Touch("Search", gcm.transform, 220, -400);
            gcm.Hint = Touch("Hint", gcm.transform, 100, -480);
            gcm.Menu = Touch("Menu", gcm.transform, 250, 480);
            gcm.Sound = Touch("Sound", gcm.transform, -250, 480);
            // The layout-editor toggles start hidden under ConfigMenu.
            gcm.ConfigMenu = Go("ConfigMenu", gcm.transform, false);
            var menu = gcm.ConfigMenu.transform;
            gcm.MoveToggle = Tgl("移動", menu);
            gcm.ZoomOutToggle = Tgl("小さく", menu);
            gcm.ZoomInToggle = Tgl("大きく", menu);
            gcm.InitializeToggle = Tgl("初期化", menu);
            var end = Tgl("終了", menu);
            // Group's listeners are added before the handlers below, so they run first. Turning 移動
            // on makes Group switch the other toggles off, each of which fires that toggle's own
            // handler, and only then does On移動 run.
            Group(gcm.MoveToggle, gcm.ZoomOutToggle, gcm.ZoomInToggle, gcm.InitializeToggle, end);
            // The handler ignores the value, so it runs both when the toggle is turned on and when
            // Group turns it off.
            gcm.MoveToggle.onValueChanged.AddListener(on => gcm.On移動());
            gcm.ZoomOutToggle.onValueChanged.AddListener(on => gcm.On小さく());
            gcm.ZoomInToggle.onValueChanged.AddListener(on => gcm.On大きく());
            gcm.InitializeToggle.onValueChanged.AddListener(on => gcm.On初期化());
            // Only 終了 checks the value, so On終了 runs only when it is switched on, never when Group
            // switches it off.
            end.onValueChanged.AddListener(on => { if (on) gcm.On終了(); });
        }

        /// <summary>
        /// The touch name equals the object name, so a button can be found either way. The Image
        /// makes it a UI raycast target.
        /// </summary>
        static MyTouchButton Touch(string name, Transform parent, float x, float y)
        {
            var go = Go(name, parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            go.AddComponent<Image>();
            var b = go.AddComponent<MyTouchButton>();
            b.touchName = name;
            return b;
        }

        static void MessageWindow(Transform canvas)
        {
            var mw = Go("MessageWindowController", canvas).AddComponent<MessageWindowController>();
            // The message window, its speaker nameplate and the choice panel are all created
            // inactive.
            mw.MessageWindow = Go("MessageWindow", mw.transform, false);
            mw.MessageWindow.AddComponent<Image>();
            mw.Message = Txt("メッセージ", mw.MessageWindow.transform);
            mw.NameWindow = Go("NameWindow", mw.MessageWindow.transform, false);
            mw.Name = Txt("話す人", mw.NameWindow.transform);
            mw.Choice = Go("Choice", mw.transform, false);
            mw.Choice.AddComponent<Image>();
            // Content is nested as Choice/Viewport/Content and assigned to no field, so it is
            // reachable only by that path.
            Go("Content", Go("Viewport", mw.Choice.transform).transform);
        }

        static void Battle(Transform canvas)
        {
            var bc = Go("BattleController", canvas).AddComponent<BattleController>();
            var screen = Go("戦闘", bc.transform).transform;
            bc.Enemy = Go("敵", screen).AddComponent<Image>();
            bc.BattleStatus = Go("BattleStatus", screen).AddComponent<BattleStatus>();
            bc.BattleStatus.Content = Go("Content", bc.BattleStatus.transform).transform;
            // Three party rows, 仲間1 to 仲間3, each hold an Info child whose four texts carry the
            // row's index. Row 2, for example, has 名前2, 体力2, 精神2 and 状態2.
            for (int i = 1; i <= 3; i++)
            {
                var row = Go("仲間" + i, bc.BattleStatus.Content);
                row.AddComponent<Image>();
                var info = Go("Info", row.transform).transform;
                foreach (var n in new[] { "名前", "体力", "精神", "状態" }) Txt(n + i, info);
            }
            bc.BattleStatus.Cursor = Go("Cursor", bc.BattleStatus.transform).AddComponent<Image>();
            bc.BattleMessage = Go("BattleMessage", screen).AddComponent<BattleMessage>();
            bc.BattleMessage.Text = Txt("戦闘メッセージ", bc.BattleMessage.transform);
            var cmd = Go("BattleCommand", screen).AddComponent<BattleCommand>();
            bc.BattleCommand = cmd;
            cmd.Name = Txt("行動する人", cmd.transform);
            cmd.Commands = Go("Commands", cmd.transform);
            Btn("たたかう", cmd.Commands.transform, cmd.OnAttack);
            Btn("身をまもる", cmd.Commands.transform, cmd.OnDefense);
            Btn("どうぐ", cmd.Commands.transform, cmd.OnItem);
            Btn("とくぎ", cmd.Commands.transform, cmd.OnSkill);
            Btn("にげる", cmd.Commands.transform, cmd.OnRunaway);
            Btn("もどる", cmd.Commands.transform, cmd.OnBack);
            // The same builder makes both the item list and the skill list, so both are BattleItem
            // components with their own template and やめる button.
            bc.BattleItem = BattleList("どうぐリスト", screen);
            bc.BattleSkill = BattleList("とくぎリスト", screen);
            var debug = Go("DebugEnemyStatus", screen, false);
            var content = Go("Content", Go("Viewport", debug.transform).transform).transform;
            // This adds five texts, 敵の数値0 to 敵の数値4, under a hidden scroll content.
            for (int i = 0; i < 5; i++) Txt("敵の数値" + i, content);
            // Set writes through reflection to an instance field named DebugEnemyStatus, public or
            // not, because that field is not assigned directly here.
            Set(bc, "DebugEnemyStatus", debug);
            // AnyTouch is the last child of the battle screen, so once shown it draws above
            // everything else there. It covers the full reference rect and starts inactive.
            var touch = Full(Go("AnyTouch", screen, false));
            touch.AddComponent<Image>();
            bc.AnyTouch = touch.AddComponent<MyTouchEvent>();
        }

        static BattleItem BattleList(string name, Transform parent)
        {
            var list = Go(name, parent).AddComponent<BattleItem>();
            list.Content = Go("Content", list.transform).transform;
            // The row template lives under the inactive Prefabs holder. Its two texts are children
            // 0 and 1, holding the entry and its value.
            var row = Template(name + "の項目", typeof(RectTransform), typeof(Image), typeof(Button));
            Txt("項目", row.transform);
            Txt("項目の値", row.transform);
            // The list keeps the template's Button as its prefab reference.
            list.Prefab = row.GetComponent<Button>();
            Btn("やめる", list.transform, list.OnCancel);
            return list;
        }

        // 会話ログ: the window is the object itself.
        static GameObject MessageLog(Transform canvas)
        {
            var window = Go("ログ画面", canvas, false);
            window.AddComponent<Image>();
            var log = window.AddComponent<MessageLog>();
            // The log row template has only a RectTransform, with a single text added under it.
            log.logItemPrefab = Template("LogItem", typeof(RectTransform));
            Txt("ログ", log.logItemPrefab.transform);
            log.scroll = Go("ScrollView", window.transform).AddComponent<ScrollRect>();
            // Content sits under ScrollView/Viewport and is stored as a GameObject.
            log.content = Go("Content", Go("Viewport", log.scroll.transform).transform);
            Btn("とじる", window.transform, log.Close);
            return window;
        }

        static Menu MenuWindow(Transform canvas)
        {
            var menu = Go("メニュー", canvas).AddComponent<Menu>();
            // The menu root stays active while its button panel starts hidden.
            var panel = Go("メニュー画面", menu.transform, false).transform;
            var info = Btn("情報", panel, menu.On情報);
            // Btn adds the label first, so the New marker is the 情報 button's second child.
            info.gameObject.AddComponent<InformationButton>().caution = Go("New", info.transform);
            Btn("会話ログ", panel, menu.On会話ログ);
            Btn("ステータス", panel, menu.Onステータス);
            Btn("アイテム", panel, menu.Onアイテム);
            Btn("とくぎ", panel, menu.Onとくぎ);
            Btn("設定", panel, menu.On設定);
            Btn("セーブ", panel, menu.Onセーブ);
            Btn("タイトル", panel, menu.Onタイトル);
            Btn("回復", panel, menu.On回復);
            // とじる has no handler of its own on Menu. It hides the menu through Show(false).
            Btn("とじる", panel, () => menu.Show(false));
            return menu;
        }

        static void MiniStatus(Transform canvas)
        {
            var ms = Go("MiniStatus", canvas).AddComponent<MiniStatus>();
            // The mini-status panel starts inactive. Its Content holds three rows, each with name,
            // HP and spirit texts numbered 1 to 3.
            ms.Content = Go("Content", Go("ミニステータス", ms.transform, false).transform).transform;
            for (int i = 1; i <= 3; i++)
            {
                var row = Go("仲間" + i, ms.Content).transform;
                Txt("名前" + i, row);
                Txt("体力" + i, row);
                Txt("精神" + i, row);
            }
        }

        static void StatusWindow(Transform canvas)
        {
            var ui = Go("StatusUi", canvas).AddComponent<StatusUi>();
            // The whole status screen starts hidden.
            ui.Status = Go("ステータス画面", ui.transform, false);
            var window = ui.Status.transform;
            ui.Image = Go("顔", window).AddComponent<Image>();
            ui.Name = Txt("名前", window);
            ui.Equips = Go("装備", window).transform;
            Equip("ぶき", ui.Equips, ItemData.Type.Weapon);
            Equip("アクセサリ", ui.Equips, ItemData.Type.Accessory);
            ui.StatusParamater = Go("能力", window).transform;
            // Each of the eight parameters gets a Row whose label text holds the name and whose
            // value text starts empty.
            foreach (var n in new[] { "レベル", "体力", "精神", "攻撃", "防御", "回避", "経験値", "次のレベル" }) Row(n, ui.StatusParamater);
            Btn("戻る", window, ui.OnClickCancel);
            Btn("前", window, ui.OnClickPrev);
            Btn("次", window, ui.OnClickNext);
        }

        /// <summary>
        /// An equipment slot: its item type, its icon and its text. A Button is added last and
        /// calls OnClick for that slot.
        /// </summary>
        static void Equip(string name, Transform parent, ItemData.Type type)
        {
            var go = Go(name, parent);
            go.AddComponent<Image>();
            var equip = go.AddComponent<StatusEquip>();
            equip.ItemType = type;
            equip.Image = Go("アイコン", go.transform).AddComponent<Image>();
            equip.Text = Txt(name, go.transform);
            go.AddComponent<Button>().onClick.AddListener(equip.OnClick);
        }

        // A row of a parameter table: [0] its label, [1] its value.
        static void Row(string name, Transform parent)
        {
            var row = Go(name, parent).transform;
            // Label and value share the same object name, so only their child order tells them
            // apart.
            Txt(name, row, name);
            Txt(name, row);
        }

        static void ItemWindow(Transform canvas)
        {
            var ui = Go("MenuItemUi", canvas).AddComponent<MenuItemUi>();
            // The background and the item list both start hidden.
            ui.BackGround = Go("アイテム背景", ui.transform, false);
            ui.BackGround.AddComponent<Image>();
            ui.MenuItemSelect = Go("アイテム一覧", ui.transform, false);
            var select = ui.MenuItemSelect.transform;
            ui.Tab = Go("Tab", select).transform;
            foreach (var n in new[] { "アイテム", "ぶき", "アクセサリ" })
            {
                var tab = MyBtn(n, ui.Tab, null);
                // The tab variable is declared inside the loop, so each lambda captures its own
                // tab and passes that tab's transform.
                tab.OnClick.AddListener(() => ui.OnChangeTab(tab.transform));
            }
            ui.ScrollRect = Go("ScrollView", select).AddComponent<ScrollRect>();
            // In this scroll view Content is a direct child of the ScrollRect, with no Viewport
            // between them.
            ui.Content = Go("Content", ui.ScrollRect.transform).transform;
            // The row template is the first row; clones click their own MenuItem.
            var row = Go("Row", ui.Content);
            row.AddComponent<Image>();
            var item = row.AddComponent<MenuItem>();
            // The row's Relay targets this template's MenuItem. When a row is cloned, the clone's
            // Relay targets the clone's own MenuItem.
            Relay.Add(row, item, nameof(MenuItem.OnClick));
            item.ItemImage = Go("アイコン", row.transform).AddComponent<Image>();
            item.Name = Txt("アイテム名", row.transform);
            item.Num = Txt("個数", row.transform);
            // 使う is built with no listener and then relayed, so it too follows the clone's own
            // MenuItem.
            item.SubButton = MyBtn("使う", row.transform, null);
            Relay.Add(item.SubButton.gameObject, item, nameof(MenuItem.OnClickSubButton));
            Btn("戻る", select, ui.OnCancel);

            var use = Go("アイテム詳細", ui.transform, false).AddComponent<MenuItemInfoUse>();
            ui.MenuItemUseInfo = use;
            Btn("使う", use.transform, use.OnClickUse);
            InfoButtons(use);

            var equip = Go("装備詳細", ui.transform, false).AddComponent<MenuItemInfoEquip>();
            ui.MenuItemEquipInfo = equip;
            equip.EquipCharacer = Go("EquipCharacer", equip.transform).transform;
            // Three wearer buttons carry CharacterId 0 to 2 and are labelled 装備する人1 to 装備する人3.
            for (int i = 0; i < 3; i++)
            {
                var button = MyBtn("装備する人" + (i + 1), equip.EquipCharacer, null);
                var chara = button.gameObject.AddComponent<MenuItemInfoCharacterEquip>();
                chara.CharacterId = i;
                // Each wearer button gets two sprites, named button0 and button1.
                chara.ButtonImages = Sprites("button", 2);
                // Fill creates child objects only for the serialized GameObject or Component
                // fields of the component that are still null.
                Fill(chara, button.transform);
                button.OnClick.AddListener(chara.OnClick);
            }
            equip.EquipParamater = Go("EquipParamater", equip.transform).transform;
            Row("攻撃力", equip.EquipParamater);
            Row("防御力", equip.EquipParamater);
            equip.EquipDiffUi = Go("EquipDiffUi", equip.transform);
            var diff = equip.EquipDiffUi.transform;
            equip.PrevItem = Param("いま", diff);
            equip.AfterItem = Param("装備後", diff);
            Btn("前の人", diff, equip.OnClickPrevCharacter);
            Btn("次の人", diff, equip.OnClickNextCharacter);
            // The 装備 button holds only an Image and a Button, so GetComponentInChildren finds its
            // label, which the equip screen can rewrite.
            equip.EquipDiffEnter = Btn("装備", diff, equip.OnClickItemEquip).GetComponentInChildren<Text>();
            Btn("キャンセル", diff, equip.OnClickCancelEquipDiff);
            InfoButtons(equip);
        }

        /// <summary>
        /// Fill runs after the buttons and after any fields the caller has set. The equip screen's
        /// EquipCharacer, EquipParamater and the other fields already set are kept, and only fields
        /// still null get new children.
        /// </summary>
        static void InfoButtons(MenuItemInfo info)
        {
            Btn("前", info.transform, info.OnClickPrev);
            Btn("次", info.transform, info.OnClickNext);
            Btn("戻る", info.transform, info.OnClickCancel);
            Fill(info, info.transform);
        }

        static MenuItemInfoEquip.EquipItemParamaterUi Param(string name, Transform parent)
        {
            var go = Go(name, parent).transform;
            // The group's texts are named after it. For いま they are いま, いまの攻撃 and いまの防御, with the
            // two values in that order in Params.
            return new MenuItemInfoEquip.EquipItemParamaterUi
            {
                Image = Go("アイコン", go).AddComponent<Image>(),
                Name = Txt(name, go),
                Params = new[] { Txt(name + "の攻撃", go), Txt(name + "の防御", go) },
            };
        }

        static void Tokugi(Transform canvas)
        {
            var ui = Go("TokugiUi", canvas).AddComponent<TokugiUi>();
            var window = Go("とくぎ画面", ui.transform, false).transform;
            // The skill list is a single Text, not a list of rows.
            ui.List = Txt("とくぎ一覧", window);
            Btn("戻る", window, ui.OnClickCancel);
        }

        // Each character: [0]/[0] its face, [1] and [2] its values.
        static void ChoiceCharacter(Transform canvas)
        {
            var cc = Go("ChoiceCharacter", canvas).AddComponent<ChoiceCharacter>();
            var panel = Go("キャラ選択", cc.transform, false).transform;
            cc.Title = Txt("キャラ選択の質問", panel);
            cc.Characters = Go("Characters", panel).transform;
            for (int i = 1; i <= 3; i++)
            {
                // Built without a label, so the children are in this order: Frame holding Face,
                // then two texts.
                var chara = Btn("キャラ" + i, cc.Characters, null, false);
                // chara is declared per iteration, so each click passes its own button's
                // transform.
                chara.onClick.AddListener(() => cc.OnClickCharacter(chara.transform));
                Go("Face", Go("Frame", chara.transform).transform).AddComponent<Image>();
                Txt("キャラ" + i, chara.transform);
                Txt("キャラ" + i, chara.transform);
            }
            Btn("キャンセル", panel, cc.OnClickCancel);
        }

        static void Config(Transform canvas)
        {
            var ui = Go("ConfigUi", canvas).AddComponent<ConfigUi>();
            var panel = Go("設定画面", ui.transform, false).transform;
            ui.fps30 = Tgl("30fps", panel);
            ui.fps60 = Tgl("60fps", panel);
            // Group makes the two rates exclusive. Its listeners are added before the handlers, so
            // the other rate is switched off first.
            Group(ui.fps30, ui.fps60);
            ui.fps30.onValueChanged.AddListener(ui.OnChangeFps30);
            ui.fps60.onValueChanged.AddListener(ui.OnChangeFps60);
            Btn("ボタン設定", panel, ui.OnConfigButton);
            Btn("とじる", panel, ui.Close);
        }

        static void SoundConfig(Transform canvas)
        {
            var ui = Go("SoundConfigUi", canvas).AddComponent<SoundConfigUi>();
            var window = Go("サウンド設定", ui.transform, false).transform;
            // Each volume text shares its name with its group, while the buttons carry - or +
            // suffixes, so no two objects share a name.
            ui.MasterVolumeText = Txt("マスター", window);
            Btn("マスター-", window, ui.OnMasterVolumeDown);
            Btn("マスター+", window, ui.OnMasterVolumeUp);
            ui.BgmVolumeText = Txt("BGM", window);
            Btn("BGM-", window, ui.OnBgmVolumeDown);
            Btn("BGM+", window, ui.OnBgmVolumeUp);
            ui.SeVolumeText = Txt("SE", window);
            Btn("SE-", window, ui.OnSeVolumeDown);
            Btn("SE+", window, ui.OnSeVolumeUp);
            Btn("とじる", window, () => ui.Show(false));
        }

        static GameObject Information(Transform canvas)
        {
            // Information is left active here so it wakes once after the roots are switched on;
            // Start then hides it.
            var go = Go("Information", canvas);
            go.AddComponent<Image>();
            var info = go.AddComponent<Information>();
            var item = Template("InformationItem", typeof(RectTransform), typeof(Image), typeof(MyButton), typeof(InformationItem));
            // The Relay on the template targets the template's own InformationItem. A clone's
            // Relay targets the clone's item.
            Relay.Add(item, item.GetComponent<InformationItem>(), nameof(InformationItem.OnItemClick));
            // In each row the New marker is child 0 and the title text is child 1.
            Go("New", item.transform).AddComponent<Image>();
            Txt("情報の題", item.transform);
            info.informationItemPrefab = item;
            // The list content sits under List (the ScrollRect)/Viewport/Content.
            info.content = Go("Content", Go("Viewport", Go("List", go.transform).AddComponent<ScrollRect>().transform).transform);
            info.detailInfo = Go("詳細", go.transform, false);
            var detail = info.detailInfo.transform;
            info.detailTitleText = Txt("題", detail);
            info.scrollRect = Go("ScrollView", detail).AddComponent<ScrollRect>();
            // The detail text sits directly under the Viewport, with no Content object.
            info.detailText = Txt("内容", Go("Viewport", info.scrollRect.transform).transform);
            info.image = Go("説明の絵", detail).AddComponent<Image>();
            Btn("とじる", go.transform, info.Onとじる);
            return go;
        }

        static void NameInput(Transform canvas)
        {
            var ni = Go("NameInput", canvas).AddComponent<NameInput>();
            // The background, the name dialog and the confirmation dialog all start inactive.
            ni.Background = Go("名前入力の背景", ni.transform, false);
            ni.Background.AddComponent<Image>();
            ni.NameInputDialog = Go("名前入力", ni.transform, false);
            var dialog = ni.NameInputDialog.transform;
            ni.Character = Go("キャラの絵", dialog).AddComponent<Image>();
            ni.Name = Go("なまえ", dialog).AddComponent<InputField>();
            ni.Cancel = MyBtn("前へ", dialog, ni.OnCancel);
            ni.Enter = MyBtn("次へ", dialog, ni.OnEnter);
            ni.ConformDialog = Go("名前の確認", ni.transform, false);
            var confirm = ni.ConformDialog.transform;
            // Three confirmation entries, 確認1 to 確認3, each hold a face image and a text.
            ni.ConformCharacters = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                ni.ConformCharacters[i] = Go("確認" + (i + 1), confirm);
                Go("顔", ni.ConformCharacters[i].transform).AddComponent<Image>();
                Txt("確認" + (i + 1), ni.ConformCharacters[i].transform);
            }
            Btn("いいえ", confirm, ni.OnConformCancel);
            Btn("はい", confirm, ni.OnConformEnter);
        }

        // The dialogs come last (on top). Each background covers the screen; child 0 tells whether it shows.
        static void Dialogs(Transform canvas)
        {
            var hint = Go("GameHintDialog", canvas).AddComponent<GameHintDialog>();
            hint.button = MyBtn("ヒントをみる", hint.transform, hint.OnClick);

            var choice = Go("GameChoiceDialog", canvas).AddComponent<GameChoiceDialog>();
            // The background is an unlabelled full-size button built as child 0. A tap outside the
            // window reaches OnClickBackGround.
            Full(Btn("選択の背景", choice.transform, choice.OnClickBackGround, false).gameObject);
            var window = Go("選択ウィンドウ", choice.transform).transform;
            window.gameObject.AddComponent<Image>();
            choice.Title = Txt("質問", window);
            choice.Contents = Go("Contents", window).transform;
            // This adds four choice buttons, 選択1 to 選択4. Each lambda captures its own button and
            // passes that button's transform.
            for (int i = 1; i <= 4; i++)
            {
                var b = Btn("選択" + i, choice.Contents, null);
                b.onClick.AddListener(() => choice.OnClick(b.transform));
            }

            var input = Go("GameInputDialog", canvas).AddComponent<GameInputDialog>();
            Full(Btn("入力の背景", input.transform, input.OnClickBackGround, false).gameObject);
            var inputWindow = Go("入力ウィンドウ", input.transform).transform;
            input.Title = Txt("入力の質問", inputWindow);
            input.InputField = Go("入力", inputWindow).AddComponent<InputField>();
            Btn("OK", inputWindow, input.OnClick);

            var dialog = Go("GameDialog", canvas).AddComponent<GameDialog>();
            // Like the other dialogs, the background is child 0 and is tappable. The notice text
            // lives in a window drawn above it.
            Full(Btn("ダイアログ", dialog.transform, dialog.OnClickBackGround, false).gameObject);
            dialog.text = Txt("お知らせ", Go("ダイアログウィンドウ", dialog.transform).transform);
        }
    }
}
