/*
 * Drives the player-controlled character on the field: each frame it moves the character from
 * input, shows or hides the search and hint buttons, and accumulates walked distance into an
 * encounter value. When a button is pressed, GetHitList collects nearby colliders, keeps them in
 * the order they were first seen and puts the least-searched ones first; Search, Hint and UseItem
 * then act on the first suitable one. _searchCount and _hitList carry that ordering across calls
 * and are cleared whenever the player walks. Trigger callbacks handle slip tiles, no-encounter
 * zones, room changes, touch scripts, item pickup and falling into holes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// プレイヤー
    /// </summary>
    public class FieldPlayer : FieldCharacter
    {
        /// <summary>
        /// 攻撃モーション
        /// </summary>
        public const string STATE_ATTACK = "attack";

        /// <summary>
        /// 走りモーション
        /// </summary>
        public const string STATE_RUN = "run";

        /// <summary>
        /// 唯一のインスタンス
        /// </summary>
        public static FieldPlayer Instance;

        /// <summary>
        /// 話しかけられるかどうかチェックするエリア 
        /// </summary>
        public CircleCollider2D SearchArea;
        /// <summary>
        /// 歩き速度
        /// </summary>
        public float WalkSpeed = 6;
        /// <summary>
        /// 行動が可能かどうか
        /// </summary>
        public bool IsControl = false;

        /// <summary>
        /// Colliders in the search circle, kept in the order they were first detected; only walking
        /// clears it, so repeated searches at one spot see a stable order.
        /// </summary>
        private List<Collider2D> _hitList = new();
        /// <summary>
        /// How many times each GameObject has been searched since the player last walked;
        /// GetHitList adds a zero entry for every hit, which lets Search increment without a key
        /// check.
        /// </summary>
        private Dictionary<object, int> _searchCount = new();
        /// <summary>
        /// 検索するGameObjectのレイヤー配列
        /// </summary>
        int _searchLayerMask;
        /// <summary>
        /// ぶつかり判定をもらうレイヤー配列
        /// </summary>
        int _runLayerMask;

        /// <summary>
        /// 戦闘するかどうかの数値
        /// </summary>
        [HideInInspector] public float Encount = 0;
        /// <summary>
        /// Encount変数の1つ前の値
        /// </summary>
        [HideInInspector] public float OldEncount = 0;
        /// <summary>
        /// 1フレーム前の座標
        /// </summary>
        [HideInInspector] public Vector3 OldPositon = new();

        /// <summary>
        /// 煙をだす
        /// </summary>
        public ParticleSystem Smoke;

        /// <summary>
        /// 街に移動するための判定
        /// </summary>
        public CircleCollider2D ToMapCollider;

        /// <summary>
        /// スリップ中か？
        /// </summary>
        bool Slip = false;

        /// <summary>
        /// エンカウントさせないか？
        /// </summary>
        public bool IsNonEncount = false;

        /// <summary>
        /// Counted down to zero each UpdateMove.
        /// </summary>
        float knockbackTime;
        /// <summary>
        /// Set by HitCallback; while true, UpdateMove ignores player input until the rigidbody has
        /// nearly stopped.
        /// </summary>
        bool knockback = false;

        /// <summary>
        /// Awake
        /// </summary>
        public new void Awake()
        {
            // The base Awake runs first so everything it sets up exists before this player
            // overrides state.
            base.Awake();
            Instance = this;
            IsControl = true;
            // Layers that can hold searchable objects; used by UpdateShowSearchPopup and
            // GetHitList.
            _searchLayerMask = LayerMask.GetMask("Character", "Item", "Gimmick", "GimmickNoHit", "GimmickGround");
            // Layers probed ahead of a sliding player to decide whether it may turn.
            _runLayerMask = LayerMask.GetMask("Default", "Map", "Gimmick");
            // The player deactivates itself after setup, so it stays hidden until something else
            // activates it.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        public new void OnDestroy()
        {
            base.OnDestroy();
            // Clearing the static reference avoids leaving a destroyed object in Instance.
            Instance = null;
        }

        /// <summary>
        /// Start
        /// </summary>
        public new void Start()
        {
            base.Start();
            // A drag of 10 lets velocity from knockback decay quickly, which is what ends the
            // knockback state in UpdateMove.
            rb.mass = 1;
            rb.drag = 10;
        }

        /// <summary>
        /// Update
        /// </summary>
        public new void Update()
        {
            // Input, button visibility and movement run only while the game controller allows
            // updates; base.Update still runs every frame either way.
            if (SingletonMonoBehaviour<GameController>.Instance.IsUpdate)
            {
                SingletonMonoBehaviour<GameControllerManager>.Instance.Menu.SetActive(true);
                SingletonMonoBehaviour<GameControllerManager>.Instance.Sound.SetActive(true);
                UpdateShowSearchPopup();
                UpdateMove();
            }
            base.Update();
        }

        /// <summary>
        /// 歩かなく滑る状態の時の処理
        /// </summary>
        void UpdateMove()
        {
            knockbackTime -= Time.deltaTime;
            if (knockbackTime < 0)
                knockbackTime = 0;
            if (knockback)
            {
                // Knockback ends once speed falls below 0.5 (squared speed below 0.25).
                if (rb.velocity.sqrMagnitude < 0.25f)
                    knockback = false;
            }
            // While falling into a hole or being carried by moving ground, input is ignored and
            // the encounter value is not advanced.
            if (IsHole || MoveGroundTo.IsMove)
                return;
            if (Slip)
            {
                // A sliding player may only turn when pushing the stick with squared length at
                // least 0.1 and something that is not a slip tile lies just ahead.
                if (MyInputAxis.IsDrag && 0.1f <= MyInputAxis.Axis.sqrMagnitude)
                {
                    // The probe point is the ToMapCollider centre nudged 0.02 in the facing
                    // direction, e.g. facing Up at (3,5) with offset (0,-0.5) gives (3,4.52).
                    Vector2 point = transform.position;
                    point += ToMapCollider.offset;
                    switch (Actor.GetDirection())
                    {
                        case IxledexActor.Direction.Up: point.y += 0.02f; break;
                        case IxledexActor.Direction.Down: point.y -= 0.02f; break;
                        case IxledexActor.Direction.Left: point.x -= 0.02f; break;
                        case IxledexActor.Direction.Right: point.x += 0.02f; break;
                    }
                    // The radius is shrunk by 0.01 so colliders merely touching the side do not
                    // count as ahead.
                    var arr = Physics2D.OverlapCircleAll(point, ToMapCollider.radius - 0.01f, _runLayerMask);
                    for (var i = 0; i < arr.Length; i++)
                    {
                        // The first hit that is not a slip tile turns the player to the stick
                        // angle; if every hit is a slip tile, the slide continues unchanged.
                        if (arr[i].tag != "SlipTile")
                        {
                            var angle = Mathf.Atan2(
                                MyInputAxis.Axis.y,
                                MyInputAxis.Axis.x) * Mathf.Rad2Deg;
                            Actor.ChangeDirection(angle);
                            break;
                        }
                    }
                }
                // While sliding, the target is always one unit further along the facing direction,
                // so the player keeps moving in a straight line in the wait pose.
                var pos = transform.position;
                switch (Actor.GetDirection())
                {
                    case IxledexActor.Direction.Up: pos.y++; break;
                    case IxledexActor.Direction.Down: pos.y--; break;
                    case IxledexActor.Direction.Left: pos.x--; break;
                    case IxledexActor.Direction.Right: pos.x++; break;
                }
                Move.NextPosition = pos;
                SetState(STATE_WAIT);
                Move.Speed = WalkSpeed;
            }
            else if (IsControl && !knockback)
            {
                // A stick with squared length at least 0.01 walks; the target is placed 100 times
                // the axis away so Move keeps heading that way rather than arriving and stopping.
                if (MyInputAxis.IsDrag && 0.01f <= MyInputAxis.Axis.sqrMagnitude)
                {
                    var pos = transform.position;
                    pos.x += MyInputAxis.Axis.x * 100;
                    pos.y += MyInputAxis.Axis.y * 100;
                    Move.NextPosition = pos;
                    SetState(STATE_WALK);
                    Move.Speed = WalkSpeed;
                    // Any walking resets search history, so the next search starts its rotation
                    // through nearby objects afresh.
                    _searchCount.Clear();
                    _hitList.Clear();
                }
                else
                {
                    Move.Stop();
                }
                // Buttons are checked in a fixed priority order, and a handled press returns
                // early, skipping the encounter update for that frame.
                if (MyTouch.GetTouchInfo("Search").IsClick && Search())
                    return;
                if (MyTouch.GetTouchInfo("Hint").IsClick && Hint())
                    return;
                if (MyTouch.GetTouchInfo("Menu").IsClick)
                {
                    SingletonMonoBehaviour<Menu>.Instance.Show(true);
                    return;
                }
                if (MyTouch.GetTouchInfo("Sound").IsClick)
                {
                    SingletonMonoBehaviour<SoundConfigUi>.Instance.Show(true);
                    return;
                }

                //戦闘するかどうかの数値を更新
                OldEncount = Encount;
                // Encount grows by the distance moved since the previous frame unless the save
                // flag is set; OldEncount keeps the value from before this frame's increase.
                if (!SaveData.Instance.IsFlag(SaveData.Flags.エンカウントなし))
                    Encount += Mathf.Abs((OldPositon - transform.position).magnitude);
                OldPositon = transform.position;
            }
        }

        /// <summary>
        /// 近くにいるリフトオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        private LiftObjectAbility GetLift()
        {
            // The search circle centre is the SearchArea's transform position plus its 2D offset,
            // as in UpdateShowSearchPopup and GetHitList.
            Vector3 pos = SearchArea.transform.position;
            pos.x += SearchArea.offset.x;
            pos.y += SearchArea.offset.y;
            List<Collider2D> hitList = new(Physics2D.OverlapCircleAll(
             pos,
             SearchArea.radius,
             LayerMask.GetMask("LiftObject")));
            if (0 < hitList.Count)
            {
                // Picks the lift whose direction best matches the facing angle; the
                // LiftObjectAbility is read from the collider's parent, and a lift already being
                // thrown yields null.
                var ret = hitList[GetRaycastNearDirection(hitList)].transform.parent.GetComponent<LiftObjectAbility>();
                if (!ret.IsThrow)
                    return ret;
            }
            return null;
        }

        /// <summary>
        /// 探すを表示する
        /// </summary>
        void UpdateShowSearchPopup()
        {
            var isSearch = false;
            var isHint = false;
            Vector3 pos = SearchArea.transform.position;
            pos.x += SearchArea.offset.x;
            pos.y += SearchArea.offset.y;
            foreach (var collider in Physics2D.OverlapCircleAll(
                 pos,
                 SearchArea.radius,
                 _searchLayerMask))
            {
                // For each collider, the search button is shown if any enabled Script on it wants
                // a search and any SearchDirection on the collider accepts the player's direction.
                var scripts = collider.GetComponents<Script>();
                foreach (var script in scripts)
                {
                    if (!script.IsRunSearch())
                        continue;
                    if (!script.isActiveAndEnabled)
                        continue;
                    var dirCmp = collider.GetComponent<SearchDirection>();
                    if (dirCmp)
                    {
                        if (dirCmp.CheckDirection())
                            isSearch = true;
                    }
                    else
                        isSearch = true;
                }
                //探すポップアップ
                var popup = collider.GetComponent<SearchPopup>();
                if (popup && popup.isActiveAndEnabled)
                {
                    // Each script in turn shows or hides the exclamation, so with several Script
                    // components the last one's result is what remains.
                    foreach (var script in scripts)
                    {
                        if (!script.IsRunSearch())
                        {
                            popup.HideExclamation();
                            continue;
                        }
                        if (!script.isActiveAndEnabled)
                        {
                            popup.HideExclamation();
                            continue;
                        }
                        var dirCmp = popup.GetComponent<SearchDirection>();
                        if (dirCmp)
                        {
                            if (dirCmp.CheckDirection())
                                popup.ShowExclamation();
                            else
                                popup.HideExclamation();
                        }
                        else
                            popup.ShowExclamation();
                    }
                }
                // The hint button is shown if any enabled Script in the circle reports it can give
                // a hint.
                foreach (var script in scripts)
                {
                    if (script.IsRunHint() && script.isActiveAndEnabled)
                    {
                        isHint = true;
                        break;
                    }
                }
            }
            // Both buttons are set every update, so they disappear as soon as nothing in range
            // qualifies.
            SingletonMonoBehaviour<GameControllerManager>.Instance.Search.SetActive(isSearch);
            SingletonMonoBehaviour<GameControllerManager>.Instance.Hint.SetActive(isHint);
        }

        /// <summary>
        /// アイテムを使う
        /// </summary>
        /// <param name="id">アイテムID</param>
        public bool UseItem(ItemData.Id id)
        {
            // Stopping first keeps the player from drifting while the item script runs.
            Move.Stop();
            var list = GetHitListContainScript();
            foreach (var hit in list)
            {
                // Only the first Script on each collider is asked; the first collider in
                // GetHitListContainScript order that accepts the item wins.
                var script = hit.GetComponent<Script>();
                if (!script.IsRunUseItem(id))
                    continue;
                script.RunUseItem(id);
                //アイテムを使ったもののMove.Stopを呼ぶ
                var fieldCharacter = script.GetComponent<FieldCharacter>();
                if (fieldCharacter)
                    fieldCharacter.Move.Stop();
                //探すがあったら隠す
                foreach (var hit2 in list)
                {
                    // All exclamations in range are hidden, including the one on the object the
                    // item was used on.
                    var popup = hit2.GetComponent<SearchPopup>();
                    if (popup)
                        popup.HideExclamation();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// ヒントをする
        /// </summary>
        public bool Hint()
        {
            Move.Stop();
            var list = GetHitListContainScript();
            foreach (var hit in list)
            {
                foreach (var script in hit.GetComponents<Script>())
                {
                    if (!script.IsRunHint())
                        continue;
                    // Scripts with IsSaveHint run the hint directly; others show a choice first.
                    if (script.IsSaveHint)
                    {
                        script.RunHint();
                    }
                    else
                    {
                        script.ShowHintChoice();
                    }
                    //探すがあったら隠す
                    foreach (var hit2 in list)
                    {
                        var popup = hit2.GetComponent<SearchPopup>();
                        // Exclamations on other objects are hidden, but the target's own popup is
                        // left alone.
                        if (popup && popup.gameObject != script.gameObject)
                            popup.HideExclamation();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 探す
        /// </summary>
        public bool Search()
        {
            // Returns true as soon as one script runs, so one press triggers at most one script.
            Move.Stop();
            var hitList = GetHitListContainScript();
            foreach (var saveObject in hitList)
            {
                //スクリプトがあるかどうか
                foreach (var script in saveObject.GetComponents<Script>())
                {
                    //スクリプトを呼ぶかどうかをチェックする
                    if (!script.IsRunSearch())
                        continue;
                    //座標を調整
                    var spriteRenderer = script.GetComponent<SpriteRenderer>();
                    var collider = script.GetComponent<BoxCollider2D>();
                    // p is the local point to look at: the sprite bounds centre if there is a
                    // sprite, else the box collider offset, else the object's origin.
                    Vector3 p = Vector3.zero;
                    Vector3 pos = Vector3.zero;
                    if (spriteRenderer)
                    {
                        var sprite = spriteRenderer.sprite;
                        p.x += sprite.bounds.center.x;
                        p.y += sprite.bounds.center.y;
                    }
                    else if (collider)
                    {
                        p.x += collider.offset.x;
                        p.y += collider.offset.y;
                    }
                    // The local point is rotated by the object's z angle, e.g. p=(1,0) at 90
                    // degrees gives r=π/2 and pos=(0,1), then moved to world space by adding the
                    // position.
                    float r = script.transform.localEulerAngles.z / 180.0f * Mathf.PI;
                    pos.x = p.x * Mathf.Cos(r) - p.y * Mathf.Sin(r);
                    pos.y = p.x * Mathf.Sin(r) + p.y * Mathf.Cos(r);
                    pos += script.transform.position;
                    Actor.LookAt(pos);

                    //スクリプトを呼ぶ
                    script.RunScript();

                    //探した回数を記録
                    _searchCount[saveObject.gameObject]++;

                    //探したもののMove.Stopを呼ぶ
                    var fieldCharacter = script.GetComponent<FieldCharacter>();
                    if (fieldCharacter)
                        fieldCharacter.Move.Stop();

                    //探すがあったら隠す
                    foreach (var hit in hitList)
                    {
                        var popup = hit.GetComponent<SearchPopup>();
                        if (popup && popup.gameObject != script.gameObject)
                            popup.HideExclamation();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// スクリプトを保存しているオブジェクトのコライダーリストを取得する
        /// </summary>
        /// <returns>検索結果</returns>
        public List<Collider2D> GetHitListContainScript()
        {
            // Paused components are enabled for the duration of filtering so the
            // isActiveAndEnabled check below sees them as enabled, then disabled again before
            // returning.
            for (var i = 0; i < SingletonMonoBehaviour<PauseManager>.Instance.pausingMonoBehaviours.Count; i++)
                SingletonMonoBehaviour<PauseManager>.Instance.pausingMonoBehaviours[i].enabled = true;
            var r = GetHitList();
            // Drops colliders without an enabled Script and those whose SearchDirection rejects
            // the current facing.
            r.RemoveAll(a =>
            {
                var script = a.GetComponent<Script>();
                if (script == null) return true;
                if (!script.isActiveAndEnabled) return true;
                var dir = a.GetComponent<SearchDirection>();
                if (dir && !dir.CheckDirection()) return true;
                return false;
            });
            for (var i = 0; i < SingletonMonoBehaviour<PauseManager>.Instance.pausingMonoBehaviours.Count; i++)
                SingletonMonoBehaviour<PauseManager>.Instance.pausingMonoBehaviours[i].enabled = false;
            return r;
        }

        /// <summary>
        /// 現在のところを中心に円で検索、検索回数が少ない順に距離が近い順にリストにして渡す
        /// </summary>
        /// <returns>リスト</returns>
        public List<Collider2D> GetHitList()
        {
            List<Collider2D> hitList = new();
            Vector3 pos = SearchArea.transform.position;
            pos.x += SearchArea.offset.x;
            pos.y += SearchArea.offset.y;
            List<Collider2D> hits = new(Physics2D.OverlapCircleAll(
                pos,
                SearchArea.radius,
                _searchLayerMask)
            );
            // Selection by angle: the hit closest to the facing direction is taken out each pass,
            // so hitList runs from best to worst aligned.
            while (hits.Count != 0)
            {
                var index = GetRaycastNearDirection(hits);
                hitList.Add(hits[index]);
                hits.RemoveAt(index);
            }
            //ヒットリストに検索回数を記録するアイテムがなかったら足す
            foreach (var hit in hitList)
                if (!_searchCount.ContainsKey(hit.gameObject))
                    _searchCount.Add(hit.gameObject, 0);
            //ヒットリストに検索回数を記録に足りないアイテムがあったら足す
            foreach (var hit in hitList)
                if (!_hitList.Contains(hit))
                    _hitList.Add(hit);
            //検索できない地点に入った物を除外するためのリスト
            _hitList.RemoveAll(value => !hitList.Contains(value));

            var r = new List<Collider2D>(_hitList);
            //検索回数が少ない順に並び変える
            for (var i = 0; i < r.Count - 1; i++)
                for (var j = i + 1; j < r.Count; j++)
                    if (_searchCount[r[j].gameObject] < _searchCount[r[i].gameObject])
                    {
                        var tmp = r[j];
                        r.RemoveAt(j);
                        r.Insert(i, tmp);
                    }

            return r;
        }

        /// <summary>
        /// 一番近い判定を持つオブジェクトまでのリストの数を返す、ただし探索中心向いてる方向周辺のみ探索する
        /// </summary>
        /// <param name="hits">判定を持つオブジェクトのリスト</param>
        /// <returns>リストの数</returns>
        int GetRaycastNearDirection(List<Collider2D> hits)
        {
            // Returns -1 for an empty list, so callers only pass lists with at least one entry.
            var nearIndex = -1;
            var nearRot = 360f;
            var direAngle = Actor.GetAngle();
            for (var i = 0; i < hits.Count; i++)
            {
                var hit = hits[i];
                // Uses the collider object's transform position, not the collider's centre.
                var v = (Vector2)(hit.transform.position - transform.position);
                var rad = Mathf.Atan2(v.y, v.x);
                var deg = rad * Mathf.Rad2Deg;
                // The target angle is brought into 0..360 before comparing with the facing angle.
                if (deg < 0) deg += 360;
                // The difference is folded into an absolute gap, e.g. facing 90 and target 350
                // gives 260, folded to 100; facing 270 and target 10 gives -260, raised to 100.
                var rot = deg - direAngle;
                if (180 <= rot) rot = 360 - rot;
                if (rot <= -180) rot += 360;
                // Strict less-than means ties keep the earlier index.
                if (Mathf.Abs(rot) < nearRot)
                {
                    nearRot = Mathf.Abs(rot);
                    nearIndex = i;
                }
            }
            return nearIndex;
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            // Leaving a slip tile or no-encounter zone clears the flag set on entry.
            switch (collision.tag)
            {
                case "SlipTile": Slip = false; break;
                case "NonEncount": IsNonEncount = false; break;
            }
        }

        /// <summary>
        /// 接触した時
        /// </summary>
        /// <param name="other">接触した判定</param>
        public void OnTriggerEnter2D(Collider2D other)
        {
            switch (other.tag)
            {
                // Slip and no-encounter zones only set flags and never run the room, script or
                // item checks below.
                case "SlipTile": Slip = true; return;
                case "NonEncount": IsNonEncount = true; return;
            }
            // Touching other characters, or any trigger during a fade or while the script engine
            // is still running, is ignored.
            if (other.gameObject.GetComponent<FieldCharacter>() != null)
                return;
            if (Fade.IsFade())
                return;
            if (!SingletonMonoBehaviour<ScriptEngine>.Instance.IsEnd)
                return;
            var moveRoom = other.gameObject.GetComponent<MoveRoom>();
            // Checks run in order room change, touch script, item pickup; the first match returns.
            if (moveRoom)
            {
                moveRoom.Move(false);
                return;
            }
            var script = other.gameObject.GetComponent<Script>();
            if (script && script.IsRunOnTrigger())
            {
                Move.Stop();
                SetState(STATE_WAIT);
                script.RunScript();
                return;
            }
            var item = other.gameObject.GetComponent<FieldItem>();
            if (item)
            {
                // Pickup records the item's save flag, adds its value to the stored count and
                // removes the field object.
                SaveData.Instance.SetFlag(item.SaveId, true);
                SaveData.Instance.AddItemNum(item.Id, (int)item.Value);
                Destroy(other.gameObject);
            }
        }

        public void OnTriggerStay2D(Collider2D collision)
        {
            // IsHole is set at the start of FallHole, so a player already falling does not restart
            // the sequence.
            if (IsHole)
                return;
            if (collision.gameObject.layer == LayerMask.NameToLayer("Hole"))
                FallHole();
        }

        /// <summary>
        /// 攻撃を受けた時
        /// </summary>
        /// <param name="attack">攻撃</param>
        /// <param name="hit">被攻撃</param>
        public override bool HitCallback(AttackArea attack, HitArea hit)
        {
            // Ground attacks miss while the player is airborne.
            if (attack.IsGround && Jump.IsJump)
                return false;
            base.HitCallback(attack, hit);
            knockback = true;
            // Taking a hit cancels running, which also stops the smoke in SetState.
            if (state == STATE_RUN)
            {
                SetState(STATE_WAIT);
            }
            return true;
        }

        private void FallHole()
        {
            IsHole = true;
            // Vector from the current position back toward the last recorded position before the
            // hole, used as the direction to step out.
            Vector3 beforeHole = beforeFallingHolePosition[^1] - transform.position;
            Move.Stop();
            SetState(STATE_WAIT);
            SetActiveChildForLayer("PlayerDamage", false);
            // Sequence: wait 0.25 s, shrink to zero over 0.3 s, wait 0.5 s, then place the player
            // back; the callback runs about 1.05 s after falling.
            DOTween
                .Sequence()
                .AppendInterval(0.25f)
                .Append(transform.DOScale(0, 0.3f))
                .AppendInterval(0.5f)
                .AppendCallback(() =>
                {
                    // Tests points 0, 0.7, 1.4 … 6.3 units along that direction and moves to the
                    // first whose ground circle touches no hole; if all ten touch a hole, the
                    // position is unchanged.
                    for (var i = 0; i < 10; i++)
                    {
                        float tmpSpeed = 0.7f * i;
                        Vector3 tmpCheckPos = transform.position;
                        tmpCheckPos += beforeHole.normalized * tmpSpeed;
                        tmpCheckPos.x += GroundHitArea.offset.x;
                        tmpCheckPos.y += GroundHitArea.offset.y;

                        if (!Physics2D.OverlapCircle(tmpCheckPos, GroundHitArea.radius, LayerMask.GetMask("Hole")))
                        {
                            transform.position += beforeHole.normalized * tmpSpeed;
                            break;
                        }
                    }
                    // The position history is filled with the new position so a later fall returns
                    // here.
                    for (var i = 0; i < beforeFallingHolePosition.Length; i++)
                        beforeFallingHolePosition[i] = transform.position;
                    SetState(STATE_WAIT);
                    Move.Stop();
                    transform.localScale = Vector3.one;
                    // Damage children come back with a short invincibility, and IsHole is cleared
                    // last so movement resumes only after repositioning.
                    SetActiveChildForLayer("PlayerDamage", true);
                    DamageMuteki.IsMuteki = true;
                    IsHole = false;
                });
        }

        /// <summary>
        /// 状態を変更する
        /// </summary>
        /// <param name="state">状態</param>
        public override void SetState(string state)
        {
            // The state is stored before dispatch so the run check below and other code see the
            // new value.
            this.state = state;
            switch (state)
            {
                // Attack is handled here; every other state goes through the base class.
                case STATE_ATTACK: Actor.SetAction(IxledexActor.Action.Attack); break;
                default: base.SetState(state); break;
            }
            // Running heads for a point 10000 units along the facing direction at speed 12, with
            // smoke rotated to the facing angle and drawn at the player's sorting order.
            if (state == STATE_RUN)
            {
                Smoke.transform.localRotation = Quaternion.Euler(0, 0, Actor.GetAngle());
                Smoke.Play();
                Smoke.GetComponent<Renderer>().sortingOrder = Renderer.sortingOrder;
                Vector3 pos = transform.position; ;
                Vector2 vector2 = Actor.GetAngleVector2();
                pos.x += 10000 * vector2.x;
                pos.y += 10000 * vector2.y;
                Move.NextPosition = pos;
                Move.Speed = 12;
                Actor.SetAction(IxledexActor.Action.Walk);
            }
            else
            {
                // Every state other than run stops the smoke.
                Smoke.Stop();
            }
        }
    }
}
