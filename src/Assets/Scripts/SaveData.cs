/*
 * A serializable record of the whole game in progress, with the current one held in the static
 * Instance. It holds the party, room, position, direction and settings, plus private tables for
 * flags, item counts and information states that are reached only through the methods here.
 * Character stats are derived: level comes from Exp, and max HP and MP, attack and defense come
 * from LevelData plus equipped items. The Heart and Mp setters clamp into range. The constructor
 * builds a new game with three named characters at full health and three starting information
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// セーブデータ（ゲームの進行状況すべて）
    /// </summary>
    [Serializable]
    public class SaveData
    {
        /// <summary>プレイ中のセーブデータ</summary>
        public static SaveData Instance { get; set; }

        /// <summary>フラグ</summary>
        public enum Flags
        {
            なし = 0,
            エンカウントなし,
            エンディング,
            シーン名_オブジェクト名,     //シーン名＋"_"＋オブジェクト名をフラグ名にする
            ボタンコンフィグ＿大きく,
            ボタンコンフィグ＿小さく,
            ボタンコンフィグ＿移動,
        }

        /// <summary>インスペクターで選択するフラグ</summary>
        [Serializable]
        public class FlagId : EnumString<Flags> { }

        /// <summary>情報（メモ）の状態</summary>
        public enum InformationState
        {
            noHappened,     //まだ起きていない
            happened,       //起きた（未読）
            happenedLook,   //起きた（既読）
            end,            //終わった
        }

        /// <summary>エンカウント率の変化</summary>
        public enum Encount
        {
            Normal,
            High,   //挑発
            Low,    //しのびあし
        }

        public enum メッセージ速度
        {
            普通,
            最速,
        }

        /// <summary>所持アイテム</summary>
        [Serializable]
        public class ItemSaveInfo
        {
            public ItemData.Id ItemId;
            public int num;
        }

        /// <summary>キャラクターのステータス</summary>
        [Serializable]
        public class CharacterStatus
        {
            /// <summary>回避率の基本値（％）</summary>
            private const int BaseKaihi = 5;

            public string Name;
            public int CharacterId;
            public int Exp;
            public ItemData.Id Weapon = ItemData.Id.None;
            public ItemData.Id Accessory = ItemData.Id.None;

            /// <summary>
            /// Marks the private backing fields for Unity serialization, while the public
            /// properties clamp what is written to them.
            /// </summary>
            [SerializeField]
            private int heart;
            [SerializeField]
            private int mp;

            /// <summary>体力</summary>
            public int Heart
            {
                get { return heart; }
                // Clamped to 0..MaxHeart, which is read from the current level at each set; for
                // example, with MaxHeart 30, setting 35 stores 30 and setting -4 stores 0.
                set { heart = Mathf.Clamp(value, 0, MaxHeart); }
            }

            /// <summary>精神</summary>
            public int Mp
            {
                get { return mp; }
                set { mp = Mathf.Clamp(value, 0, MaxMp); }
            }

            /// <summary>レベル（０はじまり）</summary>
            public int Level
            {
                // Level is not stored but worked out from Exp on each read, so more Exp raises the
                // level at once, while Heart and Mp are neither refilled nor re-clamped until they
                // are next set.
                get { return LevelData.GetLevel(CharacterId, Exp); }
            }

            public int MaxHeart
            {
                get { return LevelData.GetHp(CharacterId, Level); }
            }

            public int MaxMp
            {
                get { return LevelData.GetMp(CharacterId, Level); }
            }

            /// <summary>次のレベルまでの経験値</summary>
            public int NextLevelExp
            {
                // Uses the exp threshold for Level+1 and floors at 0; for example, a threshold of
                // 100 with Exp 70 gives 30.
                get { return Math.Max(0, LevelData.GetExp(CharacterId, Level + 1) - Exp); }
            }

            public int GetTotalAttack()
            {
                // Both slots are added through ItemData.GetAttack, including a slot holding
                // Id.None.
                return LevelData.GetAttack(CharacterId, Level) + ItemData.GetAttack(Weapon) + ItemData.GetAttack(Accessory);
            }

            public int GetTotalDefense()
            {
                return LevelData.GetDefense(CharacterId, Level) + ItemData.GetDefense(Weapon) + ItemData.GetDefense(Accessory);
            }

            /// <summary>回避率（％）</summary>
            public int GetTotalKaihi()
            {
                // Always the base 5 percent; level and equipment do not change it.
                return BaseKaihi;
            }

            public bool IsEquip(ItemData.Id id)
            {
                return Weapon == id || Accessory == id;
            }

            public bool CanEquip(ItemData.Id id)
            {
                return ItemData.GetEquip(id, CharacterId);
            }

            /// <summary>アイテムの種類の枠に装備する</summary>
            public void SetEquip(ItemData.Id id)
            {
                // Only the weapon and accessory types fill a slot and other types are ignored; a
                // new item simply overwrites the slot.
                switch (ItemData.GetType(id))
                {
                    case ItemData.Type.Weapon:
                        Weapon = id;
                        break;
                    case ItemData.Type.Accessory:
                        Accessory = id;
                        break;
                }
            }

            /// <summary>その種類の装備をはずす</summary>
            public void ResetEquip(ItemData.Type type)
            {
                switch (type)
                {
                    case ItemData.Type.Weapon:
                        Weapon = ItemData.Id.None;
                        break;
                    case ItemData.Type.Accessory:
                        Accessory = ItemData.Id.None;
                        break;
                }
            }

            public ItemData.Id GetEquip(ItemData.Type type)
            {
                switch (type)
                {
                    case ItemData.Type.Weapon:
                        return Weapon;
                    case ItemData.Type.Accessory:
                        return Accessory;
                }
                // Any other type reports None.
                return ItemData.Id.None;
            }

            /// <summary>行動できるか（生きているか）</summary>
            public bool CanBehavior()
            {
                // A Heart of 0 counts as down, since the setter never stores less than 0.
                return 0 < Heart;
            }
        }

        /// <summary>はじめからの名前</summary>
        private static readonly string[] DefaultNames = { "ゆうき", "とものぶ", "あい" };

        public CharacterStatus[] Character;
        public string RoomScene;
        public Vector3 Position;
        public IxledexActor.Direction Direction = IxledexActor.Direction.Down;
        /// <summary>セーブした日時</summary>
        public string time = string.Empty;
        public メッセージ速度 messageSpeed = メッセージ速度.普通;
        /// <summary>エンカウント率が変わってからの歩数</summary>
        public int EncountTypeWalk;
        public List<Information.InformationId> informationHappenedOrder = new List<Information.InformationId>();

        [SerializeField]
        private Encount encountType = Encount.Normal;
        /// <summary>
        /// Keyed by string; enum flags are stored under their name.
        /// </summary>
        [SerializeField]
        private Dictionary<string, bool> flags = new Dictionary<string, bool>();
        [SerializeField]
        private List<ItemSaveInfo> items = new List<ItemSaveInfo>();
        [SerializeField]
        private Dictionary<Information.InformationId, InformationState> informationStates = new Dictionary<Information.InformationId, InformationState>();

        /// <summary>はじめからの状態を作る</summary>
        public SaveData()
        {
            // A new game starts in the 洋館外観 room.
            RoomScene = "洋館外観";
            Character = new CharacterStatus[DefaultNames.Length];
            for (int i = 0; i < Character.Length; i++)
            {
                Character[i] = new CharacterStatus();
                Character[i].CharacterId = i;
                Character[i].Name = DefaultNames[i];
                // Set after CharacterId, because MaxHeart and MaxMp use the id together with Exp 0
                // to find the level.
                Character[i].Heart = Character[i].MaxHeart;
                Character[i].Mp = Character[i].MaxMp;
            }
            // 最初から読める情報（遊び方）
            SetInformationState(Information.InformationId.情報について, InformationState.happened);
            SetInformationState(Information.InformationId.移動方法, InformationState.happened);
            SetInformationState(Information.InformationId.調べる, InformationState.happened);
        }

        /// <summary>エンカウント率（変えると歩数を数えなおす）</summary>
        public Encount EncountType
        {
            get { return encountType; }
            set
            {
                encountType = value;
                // Changing the type resets the walk count even when the new value equals the old
                // one.
                EncountTypeWalk = 0;
            }
        }

        //---フラグ
        public bool IsFlag(string key)
        {
            bool value;
            // A missing key reads as false.
            return flags.TryGetValue(key, out value) && value;
        }

        public bool IsFlag(Flags flag)
        {
            // Enum flags use their name as the key, so IsFlag(Flags.エンディング) and IsFlag("エンディング")
            // read the same entry.
            return IsFlag(flag.ToString());
        }

        public void SetFlag(string key, bool value)
        {
            flags[key] = value;
        }

        public void SetFlag(Flags flag, bool value)
        {
            SetFlag(flag.ToString(), value);
        }

        //---アイテム
        /// <summary>所持数を増減する（０～最大数）</summary>
        public void AddItemNum(ItemData.Id id, int num)
        {
            // On the first add a record is made even when num is negative, then the count is
            // clamped to 0..GetMaxCount; for example, with a max of 9, holding 8 and adding 3
            // gives 9.
            ItemSaveInfo info = items.Find(tmp => tmp.ItemId == id);
            if (info == null)
            {
                info = new ItemSaveInfo();
                info.ItemId = id;
                items.Add(info);
            }
            info.num = Mathf.Clamp(info.num + num, 0, ItemData.GetMaxCount(id));
        }

        public int GetItemNum(ItemData.Id id)
        {
            ItemSaveInfo info = items.Find(tmp => tmp.ItemId == id);
            // An item with no record counts as 0.
            return info == null ? 0 : info.num;
        }

        /// <summary>装備しているキャラクターの数</summary>
        public int GetItemEquipNum(ItemData.Id id)
        {
            int num = 0;
            for (int i = 0; i < Character.Length; i++)
            {
                // Counts each character holding the item in either slot.
                if (Character[i].IsEquip(id))
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>持っているその種類のアイテム（ID順）</summary>
        public List<ItemData.Id> GetItemList(ItemData.Type type)
        {
            List<ItemData.Id> list = new List<ItemData.Id>();
            for (int i = 0; i < items.Count; i++)
            {
                // Records whose count has dropped to 0 stay in the list but are skipped here.
                if (0 < items[i].num && ItemData.GetType(items[i].ItemId) == type)
                {
                    list.Add(items[i].ItemId);
                }
            }
            // Sorting by enum value gives Id order whatever order the items were picked up in.
            list.Sort();
            return list;
        }

        //---キャラクター
        /// <summary>生きているキャラクター（exceptIndexは除く、-1なら除かない）</summary>
        public List<CharacterStatus> GetAliveCharacter(int exceptIndex)
        {
            List<CharacterStatus> list = new List<CharacterStatus>();
            for (int i = 0; i < Character.Length; i++)
            {
                // Alive means Heart above 0, the same test CanBehavior uses.
                if (i != exceptIndex && 0 < Character[i].Heart)
                {
                    list.Add(Character[i]);
                }
            }
            return list;
        }

        public int GetCanBehaviorCharacterNum()
        {
            int num = 0;
            for (int i = 0; i < Character.Length; i++)
            {
                if (Character[i].CanBehavior())
                {
                    num++;
                }
            }
            return num;
        }

        //---情報
        public InformationState GetInformationState(Information.InformationId id)
        {
            InformationState state;
            // An id with no entry reads as noHappened.
            return informationStates.TryGetValue(id, out state) ? state : InformationState.noHappened;
        }

        /// <summary>状態を変える（はじめて起きたら起きた順に加える）</summary>
        public void SetInformationState(Information.InformationId id, InformationState state)
        {
            informationStates[id] = state;
            // The order list records an id the first time it leaves noHappened; later changes
            // neither move it nor add it again.
            if (state != InformationState.noHappened && !informationHappenedOrder.Contains(id))
            {
                informationHappenedOrder.Add(id);
            }
        }

        /// <summary>未読の情報があるか</summary>
        public bool informationNewIcon
        {
            // True while any entry is still happened, that is, unread.
            get { return informationStates.ContainsValue(InformationState.happened); }
        }
    }
}
