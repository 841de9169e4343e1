/*
 * Runs a turn-based battle against one enemy. Appear resets the per-battle state and shows an
 * opening message. SelectCommand gives the command window a callback, and Battle appends the
 * enemy's command, reorders the list and starts RunCommands. RunCommands plays each command
 * through RunCommand, whose attack, item, skill and runaway coroutines send hits through ToDamage;
 * it then ticks every status timer and loops back to SelectCommand. All stat lookups in a turn
 * share the statusChange slots, the current commands list and EnemyHp, and the default win, loss
 * and escape callbacks finish in BattleEnd, which clears that state and stops the turn coroutine.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 戦闘画面管理
    /// </summary>
    public class BattleController : SingletonMonoBehaviour<BattleController>
    {
        /// <summary>
        /// メッセージウィンドウ
        /// </summary>
        public BattleMessage BattleMessage;

        /// <summary>
        /// ステータスウィンドウ
        /// </summary>
        public BattleStatus BattleStatus;

        /// <summary>
        /// コマンドウィンドウ
        /// </summary>
        public BattleCommand BattleCommand;

        /// <summary>
        /// アイテムウィンドウ
        /// </summary>
        public BattleItem BattleItem;

        /// <summary>
        /// スキルウィンドウ
        /// </summary>
        public BattleItem BattleSkill;

        /// <summary>
        /// 任意タッチ
        /// </summary>
        public MyTouchEvent AnyTouch;

        /// <summary>
        /// 敵画像
        /// </summary>
        public Image Enemy;

        /// <summary>
        /// [set] モンスターID
        /// </summary>
        public EnemyData.Id EnemyId;

        /// <summary>
        /// モンスターの現在の体力
        /// </summary>
        int EnemyHp;

        /// <summary>
        /// 逃げる回数の総計
        /// </summary>
        int Runnaway;

        /// <summary>
        /// Debug panel whose first grandchild holds five Text rows that UpdateDebugEnemyStatus
        /// rewrites; Start switches it on and nothing in this class switches it off.
        /// </summary>
        [SerializeField]
        GameObject DebugEnemyStatus;

        /// <summary>
        /// 戦闘終了のコールバック
        /// </summary>
        public delegate IEnumerator BattleEndCallback();
        /// <summary>
        /// Battle-end coroutines chosen in Appear. ToDamage, SkillTo死の宣告 and RunCommandRunaway
        /// invoke them, and BattleEnd sets all three back to null.
        /// </summary>
        BattleEndCallback _battleEndWin;
        BattleEndCallback _battleEndRunaway;
        BattleEndCallback _battleEndLose;

        /// <summary>
        /// State管理
        /// </summary>
        Coroutine Coroutine = null;

        /// <summary>
        /// コマンドリスト
        /// </summary>
        List<BattleCommand.Command> commands;

        /// <summary>
        /// ステータス変動
        /// </summary>
        public class StatusChange
        {
            /// <summary>
            /// Per-battler turn counters: above zero means active, and RunCommands lowers each by
            /// one at the end of every turn. A value of 3 set during turn T stays active for the
            /// rest of T and for turns T+1 and T+2.
            /// </summary>
            public int 熱血Time;
            public int 根性Time;
            public int 努力Time;
            public int 応援Time;
            public int 睡眠Time;
            public int 封印Time;
            /// <summary>
            /// 力ためTime doubles and さらに力ためTime triples attack in GetBattlerAttack; unlike the other
            /// counters they run out at turn end without any message.
            /// </summary>
            public int 力ためTime;
            public int さらに力ためTime;
            public int 混乱Time;
        }

        /// <summary>
        /// 敵の動き
        /// </summary>
        public enum ActionEnemyType
        {
            /// <summary>
            /// These values are stored in Command.Action as an int by NewEnemyCommandAttackAll and
            /// cast back in RunCommandAttack, so the numbers must stay in step with that cast.
            /// </summary>
            Jump = 0,
            Blink = 1,
        }

        /// <summary>
        /// プレイヤーの動き
        /// </summary>
        private enum ActionPlayerType
        {
            Slide = 0,
        }

        /// <summary>
        /// ステータス変動
        /// </summary>
        public StatusChange[] statusChange = new StatusChange[4];

        /// <summary>
        /// ターン数
        /// </summary>
        int TurnNum;

        /// <summary>
        /// [get, set] 戦闘開始フラグ
        /// </summary>
        public bool IsRun { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            // Shows the debug enemy panel and hides the battle UI root, the first child, which is
            // the same object Show toggles.
            DebugEnemyStatus.SetActive(true);
            this.transform.GetChild(0).gameObject.SetActive(false);
        }

        /// <summary>
        /// 登場
        /// </summary>
        /// <param name="id"></param>
        public void Appear(EnemyData.Id id, BattleEndCallback battleEndWin = null, BattleEndCallback battleEndLose = null, BattleEndCallback battleEndRunaway = null)
        {
            // When an Encounter singleton exists its IgnoreCount is set to 10 at each battle
            // start; without one this step is skipped.
            if (SingletonMonoBehaviour<Encounter>.Instance)
            {
                SingletonMonoBehaviour<Encounter>.Instance.IgnoreCount = 10;
            }

            // TurnNum drives the enemy patterns in AddEnemeyCommand and Runnaway multiplies the
            // escape chance, so values left from the last battle would change the first turn's
            // enemy action and escape odds.
            TurnNum = 0;
            Runnaway = 0;
            EnemyId = id;
            // Null arguments fall back to this class's own coroutines, so after Appear all three
            // fields are set; ToDamage and the runaway code invoke them without a null check.
            _battleEndWin = battleEndWin != null ? battleEndWin : BattleEndWin;
            _battleEndRunaway = battleEndRunaway != null ? battleEndRunaway : BattleEndRunaway;
            _battleEndLose = battleEndLose != null ? battleEndLose : BattleEndLose;

            // Slots 0 to 2 belong to the party members and slot 3 to the enemy; replacing each
            // object drops any timers left from the previous battle.
            for (int i = 0; i < this.statusChange.Length; ++i)
            {
                this.statusChange[i] = new StatusChange();
            }

            // IsRun is the public running flag; BattleEnd sets it back to false.
            IsRun = true;
            Enemy.gameObject.SetActive(true);
            Enemy.sprite = EnemyData.GetSprite(id);
            // EnemyHp starts at EnemyData's full value, and the debug panel is refreshed only
            // after that so it shows the new enemy.
            EnemyHp = EnemyData.GetHp(id);
            UpdateDebugEnemyStatus();

            StartMessage(string.Format("{0}が\nあらわれた！", EnemyData.GetName(EnemyId)));
        }

        /// <summary>
        /// 表示非表示
        /// </summary>
        /// <param name="flag"></param>
        public void Show(bool flag)
        {
            // Toggles only the first child; the controller object and the debug panel keep their
            // state.
            this.transform.GetChild(0).gameObject.SetActive(flag);
        }

        /// <summary>
        /// デバッグの敵のステータス情報を更新
        /// </summary>
        private void UpdateDebugEnemyStatus()
        {
            // Rows are addressed by child index 0 to 4 under the panel's first grandchild, so
            // reordering those children in the scene would mix up the labels.
            var content = DebugEnemyStatus.transform.GetChild(0).GetChild(0);
            // For デビルプリンセス every row gets a fixed masked string instead of numbers.
            if (EnemyId == EnemyData.Id.デビルプリンセス)
            {
                content.GetChild(0).GetComponent<Text>().text
                        = string.Format("体力      :?????????");
                content.GetChild(1).GetComponent<Text>().text
                      = string.Format("攻撃力    :?????????");
                content.GetChild(2).GetComponent<Text>().text
                      = string.Format("防御力    :?????????");
                content.GetChild(3).GetComponent<Text>().text
                      = string.Format("命中率    :?????????");
                content.GetChild(4).GetComponent<Text>().text
                      = string.Format("逃走成功率:?????????");
            }
            else
            {
                // Current HP is right-aligned in four columns and the maximum left-aligned in
                // four, so 35 of 120 shows as "  35/120 ".
                content.GetChild(0).GetComponent<Text>().text
                        = string.Format("体力      :{0,4}/{1,-4}", EnemyHp, EnemyData.GetHp(EnemyId));
                content.GetChild(1).GetComponent<Text>().text
                      = string.Format("攻撃力    :{0,5}    ", EnemyData.GetAttack(EnemyId));
                content.GetChild(2).GetComponent<Text>().text
                      = string.Format("防御力    :{0,5}    ", EnemyData.GetDefense(EnemyId));
                // Hit rate shown is 100 minus the enemy's evasion, so evasion 15 shows 85; it
                // ignores the 努力 halving that GetBattlerKaihi applies in play.
                content.GetChild(3).GetComponent<Text>().text
                      = string.Format("命中率    :{0,5}    ", 100 - EnemyData.GetKaihi(EnemyId));
                // Same formula as RunCommandRunaway: the base GetNigeru value times failed
                // attempts plus one, capped at 100. A base of 30 shows 30, 60, 90 and then 100
                // after three failures.
                content.GetChild(4).GetComponent<Text>().text
                      = string.Format("逃走成功率:{0,5}    ", Mathf.Min(100, EnemyData.GetNigeru(EnemyId) * (Runnaway + 1)));
            }
        }

        /// <summary>
        /// 戦闘開始のメッセージ
        /// </summary>
        public void StartMessage(string message)
        {
            // Message and status windows show with the status cursor off, while commands, items
            // and skills are hidden, so only the opening text is on screen.
            this.BattleMessage.Show(true);
            this.BattleStatus.Show(true);
            this.BattleStatus.ShowCursor(false);
            this.BattleCommand.Show(false);
            this.BattleItem.Hide();
            this.BattleSkill.Hide();

            this.BattleMessage.Clear();
            this.BattleMessage.Add(message);

            // Registers SelectCommand through AnyTouch's TouchDownOneTimeAction, so command
            // selection starts from a touch after the message appears.
            AnyTouch.TouchDownOneTimeAction(SelectCommand);
        }

        /// <summary>
        /// コマンドを選択させる
        /// </summary>
        public void SelectCommand()
        {
            // Counts Player00 to Player02 for which CanBattlerBehavior holds, meaning SaveData's
            // CanBehavior is true and 睡眠Time is not active.
            int canBehaviorCharacterNum = 0;
            for (int i = (int)BattleCommand.Command.Battler.Player00; i <= (int)BattleCommand.Command.Battler.Player02; ++i)
            {
                if (CanBattlerBehavior((BattleCommand.Command.Battler)i))
                {
                    canBehaviorCharacterNum++;
                }
            }

            // The count only decides whether the prompt replaces the text; when nobody can act the
            // previous message stays on screen and the command window still opens.
            if (0 < canBehaviorCharacterNum)
            {
                this.BattleMessage.Clear();
                this.BattleMessage.Add("行動を決定してください");
            }

            this.BattleMessage.Show(true);
            this.BattleStatus.Show(true);
            this.BattleCommand.Show(true);
            this.BattleItem.Hide();
            this.BattleSkill.Hide();

            // Battle is passed as the callback that receives the chosen command list and starts
            // the turn.
            this.BattleCommand.SelectCommand(Battle);
        }

        /// <summary>
        /// 戦闘前
        /// </summary>
        /// <param name="commands"></param>
        public void Battle(List<BattleCommand.Command> commands)
        {
            // The field must be set first, because IsBattlerSkill in the priority pass below reads
            // this.commands through GetBattlerCommand. Field and parameter are the same list, so
            // the shuffle also reorders what later lookups scan.
            this.commands = commands;
            // The enemy's action is appended as one command, or as one List command holding
            // several, so all of its actions share a single slot in the shuffled order.
            AddEnemeyCommand(commands);

            this.BattleMessage.Show(true);
            this.BattleStatus.Show(true);
            this.BattleCommand.Show(false);

            // When the first entry is Runaway the list keeps its given order, so the escape
            // attempt resolves before the enemy command appended at the end.
            if (commands[0].Type != BattleCommand.Command.CommandType.Runaway)
            {
                // ランダムに並び替える
                for (int i = 0; i < 100; ++i)
                {
                    // Shuffles by 100 swaps of two random indices; from and to may be equal, in
                    // which case that swap does nothing.
                    int from = MyCommon.GetRange(0, commands.Count - 1);
                    int to = MyCommon.GetRange(0, commands.Count - 1);
                    var t = commands[to];
                    commands[to] = commands[from];
                    commands[from] = t;
                }

                // 速攻とかんしゃくは最初にやる
                for (int i = 0; i < commands.Count; ++i)
                {
                    // Each command whose battler is using 速攻 or かんしゃく, unsealed per
                    // IsBattlerSkill, is moved to index 0. With two such actors the one found
                    // later ends up first, since each move goes to the very front.
                    if (IsBattlerSkill(commands[i].Character, SkillData.Id.速攻)
                     || IsBattlerSkill(commands[i].Character, SkillData.Id.かんしゃく))
                    {
                        var t = commands[i];
                        commands.RemoveAt(i);
                        commands.Insert(0, t);
                    }
                }
            }

            // The handle is kept so BattleEnd can stop this coroutine when a win, loss or escape
            // finishes mid-turn.
            Coroutine = StartCoroutine(RunCommands());
        }

        /// <summary>
        /// 生存してる中からランダムな数値取得
        /// </summary>
        /// <returns></returns>
        public int GetTargetPlayerIndex()
        {
            // When SaveData reports no living character it logs an error and returns 0, which is
            // Player00, instead of entering the loop below.
            if (SaveData.Instance.GetAliveCharacter(-1).Count <= 0)
            {
                Debug.LogError("GetCanBehaviorCharacterNum zero");
                return 0;
            }
            else
            {
                // Keeps drawing an index from MyCommon.GetRange(0, 2) until that character's Heart
                // is above zero; the check above is what lets this loop finish.
                while (true)
                {
                    int index = MyCommon.GetRange(0, 2);
                    if (0 < SaveData.Instance.Character[index].Heart)
                    {
                        return index;
                    }
                }
            }
        }

        /// <summary>
        /// 戦闘
        /// </summary>
        /// <returns></returns>
        public IEnumerator RunCommands()
        {
            // Commands run strictly in list order with a 0.1 second gap; a battler killed earlier
            // in the turn stays in the list and is skipped inside RunCommand.
            for (int i = 0; i < commands.Count; ++i)
            {
                yield return new WaitForSeconds(0.1f);
                yield return RunCommand(commands[i]);
            }

            // ステータス変動
            for (int i = 0; i < statusChange.Length; ++i)
            {
                // Slots 0 to 2 take party names from SaveData and slot 3 the enemy name, matching
                // the statusChange layout.
                string name = string.Empty;
                if (i < 3)
                {
                    name = SaveData.Instance.Character[i].Name;
                }
                else
                {
                    name = GetBattlerName(BattleCommand.Command.Battler.Enemy00);
                }

                bool 熱血 = false;
                bool 根性 = false;
                bool 努力 = false;
                bool 応援 = false;
                bool 睡眠 = false;
                bool 封印 = false;
                bool 混乱 = false;

                // Each timer above zero drops by one, and its flag is set only when this tick
                // reaches exactly zero. Each expiry message therefore shows once, on the turn the
                // effect ends, and timers already at zero stay there.
                if (0 < statusChange[i].熱血Time)
                {
                    statusChange[i].熱血Time--;
                    熱血 = statusChange[i].熱血Time == 0;
                }
                if (0 < statusChange[i].根性Time)
                {
                    statusChange[i].根性Time--;
                    根性 = statusChange[i].根性Time == 0;
                }
                if (0 < statusChange[i].努力Time)
                {
                    statusChange[i].努力Time--;
                    努力 = statusChange[i].努力Time == 0;
                }
                if (0 < statusChange[i].応援Time)
                {
                    statusChange[i].応援Time--;
                    応援 = statusChange[i].応援Time == 0;
                }
                if (0 < statusChange[i].睡眠Time)
                {
                    statusChange[i].睡眠Time--;
                    睡眠 = statusChange[i].睡眠Time == 0;
                }
                if (0 < statusChange[i].封印Time)
                {
                    statusChange[i].封印Time--;
                    封印 = statusChange[i].封印Time == 0;
                }
                if (0 < statusChange[i].力ためTime)
                {
                    statusChange[i].力ためTime--;
                }
                if (0 < statusChange[i].さらに力ためTime)
                {
                    statusChange[i].さらに力ためTime--;
                }

                if (0 < statusChange[i].混乱Time)
                {
                    statusChange[i].混乱Time--;
                    混乱 = statusChange[i].混乱Time == 0;
                }

                // Recovery messages for a battler come in a fixed order, 混乱 then 睡眠 then 封印, each
                // waiting on AnyTouch.
                if (混乱)
                {
                    BattleMessage.Clear();
                    BattleMessage.Add(name + "は\n正気を取り戻した");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }

                if (睡眠)
                {
                    BattleMessage.Clear();
                    BattleMessage.Add(name + "は\n目を覚ました");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }

                if (封印)
                {
                    BattleMessage.Clear();
                    BattleMessage.Add(name + "の\n封印が解けた");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }

                // Buffs that expire together share one message, their names joined by an
                // ideographic space (U+3000); add records whether a separator is needed before the
                // next name.
                if (熱血 || 根性 || 努力 || 応援)
                {
                    BattleMessage.Clear();
                    string message = string.Empty;
                    bool add = false;

                    message = name + "の\n";
                    if (熱血)
                    {
                        message += "熱血";
                        add = true;
                    }
                    if (根性)
                    {
                        if (add)
                        {
                            message += "\u3000";
                        }

                        message += "根性";
                        add = true;
                    }
                    if (努力)
                    {
                        if (add)
                        {
                            message += "\u3000";
                        }

                        message += "努力";
                        add = true;
                    }
                    if (応援)
                    {
                        if (add)
                        {
                            message += "\u3000";
                        }

                        message += "応援";
                        add = true;
                    }
                    message += "\nの効果がなくなった";

                    BattleMessage.Add(message);
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    BattleStatus.UpdateUi();
                }
            }

            // TurnNum counts finished turns from 0 and is read by AddEnemeyCommand on the next
            // turn; SelectCommand then opens the next round.
            TurnNum++;
            SelectCommand();
        }

        /// <summary>
        /// 各コマンドを実行
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public IEnumerator RunCommand(BattleCommand.Command command)
        {
            // Gates run in this order: a battler at 0 HP or below does nothing, a sleeping one
            // shows a message and loses the action, and a confused one may have its command
            // rewritten before dispatch.
            var status = GetBattlerStatusChange(command.Character);

            // 死んでいたら実行しない
            if (GetBattlerHp(command.Character) <= 0)
            {
                yield break;
            }

            // 睡眠中
            if (0 < status.睡眠Time)
            {
                BattleMessage.Clear();
                BattleMessage.Add(GetBattlerName(command.Character) + "は\n眠っている");
                yield return AnyTouch.WaitOnPointerDown(0.3f);
                yield break;
            }

            // 混乱してたら行動ランダム
            if (0 < status.混乱Time)
            {
                // After the confusion message, a draw from GetRange(0, 99) below 50 rewrites the
                // action; otherwise the original command runs unchanged.
                BattleMessage.Clear();
                BattleMessage.Add(GetBattlerName(command.Character) + "は\n混乱している");
                yield return AnyTouch.WaitOnPointerDown(0.3f);

                // 50%くらいで実行
                if (MyCommon.GetRange(0, 99) < 50)
                {
                    // A selectNo of 0 or 1 makes the action an Attack on a random battler, which
                    // may be the enemy, an ally or the actor itself. A 2 makes it Defense, and any
                    // other value makes the battler idle and ends the action.
                    int selectNo = MyCommon.GetRange(0, 3);
                    switch (selectNo)
                    {
                        // 愚か者
                        case 0:
                        case 1:
                            // The command is edited in place, and GetBattlerCommand returns this
                            // same object. A switch to Defense therefore raises this battler's
                            // defense for the rest of the turn, and a rewritten かばう or 護衛 command
                            // stops protecting anyone.
                            command.Type = BattleCommand.Command.CommandType.Attack;
                            int selectTarget = MyCommon.GetRange(0, 3);
                            switch (selectTarget)
                            {
                                // 愚か者
                                case 0: command.Target = BattleCommand.Command.Battler.Enemy00; break;
                                case 1: command.Target = BattleCommand.Command.Battler.Player00; break;
                                case 2: command.Target = BattleCommand.Command.Battler.Player01; break;
                                case 3: command.Target = BattleCommand.Command.Battler.Player02; break;
                            }
                            break;

                        // 身を守る
                        case 2:
                            command.Type = BattleCommand.Command.CommandType.Defense;
                            break;

                        // ぼーっとする
                        default:
                            BattleMessage.Add(GetBattlerName(command.Character) + "は\nぼーっとしている");
                            yield return AnyTouch.WaitOnPointerDown(0.3f);
                            yield break;
                    }
                }
            }

            // The window is cleared once here. Each List entry goes back through RunCommand, so it
            // passes the death, sleep and confusion gates on its own and clears the window again.
            BattleMessage.Clear();
            if (command.Type == BattleCommand.Command.CommandType.List)
            {
                foreach (var item in command.List)
                {
                    yield return RunCommand(item);
                }
            }

            else if (command.Type == BattleCommand.Command.CommandType.Attack)
            {
                yield return RunCommandAttack(command);
            }
            else if (command.Type == BattleCommand.Command.CommandType.AttackKaisin)
            {
                yield return RunCommandAttackKaisin(command);
            }
            else if (command.Type == BattleCommand.Command.CommandType.Defense)
            {
                // Defense only shows a message. Its ×1.5 comes from GetBattlerDefense, which reads
                // this command whenever the battler is hit this turn, even before this entry's
                // turn comes.
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.身をまもる);
                BattleMessage.Add(GetBattlerName(command.Character) + "は\n身をまもっている");
                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
            else if (command.Type == BattleCommand.Command.CommandType.Item)
            {
                yield return UseItem(command);
            }
            else if (command.Type == BattleCommand.Command.CommandType.Skill)
            {
                yield return UseSkill(command);
            }
            else if (command.Type == BattleCommand.Command.CommandType.Runaway)
            {
                yield return RunCommandRunaway(command);
            }
        }

        /// <summary>
        /// 通常の攻撃
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator RunCommandAttack(BattleCommand.Command command)
        {
            // Enemy attacks hit either every party member (Target PlayerAll) or one chosen player;
            // party attacks first roll for a critical hit.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                // 特殊攻撃
                if (command.Target == BattleCommand.Command.Battler.PlayerAll)
                {
                    // A non-empty Message replaces the default line, and the same check switches
                    // the damage source to the command's Attack value.
                    if (string.IsNullOrEmpty(command.Message))
                    {
                        BattleMessage.Add(GetBattlerName(command.Character) + "が\n全員を攻撃");
                    }
                    else
                    {
                        BattleMessage.Add(command.Message);
                    }

                    // The animation comes from Command.Action, which NewEnemyCommandAttackAll
                    // fills from ActionEnemyType, Jump by default.
                    yield return ActionEnemy((ActionEnemyType)command.Action);

                    // Party slots 0 to 2 are visited in order and dead ones skipped; each target
                    // gets its own damage and evasion roll, and ToDamage may end the battle
                    // partway through the loop.
                    for (int i = 0; i < 3; ++i)
                    {
                        var v = (BattleCommand.Command.Battler)i;
                        if (0 < GetBattlerHp(v))
                        {
                            int damage = 0;
                            // Without a Message the enemy's buffed attack from GetBattlerAttack is
                            // used; with one, the raw int in command.Attack is set against the
                            // target's defense.
                            if (string.IsNullOrEmpty(command.Message))
                            {
                                damage = GetAttackDamage(command.Character, v);
                            }
                            else
                            {
                                damage = GetAttackDamage(command.Attack, v);
                            }

                            // Evasion is a GetRange(0, 99) draw compared with the target's evasion
                            // rate, which is halved when the attacker has 努力Time.
                            bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(v, command.Character);

                            BattleMessage.Clear();
                            yield return ToDamage(v, damage, kaihi);
                        }
                    }
                }
                else
                {
                    BattleMessage.Add(GetBattlerName(command.Character) + "の\n攻撃");
                    yield return ActionEnemy(ActionEnemyType.Jump);

                    // A target that fell earlier in the turn is swapped for a living player picked
                    // by GetTargetPlayerIndex.
                    while (GetBattlerHp(command.Target) <= 0)
                    {
                        command.Target = (BattleCommand.Command.Battler)GetTargetPlayerIndex();
                    }

                    int damage = GetAttackDamage(command.Character, command.Target);
                    bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);

                    yield return ToDamage(command.Target, damage, kaihi);
                }
            }
            else
            {
                // レベルから会心の一撃かどうか計算
                int chara = (int)command.Character;
                // The critical chance from LevelData.GetKaisin for this character's level is
                // compared with a float from GetRange(0f, 1f); a draw less than or equal to the
                // chance runs RunCommandAttackKaisin instead.
                var kaisin = LevelData.GetKaisin(chara, SaveData.Instance.Character[chara].Level);
                var randKaisin = MyCommon.GetRange(0f, 1f);

                Debug.Log(string.Empty + randKaisin + " " + kaisin);
                if (randKaisin <= kaisin)
                {
                    yield return RunCommandAttackKaisin(command);
                }
                else
                {
                    BattleMessage.Add(GetBattlerName(command.Character) + "の\n攻撃");
                    yield return ActionPlayer(command.Character, ActionPlayerType.Slide);

                    int damage = GetAttackDamage(command.Character, command.Target);
                    bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
                    yield return ToDamage(command.Target, damage, kaihi);
                }
            }
        }

        /// <summary>
        /// 会心の一撃
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator RunCommandAttackKaisin(BattleCommand.Command command)
        {
            // Critical hits bypass the target's defense and the evasion roll, though ToDamage can
            // still hand the hit to a protector. An enemy critical aimed at PlayerAll only logs an
            // error.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                if (command.Target == BattleCommand.Command.Battler.PlayerAll)
                {
                    Debug.LogError("RunCommandAttackKaisin PlayerAll");
                }
                else
                {
                    BattleMessage.Add(GetBattlerName(command.Character) + "の\n攻撃");
                    yield return ActionEnemy(ActionEnemyType.Jump);
                    BattleMessage.Add("痛恨の一撃！！");

                    // Damage is the enemy's buffed attack passed to MyCommon.GetValue with 0.1f,
                    // so attack 80 under 力ため passes 160.
                    int attack = GetBattlerAttack(command.Character);
                    while (GetBattlerHp(command.Target) <= 0)
                    {
                        command.Target = (BattleCommand.Command.Battler)GetTargetPlayerIndex();
                    }

                    yield return ToDamage(command.Target, MyCommon.GetValue(attack, 0.1f), false);
                }
            }
            else
            {
                BattleMessage.Add(GetBattlerName(command.Character) + "の\n攻撃");
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);

                BattleMessage.Add("会心の一撃！！");

                // Party critical damage is buffed attack times 1.5, with GetValue's result cast to
                // int. Attack 100 with 熱血 is 150 from GetBattlerAttack, so 225 goes to GetValue.
                int attack = GetBattlerAttack(command.Character);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
                yield return ToDamage(command.Target, (int)MyCommon.GetValue(attack * 1.5f, 0.1f), false);
            }
        }

        /// <summary>
        /// 逃げる
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator RunCommandRunaway(BattleCommand.Command command)
        {
            // On success an enemy escape goes straight to EndFade, not to _battleEndWin, so
            // BattleWin's experience is not awarded.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.逃げる);
                BattleMessage.Clear();
                BattleMessage.Add(GetBattlerName(command.Character) + "は\n逃げ出した");
                yield return AnyTouch.WaitOnPointerDown(0.3f);

                if (MyCommon.GetRange(0, 1) == 0)
                {
                    BattleMessage.Add("敵は逃げ去った");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    yield return EndFade();
                }
                else
                {
                    BattleMessage.Add("しかし、逃げられなかった");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }
            }
            else
            {
                // The party escapes as one group, announced under Character[0]'s name.
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.逃げる);
                BattleMessage.Clear();
                BattleMessage.Add(SaveData.Instance.Character[0].Name + "たちは\n逃げ出した");
                yield return AnyTouch.WaitOnPointerDown(0.3f);
                // A GetRange(0, 99) draw is compared with GetNigeru times (Runnaway + 1), so each
                // failure raises the threshold by the base value; a base of 25 gives 25, 50, 75,
                // then 100.
                if (MyCommon.GetRange(0, 99) < EnemyData.GetNigeru(EnemyId) * (Runnaway + 1))
                {
                    yield return _battleEndRunaway();
                }
                else
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.まわりこまれた);
                    BattleMessage.Add("しかし、まわりこまれた");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    // Failed attempts keep adding up for the whole battle until Appear resets
                    // them, and the debug panel is refreshed to show the higher chance.
                    Runnaway++;
                    UpdateDebugEnemyStatus();
                }
            }
        }

        /// <summary>
        /// モンスターが動く
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private IEnumerator ActionEnemy(ActionEnemyType type)
        {
            // Plays the enemy animation and waits for the tween to stop, then waits through
            // AnyTouch.WaitOnPointerDown(0.3f) before the caller goes on.
            Sequence seq = null;

            if (type == ActionEnemyType.Jump)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.敵ジャンプ);
                float time = 0.2f;
                // One jump of power 16 lasting 0.2 seconds, ending at the position it started
                // from.
                seq = Enemy.transform.DOJump(Enemy.transform.position, 16, 1, time);
            }
            // 点滅
            else if (type == ActionEnemyType.Blink)
            {
                // Three off/on cycles of 0.07 seconds each, 0.42 seconds in all, made from
                // callbacks that toggle the enemy's GameObject.
                float blinkTime = 0.07f;
                int blinkNum = 3;

                seq = DOTween.Sequence();
                for (int i = 0; i < blinkNum; ++i)
                {
                    seq.AppendCallback(() => Enemy.gameObject.SetActive(false));
                    seq.AppendInterval(blinkTime);
                    seq.AppendCallback(() => Enemy.gameObject.SetActive(true));
                    seq.AppendInterval(blinkTime);
                }
            }

            // seq stays null for any other ActionEnemyType value; then only the touch wait runs.
            if (seq != null)
            {
                seq.Play();
                while (seq.IsPlaying())
                {
                    yield return null;
                }
            }

            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// プレイヤーが動く
        /// </summary>
        /// <param name="battler"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private IEnumerator ActionPlayer(BattleCommand.Command.Battler battler, ActionPlayerType type)
        {
            // Slides the battler's status panel 8 units right over 0.1 seconds and waits on
            // AnyTouch. It then tweens 8 units left from the current position and waits until that
            // tween stops playing.
            var status = GetBattlerStatusChange(battler);

            var t = GetBattlerTransform(battler);
            t.DOMoveX(t.position.x + 8, 0.1f);
            yield return AnyTouch.WaitOnPointerDown(0.3f);

            var end = t.DOMoveX(t.position.x - 8, 0.1f);
            while (end.IsPlaying())
            {
                yield return null;
            }
        }

        /// <summary>
        /// 名前取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public string GetBattlerName(BattleCommand.Command.Battler battler)
        {
            // Party battlers map to SaveData.Character by index, PlayerAll to a fixed label and
            // Enemy00 to EnemyData's name; any other value logs an error and returns an empty
            // string.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00: return SaveData.Instance.Character[0].Name;
                case BattleCommand.Command.Battler.Player01: return SaveData.Instance.Character[1].Name;
                case BattleCommand.Command.Battler.Player02: return SaveData.Instance.Character[2].Name;
                case BattleCommand.Command.Battler.PlayerAll: return "ぜんいん";
                case BattleCommand.Command.Battler.Enemy00: return EnemyData.GetName(EnemyId);
            }

            Debug.LogError("GetBattlerName " + battler);
            return string.Empty;
        }

        /// <summary>
        /// 行動できるか
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public bool CanBattlerBehavior(BattleCommand.Command.Battler battler)
        {
            // Party members need SaveData's CanBehavior and no active 睡眠Time, while the enemy is
            // checked only for sleep. SelectCommand uses this to count actors and GetKabau to
            // decide whether a protector counts.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    int chara = (int)battler;
                    return SaveData.Instance.Character[chara].CanBehavior() && !(statusChange[chara].睡眠Time > 0);

                case BattleCommand.Command.Battler.Enemy00:
                    return statusChange[3].睡眠Time <= 0;
            }

            Debug.LogError("CanBattlerBehavior " + battler);
            return false;
        }

        /// <summary>
        /// 体力を取得する
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public int GetBattlerHp(BattleCommand.Command.Battler battler)
        {
            // PlayerAll and any other value log an error and return 0, which callers such as
            // RunCommand treat as a fallen battler.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    return SaveData.Instance.Character[(int)battler].Heart;

                case BattleCommand.Command.Battler.Enemy00:
                    return EnemyHp;
            }

            Debug.LogError("GetBattlerHp " + battler);
            return 0;
        }

        /// <summary>
        /// 体力を上げ下げする
        /// </summary>
        /// <param name="battler"></param>
        /// <param name="hp"></param>
        public void AddBattlerHp(BattleCommand.Command.Battler battler, int hp)
        {
            // Positive hp heals and negative hp damages. Party changes go straight into Heart with
            // no clamp in this method, then the status window is refreshed.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    {
                        var chara = SaveData.Instance.Character[(int)battler];
                        chara.Heart += hp;
                        BattleStatus.UpdateUi();
                    }
                    break;

                case BattleCommand.Command.Battler.Enemy00:
                    {
                        // Enemy HP is clamped to 0 through EnemyData's maximum: 30 minus 50 gives
                        // 0, and 90 plus 40 stops at a maximum of 100. The EnemyHp <= 0 checks
                        // therefore see exactly 0 after a kill.
                        EnemyHp = Mathf.Clamp(EnemyHp + hp, 0, EnemyData.GetHp(EnemyId));
                        UpdateDebugEnemyStatus();
                    }
                    break;

                default:
                    Debug.LogError("AddBattlerHp " + battler);
                    break;
            }
        }

        /// <summary>
        /// 精神を上げ下げする
        /// </summary>
        /// <param name="battler"></param>
        /// <param name="mp"></param>
        public void AddBattlerMp(BattleCommand.Command.Battler battler, int mp)
        {
            // Routes MP changes the same way AddBattlerHp routes HP.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    {
                        var chara = SaveData.Instance.Character[(int)battler];
                        chara.Mp += mp;
                        BattleStatus.UpdateUi();
                    }
                    break;

                case BattleCommand.Command.Battler.Enemy00:
                    {
                        // The enemy has no MP value here, so mp is ignored and only the debug
                        // panel is refreshed.
                        UpdateDebugEnemyStatus();
                    }
                    break;

                default:
                    Debug.LogError("AddBattlerMp " + battler);
                    break;
            }
        }

        /// <summary>
        /// 攻撃力を取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public int GetBattlerAttack(BattleCommand.Command.Battler battler)
        {
            // Starts from the party member's GetTotalAttack or EnemyData's attack, multiplies by
            // every active effect, and truncates to int only at the end.
            float attack = 0;
            StatusChange status = null;

            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    {
                        var chara = SaveData.Instance.Character[(int)battler];
                        attack = chara.GetTotalAttack();
                        status = this.statusChange[(int)battler];
                    }
                    break;

                case BattleCommand.Command.Battler.Enemy00:
                    {
                        attack = EnemyData.GetAttack(EnemyId);
                        status = this.statusChange[3];
                    }
                    break;

                default:
                    Debug.LogError("GetBattlerAttack " + battler);
                    return 0;
            }

            // Multipliers stack: base 100 with 熱血 and 応援 gives 100 × 1.5 × 1.5 = 225, adding 力ため
            // gives 450, and さらに力ためTime multiplies by a further 3.
            if (0 < status.熱血Time)
            {
                attack *= 1.5f;
            }
            if (0 < status.応援Time)
            {
                attack *= 1.5f;
            }
            if (0 < status.力ためTime)
            {
                attack *= 2;
            }
            if (0 < status.さらに力ためTime)
            {
                attack *= 3;
            }

            // Using 一撃 this turn adds ×1.5 to every attack the battler makes during the turn,
            // including hits before the skill's own slot; a sealed battler gets no bonus because
            // IsBattlerSkill returns false.
            if (IsBattlerSkill(battler, SkillData.Id.一撃))
            {
                attack *= 1.5f;
            }

            return (int)attack;
        }

        /// <summary>
        /// 防御力を取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public int GetBattlerDefense(BattleCommand.Command.Battler battler)
        {
            // Defense starts from GetTotalDefense or EnemyData's defense, then takes ×1.5 for
            // guarding or 護衛 and ×1.25 each for 根性 and 応援. 80 with Defense and 根性 becomes 80 × 1.5
            // × 1.25 = 150.
            float defense = 0;
            StatusChange status = null;
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    {
                        var chara = SaveData.Instance.Character[(int)battler];
                        defense = chara.GetTotalDefense();
                        status = this.statusChange[(int)battler];
                    }
                    break;

                case BattleCommand.Command.Battler.Enemy00:
                    {
                        defense = EnemyData.GetDefense(EnemyId);
                        status = this.statusChange[3];
                    }
                    break;

                default:
                    Debug.LogError("GetBattlerDefense " + battler);
                    return 0;
            }

            // The guard bonus reads this turn's command, so it applies from the start of the turn,
            // even before the battler's own Defense entry runs.
            var command = GetBattlerCommand(battler);
            if (IsBattlerSkill(battler, SkillData.Id.護衛)
             || (command != null && command.Type == BattleCommand.Command.CommandType.Defense))
            {
                defense *= 1.5f;
            }

            if (0 < status.根性Time)
            {
                defense *= 1.25f;
            }
            if (0 < status.応援Time)
            {
                defense *= 1.25f;
            }

            return (int)defense;
        }

        /// <summary>
        /// バトラーのコマンドを取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public BattleCommand.Command GetBattlerCommand(BattleCommand.Command.Battler battler)
        {
            // Linear scan returning the first entry for the battler, or null. For Enemy00 this
            // finds the List wrapper rather than its inner commands.
            for (int i = 0; i < commands.Count; ++i)
            {
                if (commands[i].Character == battler)
                {
                    return commands[i];
                }
            }

            return null;
        }

        /// <summary>
        /// バトラーのステータス変動取得
        /// </summary>
        public StatusChange GetBattlerStatusChange(BattleCommand.Command.Battler battler)
        {
            // Maps battlers to statusChange slots 0 to 3; PlayerAll and any other value log an
            // error and return null.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00: return this.statusChange[0];
                case BattleCommand.Command.Battler.Player01: return this.statusChange[1];
                case BattleCommand.Command.Battler.Player02: return this.statusChange[2];
                case BattleCommand.Command.Battler.Enemy00: return this.statusChange[3];
            }

            Debug.LogError("GetBattlerStatusChange " + battler);
            return null;
        }

        /// <summary>
        /// 誰かがこのスキルを使っているかどうか
        /// </summary>
        /// <param name="battler"></param>
        /// <param name="skillId"></param>
        /// <returns></returns>
        public bool IsBattlerSkill(BattleCommand.Command.Battler battler, SkillData.Id skillId)
        {
            // Counts only when this turn's command is a Skill with this id and the battler is not
            // sealed. 封印 thus turns off 速攻 priority, the 一撃 bonus and かばう or 護衛 protection,
            // besides UseSkill refusing the skill.
            var command = GetBattlerCommand(battler);
            if (command == null)
            {
                return false;
            }

            var status = GetBattlerStatusChange(command.Character);
            if (0 < status.封印Time)
            {
                return false;
            }

            return command.Type == BattleCommand.Command.CommandType.Skill
                && command.Value == (int)skillId;
        }

        /// <summary>
        /// 回避率を取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public int GetBattlerKaihi(BattleCommand.Command.Battler battler)
        {
            // When someone protects this battler, the protector's evasion is used, so the roll
            // matches whoever takes the hit in ToDamage.
            var command = GetKabau(battler);
            if (command != null)
            {
                battler = command.Character;
            }

            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    int chara = (int)battler;
                    // A sleeping party member's evasion is doubled, 12 becoming 24; the enemy's
                    // comes straight from EnemyData.
                    if (0 < statusChange[chara].睡眠Time)
                    {
                        return SaveData.Instance.Character[chara].GetTotalKaihi() * 2;
                    }
                    return SaveData.Instance.Character[chara].GetTotalKaihi();

                case BattleCommand.Command.Battler.Enemy00:
                    return EnemyData.GetKaihi(EnemyId);
            }

            Debug.LogError("GetBattlerAttack " + battler);
            return 0;
        }

        /// <summary>
        /// 攻撃する側の命中率アップ（努力）を加味した回避率を取得
        /// </summary>
        public int GetBattlerKaihi(BattleCommand.Command.Battler battler, BattleCommand.Command.Battler attacker)
        {
            // An attacker with 努力Time halves the defender's evasion by integer division, so 25
            // becomes 12.
            int kaihi = GetBattlerKaihi(battler);
            return 0 < GetBattlerStatusChange(attacker).努力Time ? kaihi / 2 : kaihi;
        }

        /// <summary>
        /// トランスフォーム取得
        /// </summary>
        /// <param name="battler"></param>
        /// <returns></returns>
        public Transform GetBattlerTransform(BattleCommand.Command.Battler battler)
        {
            // Party transforms are children of BattleStatus.Content at the battler's index, so the
            // panel order there must follow Player00 to Player02.
            switch (battler)
            {
                case BattleCommand.Command.Battler.Player00:
                case BattleCommand.Command.Battler.Player01:
                case BattleCommand.Command.Battler.Player02:
                    return BattleStatus.Content.GetChild((int)battler);

                case BattleCommand.Command.Battler.Enemy00:
                    return Enemy.transform;
            }

            Debug.LogError("GetBattlerTransform " + battler);
            return null;
        }

        /// <summary>
        /// ダメージを計算
        /// </summary>
        /// <param name="attack"></param>
        /// <param name="defense"></param>
        /// <returns></returns>
        public int GetAttackDamage(BattleCommand.Command.Battler attack, BattleCommand.Command.Battler defense)
        {
            // Defense is taken from the protector when GetKabau finds one, matching ToDamage's
            // redirect of the hit.
            var command = GetKabau(defense);
            if (command != null)
            {
                defense = command.Character;
            }

            int damage = GetBattlerAttack(attack) - GetBattlerDefense(defense);
            // When defense meets or exceeds attack the result is MyCommon.GetRange(0, 1) instead
            // of a scaled value. Attack 120 against defense 150 gives -30 and takes this path, and
            // a 0 then shows as no damage in ToDamage.
            if (damage <= 0)
            {
                return MyCommon.GetRange(0, 1);
            }

            // A positive difference goes to MyCommon.GetValue with 0.1f, so attack 200 against
            // defense 120 passes 80.
            return MyCommon.GetValue(damage, 0.1f);
        }

        /// <summary>
        /// ダメージを計算
        /// </summary>
        /// <param name="attack"></param>
        /// <param name="defense"></param>
        /// <returns></returns>
        public int GetAttackDamage(int attack, BattleCommand.Command.Battler defense)
        {
            // Same as the battler overload but with a raw attack number, used when an all-party
            // attack carries its own Attack value.
            var command = GetKabau(defense);
            if (command != null)
            {
                defense = command.Character;
            }

            int damage = attack - GetBattlerDefense(defense);
            if (damage <= 0)
            {
                return MyCommon.GetRange(0, 1);
            }

            return MyCommon.GetValue(damage, 0.1f);
        }

        /// <summary>
        /// かばっている人を取得
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public BattleCommand.Command GetKabau(BattleCommand.Command.Battler target)
        {
            // Scans party indices in order and returns a Command built from the first one that can
            // act, uses unsealed かばう or 護衛 and targets the given battler; null means no protector.
            // The protector's place in the turn order does not matter, since the whole turn's list
            // is searched.
            for (int i = 0; i < SaveData.Instance.Character.Length; ++i)
            {
                var command = GetBattlerCommand((BattleCommand.Command.Battler)i);
                if (command == null)
                {
                    continue;
                }

                if (CanBattlerBehavior(command.Character))
                {
                    if (IsBattlerSkill(command.Character, SkillData.Id.かばう)
                     || IsBattlerSkill(command.Character, SkillData.Id.護衛))
                    {
                        if (command.Target == target)
                        {
                            return new BattleCommand.Command(command);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// モンスター討伐
        /// </summary>
        public IEnumerator BattleWin()
        {
            // Stops the BGM, hides the enemy and announces the win, then gives the same experience
            // to every living party member and shows their level-ups.
            BattleMessage.Clear();
            SingletonMonoBehaviour<SoundManager>.Instance.StopBgmFade();
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.バトル勝利);
            Enemy.gameObject.SetActive(false);
            BattleMessage.Add(string.Format("{0}を\nたおした！", EnemyData.GetName(EnemyId)));
            yield return AnyTouch.WaitOnPointerDown(0.3f);

            var chara = SaveData.Instance.Character;
            // Experience is EnemyData's value scaled by a float from GetRange(0.9f, 1.1f) and
            // truncated, so 200 × 1.05 gives 210. Fallen members receive none.
            int exp = (int)(EnemyData.GetExp(EnemyId) * MyCommon.GetRange(0.9f, 1.1f));

            BattleMessage.Clear();
            BattleMessage.Add(string.Format("{0}たちは\n{1}の経験値を獲得！", chara[0].Name, exp));
            yield return AnyTouch.WaitOnPointerDown(0.3f);

            // レベルアップ
            for (int i = 0; i < chara.Length; ++i)
            {
                if (chara[i].Heart <= 0)
                {
                    continue;
                }

                int before = chara[i].Level;
                chara[i].Exp += exp;
                // Exp is capped at 9,999,999 after the addition.
                if (9999999 < chara[i].Exp)
                {
                    chara[i].Exp = 9999999;
                }

                // Level is read before and after adding Exp, and one message set runs per level
                // gained. With before 4 and after 6 the loop runs for n = 4 and 5 and announces
                // levels 6 and 7, since the shown level is n + 2.
                int after = chara[i].Level;
                for (int n = before; n < after; ++n)
                {
                    int level = n + 2;
                    BattleMessage.Clear();
                    BattleMessage.Add(string.Format("{0}は\nレベルが{1}になった！", chara[i].Name, level));
                    SingletonMonoBehaviour<SoundManager>.Instance.StopSe();
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.レベルアップ);
                    yield return AnyTouch.WaitOnPointerDown(2);

                    // For Character[0] only, a shown level that is a multiple of 10 shows an
                    // interstitial when a MyAdmob singleton exists.
                    if (i == 0 && (level % 10) == 0 && SingletonMonoBehaviour<MyAdmob>.Instance)
                    {
                        SingletonMonoBehaviour<MyAdmob>.Instance.ShowInterstitial();
                    }

                    // Each gain is the LevelData value at n + 1 minus the value at n, so HP 120
                    // then 132 shows +12.
                    BattleMessage.Add(string.Format("体力 ＋{0,2}　精神 ＋{1,2}"
                        , LevelData.GetHp(i, n + 1) - LevelData.GetHp(i, n)
                        , LevelData.GetMp(i, n + 1) - LevelData.GetMp(i, n)));
                    BattleMessage.Add(string.Format("攻撃 ＋{0,2}　防御 ＋{1,2}"
                        , LevelData.GetAttack(i, n + 1) - LevelData.GetAttack(i, n)
                        , LevelData.GetDefense(i, n + 1) - LevelData.GetDefense(i, n)));
                    BattleStatus.UpdateUi();
                    yield return AnyTouch.WaitOnPointerDown(0.3f);

                    // スキル覚える
                    var beforeSkill = SkillData.GetSkill(i, level - 2, true, true);
                    // New skills are those listed for level - 1 but not for level - 2 (n + 1
                    // against n), and each is announced on its own.
                    var afterSkill = SkillData.GetSkill(i, level - 1, true, true);
                    foreach (var skill in beforeSkill)
                    {
                        afterSkill.Remove(skill);
                    }

                    foreach (var skill in afterSkill)
                    {
                        BattleMessage.Clear();
                        BattleMessage.Add(string.Format("{0}は\n{1}のとくぎをおぼえた", chara[i].Name, SkillData.GetName(skill)));
                        yield return AnyTouch.WaitOnPointerDown(0.3f);
                    }
                }
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void BattleEnd()
        {
            // Clears IsRun, hides the UI, drops the end callbacks, empties every List command and
            // the command list, and stops the RunCommands coroutine through the handle stored in
            // Battle.
            IsRun = false;
            Show(false);

            _battleEndWin = null;
            _battleEndRunaway = null;
            _battleEndLose = null;
            // Inner lists come from NewEnemyCommandList and are cleared before the outer list,
            // which is the same list object that reached Battle.
            for (int i = 0; i < commands.Count; ++i)
            {
                if (commands[i].List != null)
                {
                    commands[i].List.Clear();
                }
            }
            commands.Clear();

            StopCoroutine(Coroutine);
            Coroutine = null;
        }

        /// <summary>
        /// ダメージなしの文字列
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private string GetNoDamage(string target)
        {
            return string.Format("{0}に\nダメージは与えられなかった", target);
        }

        /// <summary>
        /// 回避の文字列
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private string GetKaihi(string target)
        {
            return string.Format("{0}は\nひらりと身をかわした", target);
        }

        /// <summary>
        /// 戦闘終了：勝ち
        /// </summary>
        private IEnumerator BattleEndWin()
        {
            // Default win path: BattleWin's rewards, then EndFade back to the room.
            yield return BattleWin();
            yield return EndFade();
        }

        /// <summary>
        /// 戦闘終了：負け
        /// </summary>
        private IEnumerator BattleEndLose()
        {
            // Default loss path: announces the wipe, fades to black and loads the タイトル room
            // through GameController, fading back in when the load finishes.
            SingletonMonoBehaviour<SoundManager>.Instance.StopBgmFade();

            BattleController.Instance.BattleMessage.Clear();
            BattleController.Instance.BattleMessage.Add(string.Format("{0}たちは\n全滅した……", SaveData.Instance.Character[0].Name));
            yield return BattleController.Instance.AnyTouch.WaitOnPointerDown(0.3f);

            yield return Fade.StartAlphaFadeEnumerator(Color.black, false);
            bool end = false;
            // end flips inside the load callback, so the loop below waits for the scene load and
            // BattleEnd runs only after it.
            GameController.Instance.LoadRoomScene("タイトル", () =>
            {
                end = true;
                Fade.StartAlphaFade(Color.black, true);
            });

            while (!end)
            {
                yield return null;
            }

            BattleEnd();
        }

        /// <summary>
        /// 戦闘終了：逃走
        /// </summary>
        private IEnumerator BattleEndRunaway()
        {
            // Default escape path: one message, then EndFade.
            BattleMessage.Add("敵をふりきった");
            yield return AnyTouch.WaitOnPointerDown(0.3f);
            yield return EndFade();
        }

        /// <summary>
        /// Fades out, hides the battle UI and restarts music from the DefaultBgm on the first root
        /// object of SaveData's room scene if that scene is loaded, then fades back in. BattleEnd
        /// runs only after the fade-in callback sets end.
        /// </summary>
        private IEnumerator EndFade()
        {
            bool end = false;
            Fade.StartAlphaFade(Color.black, false, () =>
            {
                Show(false);

                // Only the first root GameObject is checked for DefaultBgm; if it has none the
                // music is left as it is.
                var scene = SceneManager.GetSceneByName(SaveData.Instance.RoomScene);
                if (scene.isLoaded)
                {
                    var component = scene.GetRootGameObjects()[0].GetComponent<DefaultBgm>();
                    if (component)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(component.bgm);
                    }
                }

                Fade.StartAlphaFade(Color.black, true, () =>
                {
                    end = true;
                });
            });

            while (!end)
            {
                yield return null;
            }

            BattleEnd();
        }

        /// <summary>
        /// 敵がプレイヤーにダメージ
        /// </summary>
        /// <param name="target"></param>
        /// <param name="damage"></param>
        private IEnumerator ToDamage(BattleCommand.Command.Battler target, int damage, bool kaihi)
        {
            // Resolves one hit: a protector may take it first, then it ends as a no-damage
            // message, a dodge, or HP loss followed by win or loss checks.
            var kabauChara = GetKabau(target);
            if (kabauChara != null)
            {
                // GetKabau returns only かばう or 護衛 commands, so one of these two messages shows,
                // naming the protector and the original target.
                if (kabauChara.Value == (int)SkillData.Id.かばう)
                {
                    BattleMessage.Add(string.Format("{0}は\n{1}をかばった！"
                        , GetBattlerName(kabauChara.Character)
                        , GetBattlerName(kabauChara.Target)));
                }
                else if (kabauChara.Value == (int)SkillData.Id.護衛)
                {
                    BattleMessage.Add(string.Format("{0}は\n{1}を護衛した！"
                        , GetBattlerName(kabauChara.Character)
                        , GetBattlerName(kabauChara.Target)));
                }
                // From here the protector is the target for the message, dodge and HP change;
                // callers using GetAttackDamage and GetBattlerKaihi have already computed against
                // the protector.
                target = kabauChara.Character;
                yield return AnyTouch.WaitOnPointerDown(0.3f);
                BattleMessage.Clear();
            }

            // Zero or negative damage is checked before evasion, so a hit worth nothing shows the
            // no-damage message even when kaihi is true.
            if (damage <= 0)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.ミス);
                BattleMessage.Add(GetNoDamage(GetBattlerName(target)));
                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
            // 回避
            else if (kaihi)
            {
                // 回避
                if (target == BattleCommand.Command.Battler.Enemy00)
                {
                    var t = GetBattlerTransform(target);
                    // The enemy's dodge moves 16 units, a party member's 8, over 0.1 seconds and
                    // yoyos back to where it began.
                    t.DOMoveX(t.position.x + 16, 0.1f).SetLoops(2, LoopType.Yoyo);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.ひらりとかわした);
                    BattleMessage.Add(GetKaihi(GetBattlerName(target)));
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }
                else
                {
                    var t = GetBattlerTransform(target);
                    t.DOMoveX(t.position.x + 8, 0.1f).SetLoops(2, LoopType.Yoyo);

                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.ひらりとかわした);
                    // A sleeping party member dodges with its own message; the doubled evasion
                    // from GetBattlerKaihi makes this case likelier.
                    if (0 < statusChange[(int)target].睡眠Time)
                    {
                        BattleMessage.Add(string.Format("{0}は\nごろんと寝返ってよけた", GetBattlerName(target)));
                    }
                    else
                    {
                        BattleMessage.Add(GetKaihi(GetBattlerName(target)));
                    }
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                }
            }
            // 敵
            else if (target == BattleCommand.Command.Battler.Enemy00)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.ダメージ);
                AddBattlerHp(target, -damage);
                BattleMessage.Add(string.Format("{0}に\n{1}のダメージ！", GetBattlerName(target), damage));
                Enemy.transform.DOShakePosition(0.25f, new Vector3(128, 128, 0), 20);
                yield return AnyTouch.WaitOnPointerDown(0.3f);

                // Killing the enemy runs the win callback at once, inside the current command.
                if (EnemyHp <= 0)
                {
                    yield return _battleEndWin();
                }
            }
            // 味方
            else if (target == BattleCommand.Command.Battler.Player00
                  || target == BattleCommand.Command.Battler.Player01
                  || target == BattleCommand.Command.Battler.Player02)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.ダメージ);
                AddBattlerHp(target, -damage);
                BattleMessage.Add(string.Format("{0}に\n{1}のダメージ！", GetBattlerName(target), damage));

                var t = GetBattlerTransform(target);
                t.DOShakePosition(0.25f, new Vector3(128, 128, 0), 20);
                yield return AnyTouch.WaitOnPointerDown(0.3f);

                var chara = SaveData.Instance.Character[(int)target];
                if (chara.Heart <= 0)
                {
                    // The slot at chara.CharacterId gets a fresh StatusChange, clearing every
                    // timer on it.
                    statusChange[chara.CharacterId] = new StatusChange();

                    BattleMessage.Add(string.Format("{0}は\nちからつきてしまった", GetBattlerName(target)));
                    yield return AnyTouch.WaitOnPointerDown(0.3f);

                    // 全滅した
                    if (SaveData.Instance.GetCanBehaviorCharacterNum() <= 0)
                    {
                        // The loss callback runs once SaveData's GetCanBehaviorCharacterNum
                        // reports zero.
                        yield return _battleEndLose();
                    }
                }
            }
        }

        /// <summary>
        /// アイテムの使用
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator UseItem(BattleCommand.Command command)
        {
            // The use line shows before the stock check. If an earlier command this turn used the
            // last one, as when two members pick the final キャンディー, the second sees a count of zero
            // and gets a not-found line.
            var itemId = (ItemData.Id)command.Value;

            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.アイテムを使った);
            BattleMessage.Add(string.Format("{0}は\n{1}をつかった", GetBattlerName(command.Character), ItemData.GetName(itemId)));

            // アイテムを持ってない
            if (SaveData.Instance.GetItemNum((ItemData.Id)command.Value) <= 0)
            {
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                BattleMessage.Add(string.Format("しかし、{0}が無かった", ItemData.GetName(itemId)));
                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
            else
            {
                // Each item coroutine plays its animation, then removes one from stock with
                // AddItemNum(-1); ids not listed here do nothing and are not consumed.
                switch ((ItemData.Id)command.Value)
                {
                    case ItemData.Id.女神像:
                        yield return Item女神像(command);
                        break;

                    case ItemData.Id.キャンディー:
                        yield return Itemキャンディー(command);
                        break;

                    case ItemData.Id.チョコ:
                        yield return Itemチョコ(command);
                        break;

                    case ItemData.Id.ケーキ:
                        yield return Itemケーキ(command);
                        break;

                    case ItemData.Id.ジュース:
                        yield return Itemジュース(command);
                        break;

                    case ItemData.Id.エナジードリンク:
                        yield return Itemエナジードリンク(command);
                        break;
                }
            }
        }

        /// <summary>
        /// 体力回復
        /// </summary>
        /// <param name="target"></param>
        /// <param name="heal"></param>
        private IEnumerator HealHp(BattleCommand.Command.Battler target, int heal)
        {
            // Applies the heal through AddBattlerHp, so the enemy's gain stops at its maximum, and
            // reports the requested amount whatever was actually added.
            AddBattlerHp(target, heal);
            BattleMessage.Add(string.Format("{0}の\n体力が{1}回復した！", GetBattlerName(target), heal));
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// 精神回復
        /// </summary>
        /// <param name="target"></param>
        /// <param name="heal"></param>
        private IEnumerator HealMp(BattleCommand.Command.Battler target, int heal)
        {
            // Only a living target gets MP; a target at 0 HP gets a message that it had no effect.
            if (0 < GetBattlerHp(target))
            {
                this.AddBattlerMp(target, heal);
                BattleMessage.Add(string.Format("{0}の\n精神が{1}回復した！", GetBattlerName(target), heal));
            }
            else
            {
                BattleMessage.Add(string.Format("しかし、意味がなかった"));
            }

            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// アイテム使用、女神像
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Item女神像(BattleCommand.Command command)
        {
            // The enemy only blinks, and the item is taken from the party's stock whichever side
            // uses it.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);
            // Sets all three members to full HP and MP, fallen ones included, and clears 封印, 混乱
            // and 睡眠 while leaving buff timers as they are.
            for (int i = 0; i < 3; ++i)
            {
                SaveData.Instance.Character[i].Heart = SaveData.Instance.Character[i].MaxHeart;
                SaveData.Instance.Character[i].Mp = SaveData.Instance.Character[i].MaxMp;
                statusChange[i].封印Time = 0;
                statusChange[i].混乱Time = 0;
                statusChange[i].睡眠Time = 0;
            }

            BattleMessage.Add("全員の体力と精神と状態異常が回復した");
            BattleStatus.UpdateUi();
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// アイテム使用、キャンディー
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Itemキャンディー(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);

            // A living target gets GetHealHpSmall and a fallen one exactly 1, which raises a Heart
            // of 0 to 1.
            if (0 < GetBattlerHp(command.Target))
            {
                yield return HealHp(command.Target, GameController.GetHealHpSmall());
            }
            else
            {
                yield return HealHp(command.Target, 1);
            }
        }

        /// <summary>
        /// アイテム使用、チョコ
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Itemチョコ(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);

            // Same as キャンディー, with GetHealHpMiddle for the living and a flat 50 for the fallen.
            if (0 < GetBattlerHp(command.Target))
            {
                yield return HealHp(command.Target, GameController.GetHealHpMiddle());
            }
            else
            {
                yield return HealHp(command.Target, 50);
            }
        }

        /// <summary>
        /// アイテム使用、ケーキ
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Itemケーキ(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);
            // ケーキ heals GetHealHpBig whether or not the target is alive.
            yield return HealHp(command.Target, GameController.GetHealHpBig());
        }

        /// <summary>
        /// アイテム使用、ジュース
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Itemジュース(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);
            // Restores GetHealMpSmall through HealMp, which gives nothing to a fallen target.
            yield return HealMp(command.Target, GameController.GetHealMpSmall());
        }

        /// <summary>
        /// アイテム使用、エナジードリンク
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Itemエナジードリンク(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            SaveData.Instance.AddItemNum((ItemData.Id)command.Value, -1);
            // Same as ジュース with GetHealMpBig.
            yield return HealMp(command.Target, GameController.GetHealMpBig());
        }

        /// <summary>
        /// スキル使用
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator UseSkill(BattleCommand.Command command)
        {
            // Order: announce the skill, refuse if sealed with no MP spent, refuse if a party
            // member lacks MP, pay the cost, then dispatch.
            var skillId = (SkillData.Id)command.Value;
            BattleMessage.Add(string.Format("{0}の\n{1}", GetBattlerName(command.Character), SkillData.GetName(skillId)));

            if (0 < GetBattlerStatusChange(command.Character).封印Time)
            {
                yield return AnyTouch.WaitOnPointerDown(0.3f);
                BattleMessage.Add("しかし、特技は封印されている");
                yield return AnyTouch.WaitOnPointerDown(0.3f);
                yield break;
            }

            // A cost of -1 means the skill uses all remaining MP and always passes; otherwise Mp
            // must be at least the cost, so a cost of 10 passes with exactly 10.
            if (command.Character != BattleCommand.Command.Battler.Enemy00)
            {
                var chara = SaveData.Instance.Character[(int)command.Character];
                // 精神全部使うのも精神足りてるように見える
                if (SkillData.GetMp(skillId) == -1 || SkillData.GetMp(skillId) <= chara.Mp)
                {
                    // 大丈夫
                }
                else
                {
                    yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                    BattleMessage.Add("しかし、精神が足りなかった");
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    yield break;
                }
            }

            if (command.Character != BattleCommand.Command.Battler.Enemy00)
            {
                var chara = SaveData.Instance.Character[(int)command.Character];

                // 精神全部使う
                if (SkillData.GetMp(skillId) == -1)
                {
                    // All-MP skills subtract 999 through AddBattlerMp and fixed costs subtract the
                    // cost, so 10 MP less a cost of 10 leaves 0.
                    this.AddBattlerMp(command.Character, -999);
                }
                else if (SkillData.GetMp(skillId) <= chara.Mp)
                {
                    this.AddBattlerMp(command.Character, -SkillData.GetMp(skillId));
                }
            }

            // Unlisted ids log an error, leaving only the announcement on screen.
            switch (skillId)
            {
                case SkillData.Id.かばう: yield return Skillかばう(command); break;
                case SkillData.Id.一撃: yield return Skill一撃(command); break;
                case SkillData.Id.速攻: yield return Skill速攻(command); break;
                case SkillData.Id.必中: yield return Skill必中(command); break;
                case SkillData.Id.二回攻撃: yield return Skill二回攻撃(command); break;
                case SkillData.Id.連撃: yield return Skill連撃(command); break;
                case SkillData.Id.護衛: yield return Skill護衛(command); break;
                case SkillData.Id.熱血: yield return Skill熱血(command); break;
                case SkillData.Id.根性: yield return Skill根性(command); break;
                case SkillData.Id.努力: yield return Skill努力(command); break;
                case SkillData.Id.応援: yield return Skill応援(command); break;
                case SkillData.Id.いたわる: yield return Skillいたわる(command); break;
                case SkillData.Id.手当て: yield return Skill手当て(command); break;
                case SkillData.Id.いのる: yield return Skillいのる(command); break;
                case SkillData.Id.かんしゃく: yield return Skillかんしゃく(command); break;
                case SkillData.Id.子守唄: yield return Skill子守唄(command); break;
                case SkillData.Id.力ため: yield return Skill力ため(command); break;
                case SkillData.Id.封印: yield return Skill封印(command); break;
                case SkillData.Id.死の宣告: yield return Skill死の宣告(command); break;
                case SkillData.Id.誘惑: yield return Skill誘惑(command); break;
                case SkillData.Id.闇の波動: yield return Skill闇の波動(command); break;
                case SkillData.Id.吸血: yield return Skill吸血(command); break;

                default:
                    Debug.LogError("UseSkill " + skillId);
                    yield break;
            }
        }

        /// <summary>
        /// スキル：闇の波動：補助効果打消し
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill闇の波動(BattleCommand.Command command)
        {
            // Only the enemy branch has an effect: it clears the four buff timers on living party
            // members and leaves ailments and charge timers alone. A party member using it shows
            // only UseSkill's announcement.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                for (int i = 0; i < 3; ++i)
                {
                    if (0 < SaveData.Instance.Character[i].Heart)
                    {
                        var target = GetBattlerStatusChange((BattleCommand.Command.Battler)i);
                        target.努力Time = 0;
                        target.応援Time = 0;
                        target.熱血Time = 0;
                        target.根性Time = 0;
                    }
                }

                BattleMessage.Add(SaveData.Instance.Character[0].Name + "たちの\nステータスアップの効果が消え去った");
                BattleStatus.UpdateUi();
                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
        }

        /// <summary>
        /// スキル：誘惑：混乱
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill誘惑(BattleCommand.Command command)
        {
            // Enemy use blinks, then tries the effect on each living member in order; party use
            // targets the enemy.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                for (int i = 0; i < 3; ++i)
                {
                    if (0 < SaveData.Instance.Character[i].Heart)
                    {
                        yield return SkillTo誘惑((BattleCommand.Command.Battler)i);
                    }
                }
            }
            else
            {
                yield return SkillTo誘惑(BattleCommand.Command.Battler.Enemy00);
            }
        }

        /// <summary>
        /// A GetRange(0, 99) draw below 25 succeeds: a battler already confused gets
        /// GetValueKeizokuritu(2, 50) added to 混乱Time, and any other has the timer set to it. Both
        /// failure messages have the same text.
        /// </summary>
        private IEnumerator SkillTo誘惑(BattleCommand.Command.Battler battler)
        {
            int minTime = 2;
            int keizoku = 50;
            int success = 25;
            string name = GetBattlerName(battler);
            string[] mes = new string[]
            {
                name + "は\nさらに深く混乱した"
              , name + "は\n混乱した"
              , name + "に\n効果はなかった"
              , name + "に\n効果はなかった"
            };
            var status = GetBattlerStatusChange(battler);

            BattleMessage.Clear();
            if (MyCommon.GetRange(0, 99) < success)
            {
                if (0 < status.混乱Time)
                {
                    status.混乱Time += MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[0]);
                }
                else
                {
                    status.混乱Time = MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[1]);
                }
            }
            else
            {
                if (0 < status.混乱Time)
                {
                    BattleMessage.Add(mes[2]);
                }
                else
                {
                    BattleMessage.Add(mes[3]);
                }
            }

            BattleStatus.UpdateUi();
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// スキル：死の宣告
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill死の宣告(BattleCommand.Command command)
        {
            // Same shape as Skill誘惑: enemy use reaches every living member in order, party use
            // targets the enemy.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                for (int i = 0; i < 3; ++i)
                {
                    if (0 < SaveData.Instance.Character[i].Heart)
                    {
                        yield return SkillTo死の宣告((BattleCommand.Command.Battler)i);
                    }
                }
            }
            else
            {
                yield return SkillTo死の宣告(BattleCommand.Command.Battler.Enemy00);
            }
        }

        /// <summary>
        /// On a draw below 25 the target loses 9999 HP, which AddBattlerHp clamps to 0 for the
        /// enemy. Killing the enemy runs the win callback, and the loss check then runs on every
        /// success, whatever the target.
        /// </summary>
        private IEnumerator SkillTo死の宣告(BattleCommand.Command.Battler battler)
        {
            int success = 25;
            string name = GetBattlerName(battler);
            var status = GetBattlerStatusChange(battler);

            BattleMessage.Clear();
            if (MyCommon.GetRange(0, 99) < success)
            {
                BattleMessage.Add(name + "は\n力つきた");
                this.AddBattlerHp(battler, -9999);

                // 敵を倒した
                if (battler == BattleCommand.Command.Battler.Enemy00)
                {
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    yield return _battleEndWin();
                }
                // 全滅した
                if (SaveData.Instance.GetCanBehaviorCharacterNum() <= 0)
                {
                    yield return AnyTouch.WaitOnPointerDown(0.3f);
                    yield return _battleEndLose();
                }
            }
            else
            {
                BattleMessage.Add(name + "には\nきかなかった");
            }

            BattleStatus.UpdateUi();
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// スキル：封印
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill封印(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                for (int i = 0; i < 3; ++i)
                {
                    if (0 < SaveData.Instance.Character[i].Heart)
                    {
                        yield return SkillTo封印((BattleCommand.Command.Battler)i);
                    }
                }
            }
            else
            {
                yield return SkillTo封印(BattleCommand.Command.Battler.Enemy00);
            }
        }

        /// <summary>
        /// Same roll as SkillTo誘惑 with success 50, and GetValueKeizokuritu(3, 50) set on or added
        /// to 封印Time. While sealed, IsBattlerSkill is false and UseSkill refuses skills.
        /// </summary>
        private IEnumerator SkillTo封印(BattleCommand.Command.Battler battler)
        {
            int minTime = 3;
            int keizoku = 50;
            int success = 50;
            string name = GetBattlerName(battler);
            string[] mes = new string[]
            {
                name + "は\nさらに深く特技を封印された"
              , name + "は\n特技を封印されてしまった"
              , name + "に\n効果はなかった"
              , name + "に\n効果はなかった"
            };
            var status = GetBattlerStatusChange(battler);

            BattleMessage.Clear();
            if (MyCommon.GetRange(0, 99) < success)
            {
                if (0 < status.封印Time)
                {
                    status.封印Time += MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[0]);
                }
                else
                {
                    status.封印Time = MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[1]);
                }
            }
            else
            {
                if (0 < status.封印Time)
                {
                    BattleMessage.Add(mes[2]);
                }
                else
                {
                    BattleMessage.Add(mes[3]);
                }
            }

            BattleStatus.UpdateUi();
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// スキル：力ため
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill力ため(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                // A first use sets 力ためTime to 2; using it again while charged sets さらに力ためTime to 2
                // and clears 力ためTime, so ×3 replaces ×2. Set in turn T, the timer falls to 1 after
                // T, boosts attacks in T+1 and reaches 0 after it.
                if (0 < this.statusChange[3].力ためTime)
                {
                    BattleMessage.Add(GetBattlerName(command.Character) + "は\nさらに力をためた");
                    this.statusChange[3].さらに力ためTime = 2;
                    this.statusChange[3].力ためTime = 0;
                }
                else
                {
                    BattleMessage.Add(GetBattlerName(command.Character) + "は\n力をためた");
                    this.statusChange[3].力ためTime = 2;
                }

                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
        }

        /// <summary>
        /// スキル：子守唄
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill子守唄(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);

                for (int i = 0; i < 3; ++i)
                {
                    if (0 < SaveData.Instance.Character[i].Heart)
                    {
                        yield return SkillTo子守歌((BattleCommand.Command.Battler)i);
                    }
                }
            }
            else
            {
                yield return SkillTo子守歌(BattleCommand.Command.Battler.Enemy00);
            }
        }

        /// <summary>
        /// Sleep version of the same roll, with success 50 and GetValueKeizokuritu(2, 50) on
        /// 睡眠Time. A sleeper loses its actions in RunCommand and fails CanBattlerBehavior.
        /// </summary>
        private IEnumerator SkillTo子守歌(BattleCommand.Command.Battler battler)
        {
            int minTime = 2;
            int keizoku = 50;
            int success = 50;
            string name = GetBattlerName(battler);
            string[] mes = new string[]
            {
                name + "は\nさらに深く眠ってしまった"
              , name + "は\n眠ってしまった"
              , name + "に\n効果はなかった"
              , name + "に\n効果はなかった"
            };
            var status = GetBattlerStatusChange(battler);

            BattleMessage.Clear();
            if (MyCommon.GetRange(0, 99) < success)
            {
                if (0 < status.睡眠Time)
                {
                    status.睡眠Time += MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[0]);
                }
                else
                {
                    status.睡眠Time = MyCommon.GetValueKeizokuritu(minTime, keizoku);
                    BattleMessage.Add(mes[1]);
                }
            }
            else
            {
                if (0 < status.睡眠Time)
                {
                    BattleMessage.Add(mes[2]);
                }
                else
                {
                    BattleMessage.Add(mes[3]);
                }
            }

            BattleStatus.UpdateUi();
            yield return AnyTouch.WaitOnPointerDown(0.3f);
        }

        /// <summary>
        /// スキル：いたわる
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skillいたわる(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            // A living target gets GetHealHpSmall and a fallen one 1, like キャンディー but with no item
            // spent.
            if (0 < GetBattlerHp(command.Target))
            {
                yield return HealHp(command.Target, GameController.GetHealHpSmall());
            }
            else
            {
                yield return HealHp(command.Target, 1);
            }
        }

        /// <summary>
        /// スキル：手当て
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill手当て(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.いたわる);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            // 手当て heals a value from MyCommon.GetRange(180, 220) to a living target and a flat 100
            // to a fallen one.
            if (0 < GetBattlerHp(command.Target))
            {
                yield return HealHp(command.Target, MyCommon.GetRange(180, 220));
            }
            else
            {
                yield return HealHp(command.Target, 100);
            }
        }

        /// <summary>
        /// スキル：応援
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill応援(BattleCommand.Command command)
        {
            // Party use buffs command.Target and shows its message before the slide, while enemy
            // use buffs slot 3. 応援Time is set, not added, to GetValueKeizokuritu(3, 50), giving
            // attack ×1.5 and defense ×1.25.
            int chara = 0;
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
                chara = 3;
            }
            else
            {
                chara = (int)command.Target;
                BattleMessage.Add(string.Format("{0}の\n攻撃力と防御力がアップした！", GetBattlerName(command.Target)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            this.statusChange[chara].応援Time = MyCommon.GetValueKeizokuritu(3, 50);
            BattleStatus.UpdateUi();
        }

        /// <summary>
        /// スキル：祈る
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skillいのる(BattleCommand.Command command)
        {
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                BattleMessage.Add(string.Format("全員の\n攻撃力と防御力がアップした！", GetBattlerName(command.Target)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            // The loop runs after either branch, so even enemy use writes 応援Time into party slots
            // 0 to Character.Length - 1.
            for (int i = 0; i < SaveData.Instance.Character.Length; ++i)
            {
                this.statusChange[i].応援Time = MyCommon.GetValueKeizokuritu(3, 50);
            }
            BattleStatus.UpdateUi();
        }

        /// <summary>
        /// スキル：努力
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill努力(BattleCommand.Command command)
        {
            // Buffs the user itself, slot 3 for the enemy; while 努力Time is active, targets'
            // evasion against this battler is halved.
            int chara = 0;
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                chara = 3;
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                chara = (int)command.Character;
                BattleMessage.Add(string.Format("{0}の\n命中率がアップした！", GetBattlerName(command.Character)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            this.statusChange[chara].努力Time = MyCommon.GetValueKeizokuritu(3, 50);
            BattleStatus.UpdateUi();
        }

        /// <summary>
        /// スキル：根性
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill根性(BattleCommand.Command command)
        {
            // Buffs the user itself; active 根性Time gives ×1.25 defense in GetBattlerDefense.
            int chara = 0;
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                chara = 3;
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                chara = (int)command.Character;
                BattleMessage.Add(string.Format("{0}の\n防御力がアップした！", GetBattlerName(command.Character)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            this.statusChange[chara].根性Time = MyCommon.GetValueKeizokuritu(3, 50);
            BattleStatus.UpdateUi();
        }

        /// <summary>
        /// スキル：熱血
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill熱血(BattleCommand.Command command)
        {
            // Buffs the user itself; active 熱血Time gives ×1.5 attack in GetBattlerAttack.
            int chara = 0;
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                chara = 3;
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                chara = (int)command.Character;
                BattleMessage.Add(string.Format("{0}の\n攻撃力がアップした！", GetBattlerName(command.Character)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            this.statusChange[chara].熱血Time = MyCommon.GetValueKeizokuritu(3, 50);
            BattleStatus.UpdateUi();
        }

        /// <summary>
        /// スキル：連撃
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill連撃(BattleCommand.Command command)
        {
            // Strikes at least once, with damage and evasion rolled before each animation.
            int i = 0;
            while (true)
            {
                int damage = GetAttackDamage(command.Character, command.Target);
                bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);
                if (command.Character == BattleCommand.Command.Battler.Enemy00)
                {
                    yield return ActionEnemy(ActionEnemyType.Jump);
                }
                else
                {
                    yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
                }

                yield return ToDamage(command.Target, damage, kaihi);

                // Another strike follows while a GetRange(0, 99) draw is below 66 and the target
                // still has HP. The label uses i + 2, so the first repeat announces 2, turned into
                // full-width digits by MyCommon.ToZenkaku.
                if ((MyCommon.GetRange(0, 99) < 66) && 0 < GetBattlerHp(command.Target))
                {
                    BattleMessage.Clear();
                    BattleMessage.Add(MyCommon.ToZenkaku((string.Empty + (i + 2))) + "連撃目！");
                }
                else
                {
                    break;
                }

                i++;
            }
        }

        /// <summary>
        /// スキル：二回攻撃
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill二回攻撃(BattleCommand.Command command)
        {
            // At most two strikes, stopping early once the target's HP reaches 0.
            for (int i = 0; i < 2 && 0 < GetBattlerHp(command.Target); ++i)
            {
                int damage = GetAttackDamage(command.Character, command.Target);
                bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);
                if (command.Character == BattleCommand.Command.Battler.Enemy00)
                {
                    yield return ActionEnemy(ActionEnemyType.Jump);
                }
                else
                {
                    yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
                }

                // The second strike clears the window and labels itself before ToDamage shows the
                // result.
                if (i == 1)
                {
                    BattleMessage.Clear();
                    BattleMessage.Add("２撃目！");
                }

                yield return ToDamage(command.Target, damage, kaihi);
            }
        }

        /// <summary>
        /// スキル：必中
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill必中(BattleCommand.Command command)
        {
            // Normal damage with evasion forced off; ToDamage can still hand the hit to a
            // protector.
            int damage = GetAttackDamage(command.Character, command.Target);
            bool kaihi = false;
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
            }

            yield return ToDamage(command.Target, damage, kaihi);
        }

        /// <summary>
        /// スキル：かんしゃく
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skillかんしゃく(BattleCommand.Command command)
        {
            // Damage ignores the user's attack and the target's defense, using Character[2]'s
            // MaxHeart × 2 through GetValue, so MaxHeart 150 passes 300. It cannot be evaded, and
            // Battle moves its user to the front of the turn.
            int damage = MyCommon.GetValue(SaveData.Instance.Character[2].MaxHeart * 2, 0.1f);
            bool kaihi = false;

            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.かんしゃく);
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }

            yield return ToDamage(command.Target, damage, kaihi);
        }

        /// <summary>
        /// 速攻
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill速攻(BattleCommand.Command command)
        {
            // Hits like a normal attack; 速攻's effect is the move to the front of the turn in
            // Battle.
            int damage = GetAttackDamage(command.Character, command.Target);
            bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
            }

            yield return ToDamage(command.Target, damage, kaihi);
        }

        /// <summary>
        /// 一撃
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill一撃(BattleCommand.Command command)
        {
            // Hits like a normal attack; the ×1.5 comes from GetBattlerAttack while this command
            // is active.
            int damage = GetAttackDamage(command.Character, command.Target);
            bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
            }

            yield return ToDamage(command.Target, damage, kaihi);
        }

        /// <summary>
        /// スキル：吸血
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill吸血(BattleCommand.Command command)
        {
            int damage = GetAttackDamage(command.Character, command.Target);
            bool kaihi = MyCommon.GetRange(0, 99) < GetBattlerKaihi(command.Target, command.Character);
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Blink);
            }
            else
            {
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(SoundManager.Se.攻撃プレイヤー);
            }

            yield return ToDamage(command.Target, damage, kaihi);
            // A hit that was not dodged and dealt 2 or more heals the user half the damage rounded
            // down, so 15 heals 7.
            if (!kaihi && 2 <= damage)
            {
                AddBattlerHp(command.Character, damage / 2);
                BattleMessage.Clear();
                BattleMessage.Add("吸血の効果で" + (damage / 2) + "回復した");
                yield return AnyTouch.WaitOnPointerDown(0.3f);
            }
        }

        /// <summary>
        /// 他の人をかばう
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skillかばう(BattleCommand.Command command)
        {
            // Only the animation and message run here. Protection comes from GetKabau finding this
            // command in the turn's list, so it covers the target for the whole turn, before and
            // after this slot.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                BattleMessage.Add(string.Format("{0}は\n{1}をかばっている"
                    , GetBattlerName(command.Character)
                    , GetBattlerName(command.Target)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }
        }

        /// <summary>
        /// 他の人を護衛する
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerator Skill護衛(BattleCommand.Command command)
        {
            // Like かばう, and the active command also gives the user ×1.5 defense in
            // GetBattlerDefense.
            if (command.Character == BattleCommand.Command.Battler.Enemy00)
            {
                yield return ActionEnemy(ActionEnemyType.Jump);
            }
            else
            {
                BattleMessage.Add(string.Format("{0}は\n{1}を護衛している"
                   , GetBattlerName(command.Character)
                   , GetBattlerName(command.Target)));
                yield return ActionPlayer(command.Character, ActionPlayerType.Slide);
            }
        }

        /// <summary>
        /// 敵の追加コマンド
        /// </summary>
        /// <param name="commands"></param>
        private void AddEnemeyCommand(List<BattleCommand.Command> commands)
        {
            // Appends the enemy's command from EnemyId, TurnNum (0 on the first turn), its charge
            // timers and random draws. Skill commands aim at a random living player, though the
            // enemy branches of area skills ignore that target.
            var status = GetBattlerStatusChange(BattleCommand.Command.Battler.Enemy00);
            string enemyName = GetBattlerName(BattleCommand.Command.Battler.Enemy00);

            switch (EnemyId)
            {
                // Charges when not charged and attacks while 力ためTime is active; with the 2-turn
                // timer that is charge on turn 0, a ×2 attack on turn 1, and a fresh charge on
                // turn 2.
                case EnemyData.Id.ぴよとるめん:
                    // 力ためしていない
                    if (0 < status.力ためTime)
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandSkill(SkillData.Id.力ため));
                    }
                    break;

                case EnemyData.Id.じゃっくおーらんたん:
                    // On turns 0, 4, 8 and so on it picks between 子守唄 and an all-party attack;
                    // other turns are single attacks.
                    if (TurnNum % 4 == 0)
                    {
                        if (MyCommon.GetRange(0, 99) < 50)
                        {
                            commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄));
                        }
                        else
                        {
                            commands.Add(NewEnemyCommandAttackAll());
                        }
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    break;

                // 開幕睡眠
                case EnemyData.Id.いんぷ:
                    // 子守唄 only on the first turn, TurnNum 0.
                    if (TurnNum == 0)
                    {
                        commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄));
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    break;

                // ちょっと睡眠
                case EnemyData.Id.ドルフィー:
                    // Integer division makes TurnNum / 3 zero for turns 0, 1 and 2, so 子守唄 comes
                    // on the first three turns and attacks after that.
                    if (TurnNum / 3 == 0)
                    {
                        commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄));
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    break;

                case EnemyData.Id.おおぐちピアノ:
                    // Two single attacks in one List, each target chosen now and re-picked at run
                    // time if that player has fallen.
                    commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                    break;

                case EnemyData.Id.ヴァンパイア:
                    {
                        var list = new BattleCommand.Command[2];
                        for (int i = 0; i < list.Length; ++i)
                        {
                            // Each of two actions draws GetRange(0, 9): 0 gives 封印, 1 or 2 吸血, 3
                            // an all-party attack, and anything else a single attack.
                            switch (MyCommon.GetRange(0, 9))
                            {
                                case 0: list[i] = NewEnemyCommandSkill(SkillData.Id.封印); break;
                                case 1:
                                case 2: list[i] = NewEnemyCommandSkill(SkillData.Id.吸血); break;
                                case 3: list[i] = NewEnemyCommandAttackAll(); break;
                                default: list[i] = NewEnemyCommandAttack(); break;
                            }
                        }
                        commands.Add(NewEnemyCommandList(list));
                    }
                    break;

                case EnemyData.Id.ウルフィー:
                    commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                    break;

                // たまに力ため
                case EnemyData.Id.クマンフッド:
                    // Attacks while charged; otherwise a draw below 50 charges and anything else
                    // attacks.
                    if (0 < status.力ためTime)
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    else if (MyCommon.GetRange(0, 99) < 50)
                    {
                        commands.Add(NewEnemyCommandSkill(SkillData.Id.力ため));
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    break;

                // たまに魂攻撃
                case EnemyData.Id.ミイラおとこ:
                    // A draw of 0 gives an AttackKaisin hit on a random living player; other
                    // values a normal attack.
                    switch (MyCommon.GetRange(0, 3))
                    {
                        case 0:
                            commands.Add(NewEnemyCommandAttackTukon());
                            break;

                        default:
                            commands.Add(NewEnemyCommandAttack());
                            break;
                    }
                    break;

                // 誘惑ときどき通常攻撃
                case EnemyData.Id.マンゴーうさぎ:
                case EnemyData.Id.ピーチうさぎ:
                case EnemyData.Id.サキュバス:
                    // A draw below 25 gives 誘惑 then an attack; otherwise two attacks.
                    if (MyCommon.GetRange(0, 99) < 25)
                    {
                        commands.Add(NewEnemyCommandList(NewEnemyCommandSkill(SkillData.Id.誘惑), NewEnemyCommandAttack()));
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                    }
                    break;

                // 睡眠ときどき通常攻撃
                case EnemyData.Id.虹野おんぷ:
                case EnemyData.Id.星野ひかり:
                    // A draw below 50 gives 子守唄 then an attack; otherwise two attacks.
                    if (MyCommon.GetRange(0, 99) < 50)
                    {
                        commands.Add(NewEnemyCommandList(NewEnemyCommandSkill(SkillData.Id.子守唄), NewEnemyCommandAttack()));
                    }
                    else
                    {
                        commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                    }
                    break;

                // なんか強い
                case EnemyData.Id.けろぴー:
                    // From no charge, a draw of 10 or more charges. Next turn 力ためTime is still 1,
                    // so it charges again and sets さらに力ためTime to 2; the turn after, that timer is
                    // 1 and it attacks at ×3. A draw below 10 gives a critical hit instead of the
                    // first charge.
                    if (0 < status.さらに力ためTime)
                    {
                        commands.Add(NewEnemyCommandAttack());
                    }
                    else if (0 < status.力ためTime)
                    {
                        commands.Add(NewEnemyCommandSkill(SkillData.Id.力ため));
                    }
                    else
                    {
                        if (MyCommon.GetRange(0, 99) < 10)
                        {
                            commands.Add(NewEnemyCommandAttackTukon());
                        }
                        else
                        {
                            commands.Add(NewEnemyCommandSkill(SkillData.Id.力ため));
                        }
                    }
                    break;

                // 上級魔族
                case EnemyData.Id.雪女:
                    {
                        var list = new BattleCommand.Command[2];
                        // c allows at most one 闇の波動 per turn. Draws of 5 or 6 use it only if a
                        // party member has 応援, 根性, 熱血 or 努力 active, and otherwise become a single
                        // attack.
                        bool c = false;

                        for (int i = 0; i < 2; ++i)
                        {
                            switch (MyCommon.GetRange(0, 9))
                            {
                                case 0:
                                case 1:
                                case 2: list[i] = NewEnemyCommandAttackAll(); break;
                                case 3:
                                case 4: list[i] = NewEnemyCommandSkill(SkillData.Id.子守唄); break;
                                case 5:
                                case 6:
                                    if (!c)
                                    {
                                        for (int n = 0; n < 3; ++n)
                                        {
                                            // 効果中の人がいた
                                            if (0 < statusChange[n].応援Time
                                             || 0 < statusChange[n].根性Time
                                             || 0 < statusChange[n].熱血Time
                                             || 0 < statusChange[n].努力Time)
                                            {
                                                list[i] = NewEnemyCommandSkill(SkillData.Id.闇の波動);
                                                c = true;
                                                break;
                                            }
                                        }

                                        if (!c)
                                        {
                                            list[i] = NewEnemyCommandAttack();
                                        }
                                    }
                                    else
                                    {
                                        list[i] = NewEnemyCommandAttack();
                                    }
                                    break;

                                default: list[i] = NewEnemyCommandAttack(); break;

                            }
                        }

                        commands.Add(NewEnemyCommandList(list));
                    }
                    break;

                case EnemyData.Id.エレクトロウィスプ:
                    // GetRange(0, 1) decides between three single attacks and one all-party
                    // attack.
                    switch (MyCommon.GetRange(0, 1))
                    {
                        case 0:
                            commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                            break;

                        default:
                            commands.Add(NewEnemyCommandAttackAll());
                            break;
                    }
                    break;

                case EnemyData.Id.死神:
                    // Draws 0, 1 and 2 give 死の宣告, 子守唄 and 封印; any other value an all-party attack.
                    switch (MyCommon.GetRange(0, 3))
                    {
                        case 0: commands.Add(NewEnemyCommandSkill(SkillData.Id.死の宣告)); break;
                        case 1: commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄)); break;
                        case 2: commands.Add(NewEnemyCommandSkill(SkillData.Id.封印)); break;
                        default: commands.Add(NewEnemyCommandAttackAll()); break;
                    }
                    break;

                case EnemyData.Id.トリックオアマジック:
                case EnemyData.Id.ブラックマジシャン:
                    var magicianList = new BattleCommand.Command[2];
                    // The first action is 子守唄 on 0, 誘惑 on 1 and an all-party attack otherwise; the
                    // second is always a single attack.
                    switch (MyCommon.GetRange(0, 6))
                    {
                        case 0: magicianList[0] = NewEnemyCommandSkill(SkillData.Id.子守唄); break;
                        case 1: magicianList[0] = NewEnemyCommandSkill(SkillData.Id.誘惑); break;
                        default: magicianList[0] = NewEnemyCommandAttackAll(); break;
                    }
                    magicianList[1] = NewEnemyCommandAttack();
                    commands.Add(NewEnemyCommandList(magicianList));
                    break;

                case EnemyData.Id.元帥:
                    // A draw of 0 gives a critical hit; other draws give three all-party attacks
                    // in one List.
                    switch (MyCommon.GetRange(0, 2))
                    {
                        case 0: commands.Add(NewEnemyCommandAttackTukon()); break;
                        default: commands.Add(NewEnemyCommandList(NewEnemyCommandAttackAll(), NewEnemyCommandAttackAll(), NewEnemyCommandAttackAll())); break;
                    }
                    break;

                case EnemyData.Id.堕天使の盾:
                    switch (MyCommon.GetRange(0, 2))
                    {
                        case 0: commands.Add(NewEnemyCommandSkill(SkillData.Id.封印)); break;
                        default: commands.Add(NewEnemyCommandList(NewEnemyCommandAttackAll(), NewEnemyCommandAttackAll())); break;
                    }
                    break;

                case EnemyData.Id.メドゥーサ:
                    switch (MyCommon.GetRange(0, 3))
                    {
                        case 0: commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄)); break;
                        default: commands.Add(NewEnemyCommandList(NewEnemyCommandAttackAll(), NewEnemyCommandAttackAll())); break;
                    }
                    break;

                case EnemyData.Id.デビルプリンセス:
                    // Four-turn cycle on TurnNum % 4: turn 0 an ailment skill, turn 1 闇の波動 then an
                    // all-party attack, turn 2 a critical on Player01 or three attacks, turn 3 two
                    // all-party attacks or four single attacks.
                    switch (TurnNum % 4)
                    {
                        case 0:
                            switch (MyCommon.GetRange(0, 2))
                            {
                                case 0: commands.Add(NewEnemyCommandSkill(SkillData.Id.子守唄)); break;
                                case 1: commands.Add(NewEnemyCommandSkill(SkillData.Id.封印)); break;
                                case 2: commands.Add(NewEnemyCommandSkill(SkillData.Id.誘惑)); break;
                            }
                            break;

                        case 1:
                            commands.Add(NewEnemyCommandList(NewEnemyCommandSkill(SkillData.Id.闇の波動), NewEnemyCommandAttackAll()));
                            break;

                        case 2:
                            if (MyCommon.GetRange(0, 1) == 0)
                            {
                                // id 1 fixes the target as Player01, and RunCommandAttackKaisin
                                // swaps in a random living player if that member is down.
                                commands.Add(NewEnemyCommandAttackTukon(1));
                            }
                            else
                            {
                                commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                            }
                            break;

                        case 3:
                            if (MyCommon.GetRange(0, 1) == 0)
                            {
                                commands.Add(NewEnemyCommandList(NewEnemyCommandAttackAll(), NewEnemyCommandAttackAll()));
                            }
                            else
                            {
                                commands.Add(NewEnemyCommandList(NewEnemyCommandAttack(), NewEnemyCommandAttack(), NewEnemyCommandAttack(), NewEnemyCommandAttack()));
                            }
                            break;
                    }
                    break;

                // 通常攻撃のみ
                default:
                    commands.Add(NewEnemyCommandAttack());
                    break;
            }
        }

        /// <summary>
        /// 敵に通常攻撃コマンドを追加する
        /// </summary>
        /// <param name="id"></param>
        private BattleCommand.Command NewEnemyCommandAttack(int id = -1)
        {
            // An id of -1 picks a random living player now; any other value is cast straight to
            // the target battler.
            var command = new BattleCommand.Command();
            command.Character = BattleCommand.Command.Battler.Enemy00;
            command.Type = BattleCommand.Command.CommandType.Attack;
            if (id == -1)
            {
                command.Target = (BattleCommand.Command.Battler)GetTargetPlayerIndex();
            }
            else
            {
                command.Target = (BattleCommand.Command.Battler)id;
            }
            return command;
        }

        /// <summary>
        /// Builds an Attack aimed at PlayerAll with the animation in Action as an int; a non-null
        /// mes makes RunCommandAttack use the raw attack value instead of the enemy's stats.
        /// </summary>
        private BattleCommand.Command NewEnemyCommandAttackAll(ActionEnemyType actionEnemyType = ActionEnemyType.Jump, string mes = null, int attack = -1)
        {
            var command = new BattleCommand.Command();
            command.Character = BattleCommand.Command.Battler.Enemy00;
            command.Type = BattleCommand.Command.CommandType.Attack;
            command.Target = BattleCommand.Command.Battler.PlayerAll;
            command.Action = (int)actionEnemyType;
            command.Message = mes;
            command.Attack = attack;
            return command;
        }

        /// <summary>
        /// 敵の魂通常攻撃
        /// </summary>
        /// <returns></returns>
        private BattleCommand.Command NewEnemyCommandAttackTukon(int id = -1)
        {
            // Like NewEnemyCommandAttack but with Type AttackKaisin, so the hit skips defense and
            // the evasion roll.
            var command = new BattleCommand.Command();
            command.Character = BattleCommand.Command.Battler.Enemy00;
            command.Type = BattleCommand.Command.CommandType.AttackKaisin;
            if (id == -1)
            {
                command.Target = (BattleCommand.Command.Battler)GetTargetPlayerIndex();
            }
            else
            {
                command.Target = (BattleCommand.Command.Battler)id;
            }
            return command;
        }

        /// <summary>
        /// 敵にスキル使用コマンドを追加する
        /// </summary>
        /// <param name="id"></param>
        private BattleCommand.Command NewEnemyCommandSkill(SkillData.Id id)
        {
            // Value holds the skill id as an int, which UseSkill and IsBattlerSkill compare with
            // SkillData.Id.
            var command = new BattleCommand.Command();
            command.Character = BattleCommand.Command.Battler.Enemy00;
            command.Type = BattleCommand.Command.CommandType.Skill;
            command.Target = (BattleCommand.Command.Battler)GetTargetPlayerIndex();
            command.Value = (int)id;
            return command;
        }

        /// <summary>
        /// Wraps the given commands in one Enemy00 command of Type List; RunCommand runs the
        /// entries in array order, and BattleEnd clears the inner list.
        /// </summary>
        private BattleCommand.Command NewEnemyCommandList(params BattleCommand.Command[] command)
        {
            var list = new BattleCommand.Command();
            list.Character = BattleCommand.Command.Battler.Enemy00;
            list.Type = BattleCommand.Command.CommandType.List;
            list.List = new List<BattleCommand.Command>();
            list.List.AddRange(command);
            return list;
        }

        /// <summary>
        /// デバッグの敵を殺す
        /// </summary>
        public void DebugEnemyDeath()
        {
            // Subtracts 99999, which AddBattlerHp clamps to 0. This only sets HP and refreshes the
            // debug panel; it does not itself start the win path.
            AddBattlerHp(BattleCommand.Command.Battler.Enemy00, -99999);
        }
    }
}
