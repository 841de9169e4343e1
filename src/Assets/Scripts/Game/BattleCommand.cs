/*
 * Collects one battle action for each party member who can act, going through the three player
 * slots in order, then hands the finished list to a callback. SelectCommand resets the state and
 * calls Next. Next finds the next slot that BattleController says can act and shows the command
 * buttons. Each button handler builds a Command through NewCommand. It either adds the command at
 * once or opens a sub-window (skill list, item list or character choice) whose callback adds it
 * later. Add appends and calls Next again, so the list grows in slot order, and OnBack pops the
 * last entry so it can be chosen again. When no slot is left, or on run away, Decide calls the
 * callback once and clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 戦闘のコマンドウィンドウ
    /// </summary>
    public class BattleCommand : MonoBehaviour
    {
        /// <summary>
        /// 戦闘の行動
        /// </summary>
        public class Command
        {
            /// <summary>
            /// 戦闘に参加している者
            /// </summary>
            public enum Battler
            {
                Player00,
                Player01,
                Player02,
                Enemy00,
                PlayerAll,
            }

            /// <summary>
            /// 行動の種類
            /// </summary>
            public enum CommandType
            {
                Attack,
                AttackKaisin,
                Defense,
                Item,
                Skill,
                Runaway,
                List,
            }

            /// <summary>行動する者</summary>
            public Battler Character;

            /// <summary>対象</summary>
            public Battler Target;

            /// <summary>行動の種類</summary>
            public CommandType Type;

            /// <summary>スキルならSkillData.Id、アイテムならItemData.Id</summary>
            public int Value;

            /// <summary>続けて行う行動（Type が List のとき）</summary>
            public List<Command> List = null;

            /// <summary>メッセージ（nullなら通常の文）</summary>
            public string Message = null;

            /// <summary>敵の動き（BattleController.ActionEnemyType）</summary>
            public int Action;

            /// <summary>攻撃力（-1なら通常）</summary>
            public int Attack = -1;

            /// <summary>
            /// Fields keep their defaults: Attack is -1, List and Message are null, and Character,
            /// Target and Type are the first enum members (Player00, Attack).
            /// </summary>
            public Command()
            {
            }

            /// <summary>
            /// Copies every field by assignment, so List is shared with src rather than duplicated,
            /// and changes to that inner list show through both commands.
            /// </summary>
            public Command(Command src)
            {
                Character = src.Character;
                Target = src.Target;
                Type = src.Type;
                Value = src.Value;
                List = src.List;
                Message = src.Message;
                Action = src.Action;
                Attack = src.Attack;
            }
        }

        /// <summary>
        /// 戦闘中に使用可能か（アイテムデータの useBattle）
        /// </summary>
        public enum UseBattle
        {
            None,
            Use,
        }

        /// <summary>
        /// コマンドボタンの親
        /// </summary>
        public GameObject Commands;

        /// <summary>
        /// コマンドを選んでいるキャラクターの名前
        /// </summary>
        public Text Name;

        /// <summary>
        /// 決定したときのコールバック
        /// </summary>
        Action<List<Command>> onDecided;

        /// <summary>
        /// 決定したコマンド
        /// </summary>
        List<Command> commands = new List<Command>();

        /// <summary>
        /// コマンドを選んでいるキャラクター
        /// </summary>
        int character;

        /// <summary>
        /// A shortcut to the shared BattleController, used for the can-act checks, the status
        /// cursor and the skill and item windows.
        /// </summary>
        BattleController Battle
        {
            get { return SingletonMonoBehaviour<BattleController>.Instance; }
        }

        /// <summary>
        /// 表示非表示
        /// </summary>
        public void Show(bool flag)
        {
            gameObject.SetActive(flag);
        }

        /// <summary>
        /// 行動できるキャラクターのコマンドを順に選ばせる
        /// </summary>
        public void SelectCommand(Action<List<Command>> onDecided)
        {
            // Kept until Decide runs, and Decide clears it, so each selection round calls the
            // callback once.
            this.onDecided = onDecided;
            // A new list rather than Clear, so a list already given to an earlier callback is not
            // emptied under its receiver.
            commands = new List<Command>();
            // Set to -1 so that Next starts its scan at slot 0 (Player00).
            character = -1;
            Next();
        }

        /// <summary>
        /// 次のキャラクターへ。全員決まったら決定
        /// </summary>
        void Next()
        {
            // Scans only player slots 0..2, starting after the current one; for example, if slot 1
            // cannot act, finishing slot 0 goes straight to slot 2, and after slot 2 the loop
            // ends.
            for (int i = character + 1; i <= (int)Command.Battler.Player02; ++i)
            {
                if (Battle.CanBattlerBehavior((Command.Battler)i))
                {
                    character = i;
                    ShowCommands();
                    return;
                }
            }

            // Reached when no later slot can act; if no player can act at all, the callback gets
            // an empty list.
            Decide(commands);
        }

        /// <summary>
        /// コマンドボタンを表示
        /// </summary>
        void ShowCommands()
        {
            Commands.SetActive(true);
            // The slot number is used directly as the index into the saved characters, so slot
            // order must match party order.
            Name.text = SaveData.Instance.Character[character].Name;
            // Moves the status window cursor to the member who is choosing now.
            Battle.BattleStatus.CursorPosition = character;
            Battle.BattleStatus.ShowCursor(true);
        }

        /// <summary>
        /// 決定
        /// </summary>
        void Decide(List<Command> list)
        {
            Battle.BattleStatus.ShowCursor(false);
            // Cleared before the call, so the callback can start a new SelectCommand that sets
            // onDecided again without it being wiped afterwards.
            var callback = onDecided;
            onDecided = null;
            callback(list);
        }

        /// <summary>
        /// コマンドを決めて次のキャラクターへ
        /// </summary>
        void Add(Command command)
        {
            // Appends and then moves on, so entries stay in slot order, which OnBack relies on
            // when it pops the last one.
            commands.Add(command);
            Next();
        }

        /// <summary>
        /// Builds a command for the slot that is choosing now; the caller fills in Target, Value
        /// and the rest.
        /// </summary>
        Command NewCommand(Command.CommandType type)
        {
            var command = new Command();
            command.Character = (Command.Battler)character;
            command.Type = type;
            return command;
        }

        /// <summary>
        /// 味方から対象を選ばせる
        /// </summary>
        void SelectTarget(Command command, int[] characterIds)
        {
            // Hides the buttons while the character picker is open; cancel (-1) shows them again
            // and leaves the command unused.
            Commands.SetActive(false);
            // characterIds is passed through as given: null from the ally skills and items, and
            // only the other members for かばう and 護衛.
            SingletonMonoBehaviour<ChoiceCharacter>.Instance.Choice("誰に使用しますか？", ChoiceCharacter.ShowParamater.HpAndMp, characterIds, (int id) =>
            {
                if (id == -1)
                {
                    Commands.SetActive(true);
                    return;
                }

                // The chosen id is cast straight to Battler, so picker ids 0..2 become
                // Player00..Player02.
                command.Target = (Command.Battler)id;
                Add(command);
            });
        }

        /// <summary>
        /// たたかう
        /// </summary>
        public void OnAttack()
        {
            var command = NewCommand(Command.CommandType.Attack);
            // Attack always targets Enemy00, the only enemy slot.
            command.Target = Command.Battler.Enemy00;
            Add(command);
        }

        /// <summary>
        /// 身をまもる
        /// </summary>
        public void OnDefense()
        {
            var command = NewCommand(Command.CommandType.Defense);
            // Defense targets the member who uses it.
            command.Target = command.Character;
            Add(command);
        }

        /// <summary>
        /// にげる（全員で逃げる）
        /// </summary>
        public void OnRunaway()
        {
            // Goes to Decide with a one-item list and skips Add, so any commands already chosen
            // this round are dropped and no later member is asked.
            var command = NewCommand(Command.CommandType.Runaway);
            command.Target = Command.Battler.Enemy00;
            Decide(new List<Command> { command });
        }

        /// <summary>
        /// 前のキャラクターのコマンドを選びなおす
        /// </summary>
        public void OnBack()
        {
            // For the first member nothing has been chosen yet, so back does nothing.
            if (commands.Count <= 0)
            {
                return;
            }

            var last = commands[commands.Count - 1];
            commands.RemoveAt(commands.Count - 1);
            // Returns to the slot that made the last choice, not to character-1, so members who
            // cannot act stay skipped.
            character = (int)last.Character;
            ShowCommands();
        }

        /// <summary>
        /// とくぎ
        /// </summary>
        public void OnSkill()
        {
            var chara = SaveData.Instance.Character[character];
            // A positive 封印Time in this member's status change disables every skill entry, though
            // the list is still shown.
            bool 封印 = 0 < Battle.statusChange[character].封印Time;
            // With both flags true this gets the skills learned at or below the member's current
            // level.
            var skills = SkillData.GetSkill(character, chara.Level, true, true);

            var entries = new List<BattleItem.Entry>();
            foreach (var skill in skills)
            {
                int mp = SkillData.GetMp(skill);
                // A cost of -1 shows as 全 and stays selectable unless the member is sealed; for
                // example, with Mp 5, 二回攻撃 (6) is greyed out while 速攻 (3) is not.
                entries.Add(new BattleItem.Entry(
                    SkillData.GetName(skill),
                    mp == -1 ? "全" : mp.ToString(),
                    !封印 && (mp == -1 || mp <= chara.Mp)));
            }

            Commands.SetActive(false);
            // The returned index points into skills, because entries were built from skills in the
            // same order.
            Battle.BattleSkill.Show(entries, (int index) =>
            {
                if (index == -1)
                {
                    Commands.SetActive(true);
                    return;
                }

                var command = NewCommand(Command.CommandType.Skill);
                command.Value = (int)skills[index];
                // The target depends on the skill: another member, any ally, the user, the whole
                // party, or the enemy for every other skill.
                switch (skills[index])
                {
                    // 他の人を守る
                    case SkillData.Id.かばう:
                    case SkillData.Id.護衛:
                        var others = new List<int>();
                        // Every member except the user is offered, whether alive or not.
                        for (int i = 0; i < SaveData.Instance.Character.Length; ++i)
                        {
                            if (i != character)
                            {
                                others.Add(i);
                            }
                        }
                        SelectTarget(command, others.ToArray());
                        break;

                    // 味方にかける
                    case SkillData.Id.応援:
                    case SkillData.Id.いたわる:
                    case SkillData.Id.手当て:
                        SelectTarget(command, null);
                        break;

                    // 自分にかける
                    case SkillData.Id.熱血:
                    case SkillData.Id.根性:
                    case SkillData.Id.努力:
                        command.Target = command.Character;
                        Add(command);
                        break;

                    // 全員にかける
                    case SkillData.Id.いのる:
                        command.Target = Command.Battler.PlayerAll;
                        Add(command);
                        break;

                    // 敵に使う
                    default:
                        command.Target = Command.Battler.Enemy00;
                        Add(command);
                        break;
                }
            });
        }

        /// <summary>
        /// どうぐ
        /// </summary>
        public void OnItem()
        {
            // items and entries are filled together, so the chosen index maps back to an item id.
            var items = new List<ItemData.Id>();
            var entries = new List<BattleItem.Entry>();
            foreach (var id in SaveData.Instance.GetItemList(ItemData.Type.Item))
            {
                int num = SaveData.Instance.GetItemNum(id);
                // Only items marked usable in battle with a positive count are listed, and every
                // listed entry is enabled.
                if (ItemData.GetUseBattle(id) == UseBattle.Use && 0 < num)
                {
                    items.Add(id);
                    entries.Add(new BattleItem.Entry(ItemData.GetName(id), num.ToString(), true));
                }
            }

            Commands.SetActive(false);
            Battle.BattleItem.Show(entries, (int index) =>
            {
                if (index == -1)
                {
                    Commands.SetActive(true);
                    return;
                }

                var command = NewCommand(Command.CommandType.Item);
                command.Value = (int)items[index];
                // 女神像 targets the whole party; any other item asks for one ally.
                if (items[index] == ItemData.Id.女神像)
                {
                    // 全員に効く
                    command.Target = Command.Battler.PlayerAll;
                    Add(command);
                }
                else
                {
                    SelectTarget(command, null);
                }
            });
        }
    }
}
