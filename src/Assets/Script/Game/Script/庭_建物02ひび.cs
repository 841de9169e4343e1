/*
 * Runs a wall object whose broken state is the save flag under SaveName. Examining it while the
 * flag is unset queues two messages, the second naming the first party member. It then queues an
 * action that sets the flag and calls Show(true), which edits the kabe tilemap and swaps the hibi
 * object for the ana object. Start reapplies the same state from the flag.
 */
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Game
{
    public class 庭_建物02ひび : Script
    {
        public Tilemap kabe;
        public Vector2 anaPosition;
        public GameObject hibi;
        public GameObject ana;

        void Start () 
        {
            base.Start();

            Show(SaveData.Instance.IsFlag(SaveName));
        }

        void Show(bool flag)
        {
            if (flag)
            {
                // Writes uint.MaxValue as the tile data at anaPosition. UpdateMesh is needed so
                // the tilemap redraws the edited cell.
                kabe.SetTileData(anaPosition, uint.MaxValue);
                kabe.UpdateMesh();
                hibi.SetActive(false);
                ana.SetActive(true);
            }
            else
            {
                // The unset case leaves the tilemap untouched and only toggles the two objects.
                hibi.SetActive(true);
                ana.SetActive(false);
            }
        }

        //-----------------------------------
        // 調べる変更チェック.
        //-----------------------------------
        public override bool IsRunSearch()
        {
            return !SaveData.Instance.IsFlag(SaveName);
        }

        //-----------------------------------
        // 調べる変更スクリプト.
        //-----------------------------------
        public override void RunScript()
        {
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("壁がもろくなっている[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(SaveData.Instance.Character[0].Name + "は壁を蹴飛ばした[tap]", true);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>{
                SaveData.Instance.SetFlag(SaveName, true);
                Show(true);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }

}
