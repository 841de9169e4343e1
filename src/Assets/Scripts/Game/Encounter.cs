/*
 * Rolls for a random battle each time the player's walked encounter counter crosses a whole
 * number. A roll happens only while the game is updating, the enemy list is not empty and the
 * player is not marked as non-encounter. The rate comes from Encount, or 1/40 if that is not
 * positive, and is scaled by the saved encounter mode. A battle stops the player, picks an enemy,
 * starts battle music and fades through black into the battle screen. Otherwise the roll counts
 * steps in the High and Low modes and may end them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Encounter : SingletonMonoBehaviour<Encounter>
    {
        public double Encount;
        public EnemyData.Id[] Enemys;

        const double defaultEncount = 1.0f / 40.0f;

        public int IgnoreCount = 0;

        void Update()
        {
            if (!(SingletonMonoBehaviour<GameController>.Instance.IsUpdate &&
                 0<Enemys.Length &&
                 !FieldPlayer.Instance.IsNonEncount))
            {
                return;
            }

            // Compares truncated values, e.g. OldEncount 2.9 and Encount 3.1 give 2 and 3, so a
            // roll happens.
            if ((int)FieldPlayer.Instance.OldEncount == (int)FieldPlayer.Instance.Encount) return;

            float random = MyCommon.GetRange(0f, 1f);

            double rate = Encount; 
            if (rate <= 0.0f)
            {
                rate = defaultEncount;
            }

            switch (SaveData.Instance.EncountType)
            {
                case SaveData.Encount.High:
                    // High mode quadruples the rate, e.g. the default 1/40 becomes 0.1, and clears
                    // the post-battle grace count.
                    rate *= 4;
                    IgnoreCount = 0;
                    break;
                case SaveData.Encount.Low:
                    rate = 0;
                    break;
            }

            if (random <= rate && IgnoreCount <= 0)
            {
                FieldPlayer.Instance.Move.Stop();

                // Each later roll that does not start a battle takes one off this, so at least ten
                // rolls pass before the next battle outside High mode.
                IgnoreCount = 10;

                List<EnemyData.Id> list = new List<EnemyData.Id>();

                int playerLevel = SaveData.Instance.Character[0].Level;

                int firstApper = EnemyData.GetApperLevel(Enemys[0]);
                for (int i = 0; i < Enemys.Length; i++)
                {
                    int apper = EnemyData.GetApperLevel(Enemys[i]);

                    // Keeps enemies whose appear level is at most the first character's level or
                    // the first listed enemy's level, so Enemys[0] is always kept; e.g. levels
                    // [3,5,8] with player level 4 keep only the first.
                    if (apper <= playerLevel || apper <= firstApper)
                    {
                        list.Add(Enemys[i]);
                    }
                }

                int index = MyCommon.GetRange(0, list.Count - 1);
                SingletonMonoBehaviour<BattleController>.Instance.Appear(list[index]);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(SoundManager.Bgm.バトル雑魚);

                // Fades out over 0.3 s, then the callback shows the battle screen and fades back
                // in over 0.3 s.
                Fade.StartAlphaFade(Color.black, false, () => {
                    SingletonMonoBehaviour<BattleController>.Instance.Show(true);
                    Fade.StartAlphaFade(Color.black, true, null, 0.3f);
                }, 0.3f);
            }
            else
            {
                if (0 < IgnoreCount) IgnoreCount--;

                if (SaveData.Instance.EncountType == SaveData.Encount.High)
                {
                    SaveData.Instance.EncountTypeWalk++;
                    // EncountTypeWalk is not reset here, so after 30 steps each further roll has a
                    // 10% chance to end High mode.
                    if (30.0f <= SaveData.Instance.EncountTypeWalk)
                    {
                        if (MyCommon.GetRange(0f, 1f) <= 0.1f)
                        {
                            FieldPlayer.Instance.Move.Stop();
                            SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("挑発の効果が消えた");
                            SaveData.Instance.EncountType = SaveData.Encount.Normal;
                        }
                    }
                }
                else if (SaveData.Instance.EncountType == SaveData.Encount.Low)
                {
                    SaveData.Instance.EncountTypeWalk++;
                    // Low mode lasts longer: the 10% chance to end it starts after 60 counted
                    // steps.
                    if (60.0f <= SaveData.Instance.EncountTypeWalk)
                    {
                        if (MyCommon.GetRange(0f, 1f) <= 0.1f)
                        {
                            FieldPlayer.Instance.Move.Stop();
                            SingletonMonoBehaviour<GameDialog>.Instance.ShowMessage("しのびあしの効果が消えた");
                            SaveData.Instance.EncountType = SaveData.Encount.Normal;
                        }
                    }
                }
            }
        }
    }
}
