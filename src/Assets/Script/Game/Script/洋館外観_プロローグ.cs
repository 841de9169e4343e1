/*
 * Plays the mansion-exterior prologue unless the "はじまり" flag or the ending flag is already set.
 * Start marks the prologue flag and registers a long chain of steps on the shared ScriptEngine,
 * then calls Run. The steps walk the player and the two companions toward EndPosition and play
 * dialogue with emotion icons, then send the three up off the scene one by one. Under a fade-out
 * the same characters are rearranged into a dark scene, and the chain ends by loading and
 * initialising the room scene 洋館４階部屋00. Lambdas passed to Add read positions and singletons only
 * when their step executes; plain arguments are read while Start runs.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Game
{
    public class 洋館外観_プロローグ : MonoBehaviour
    {
        /// <summary>
        /// Deactivated by the step that rebuilds the dark scene, after the first fade-out and
        /// before the fade-in that follows it.
        /// </summary>
        public GameObject Root;
        /// <summary>
        /// Player's starting point; the two companions are placed 1 and 2 units to its left, so
        /// StartPosition at (5, 2, 0) puts them at (4, 2, 0) and (3, 2, 0).
        /// </summary>
        public GameObject StartPosition;
        /// <summary>
        /// Only its x and y are used, read once while Start queues the moves; the player heads to
        /// that point and the companions to 1 and 2 units left of it, keeping the spacing they
        /// started with.
        /// </summary>
        public GameObject EndPosition;

        /// <summary>
        /// Only queues steps and calls Run at the end; none of the lambdas below execute during
        /// Start itself.
        /// </summary>
        private void Start()
        {
            // Hides this object and queues nothing once either flag is set, so the prologue is not
            // registered a second time.
            if (SaveData.Instance.IsFlag("はじまり") || SaveData.Instance.IsFlag(SaveData.Flags.エンディング))
            {
                gameObject.SetActive(false);
                return;
            }

            // Set before any step is queued or run, so a later Start of this component takes the
            // early return above even if this sequence never reaches its end.
            SaveData.Instance.SetFlag("はじまり", true);

            // Cached because AddMoveToForSpeed takes the objects directly; most other steps fetch
            // the singletons again in place.
            GameObject playerObj = FieldPlayer.Instance.gameObject;
            GameObject chara1Obj = FieldCharacter1.Instance.gameObject;
            GameObject chara2Obj = FieldCharacter2.Instance.gameObject;
            SingletonMonoBehaviour<ScriptEngine>.Instance.allDisp = false;
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBgmFade(SoundManager.Bgm.洋館外観, 0.3f);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitFrame(1);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddFadeIn(1.0f, 0, 0, 0, false);
            // Queued after the fade-in step, so the characters are placed, shown and set walking
            // only when this step comes, using StartPosition as it is at that moment.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                FieldPlayer.Instance.transform.position = StartPosition.transform.position;
                FieldPlayer.Instance.gameObject.SetActive(true);
                FieldPlayer.Instance.Actor.SetDirection(IxledexActor.Direction.Right);
                FieldPlayer.Instance.Actor.SetAction(IxledexActor.Action.Walk);
                FieldCharacter1.Instance.transform.position = StartPosition.transform.position + new Vector3(-1, 0, 0);
                FieldCharacter1.Instance.gameObject.SetActive(true);
                FieldCharacter1.Instance.Actor.SetDirection(IxledexActor.Direction.Right);
                FieldCharacter1.Instance.Actor.SetAction(IxledexActor.Action.Walk);
                FieldCharacter2.Instance.transform.position = StartPosition.transform.position + new Vector3(-2, 0, 0);
                FieldCharacter2.Instance.gameObject.SetActive(true);
                FieldCharacter2.Instance.Actor.SetDirection(IxledexActor.Direction.Right);
                FieldCharacter2.Instance.Actor.SetAction(IxledexActor.Action.Walk);
            });
            // Target x and y are evaluated now, not when the move step runs, so moving EndPosition
            // after Start does not change these targets.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveToForSpeed(playerObj, EndPosition.transform.position.x, EndPosition.transform.position.y, 1.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveToForSpeed(chara1Obj, EndPosition.transform.position.x - 1, EndPosition.transform.position.y, 1.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveToForSpeed(chara2Obj, EndPosition.transform.position.x - 2, EndPosition.transform.position.y, 1.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(3.0f);

            // The icons in this stretch all use id "0", and the single AddHideEmotion("0") further
            // down is the only hide call for them.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.音符);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("毎日がハロウィンだったらいいなぁ");
            // These first lines advance on a 3-second wait or a tap; later lines instead carry a
            // [tap] tag in their text and have no separate wait step.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitOrTap(3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.音符);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("本当にそうだな。家をめぐればお菓子がもらえるんだから");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitOrTap(3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter2.Instance.gameObject, EmotionIcon.Id.ダメ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("歩きながら食べるなんてお行儀がわるいわよ");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitOrTap(3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.星);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("固いこと言うなって");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitOrTap(3.0f);

            // Ends the first exchange: window and icon are hidden and pending tweens waited on
            // before all three switch from Walk to Wait.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideMessageWindow();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldPlayer.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter1.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter2.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.ビックリ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldPlayer.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("おいみろよ[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.パチクリ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("うわぁ、大きな屋敷だなぁ[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter2.Instance.gameObject, EmotionIcon.Id.クエスチョン);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("……でも、こんなところにお屋敷なんてあったかな[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.ヨダレ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Right);
            // The jump is queued before its line, and the AddWaitTween after the line keeps the
            // script from moving on until the jump is done.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddJumpObjNum(FieldCharacter1.Instance.gameObject, 2);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("こんな大きな屋敷だし、すごいお菓子をもらえるんじゃないか？[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.キラキラ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldPlayer.Instance.gameObject, IxledexActor.Direction.Left);
            // Camera clamping and follow are switched off for the player's jump and line and
            // switched back on only after the next AddWaitTween; these two lambdas must stay
            // paired or the camera is left detached from the player.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                CameraController.Instance.IsClamp = false;
                CameraController.Instance.LookAtObject = null;
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddJumpObjNum(FieldPlayer.Instance.gameObject, 2);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("よし、こんどはこの屋敷にしようぜ！[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                CameraController.Instance.IsClamp = true;
                CameraController.Instance.LookAtObject = FieldPlayer.Instance.gameObject;
            });

            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideMessageWindow();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            // Player walks up 1 while companion 1 steps right 1 into the player's column, both
            // before one AddWaitTween. With EndPosition at (10, 0): player (10, 0) to (10, 1),
            // companion 1 (9, 0) to (10, 0); the next pair of moves takes them to (10, 7) and (10,
            // 6).
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldPlayer.Instance.gameObject, IxledexActor.Action.Walk);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldPlayer.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldPlayer.Instance.gameObject, 0, 1.0f, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter1.Instance.gameObject, IxledexActor.Action.Walk);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Right);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldCharacter1.Instance.gameObject, 1.0f, 0, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();

            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldPlayer.Instance.gameObject, 0, 6.0f, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldCharacter1.Instance.gameObject, 0, 6.0f, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            // The player is hidden once it reaches the top; companion 1 then moves one more unit
            // to the same point, (10, 7) in the example, before it too is hidden.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                FieldPlayer.Instance.gameObject.SetActive(false);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldCharacter1.Instance.gameObject, 0, 1.0f, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                FieldCharacter1.Instance.gameObject.SetActive(false);
            });
            // Companion 2 starts 2 units left of the player's column, so 2.0 to the right brings
            // it into that column, e.g. (8, 0) to (10, 0), before it turns up.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter2.Instance.gameObject, IxledexActor.Action.Walk);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Right);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldCharacter2.Instance.gameObject, 2.0f, 0, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Up);
            // Unlike the earlier moves, no AddWaitTween follows this one; only the line and a
            // 1-second wait come before the fade-out.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddMoveByForSpeed(FieldCharacter2.Instance.gameObject, 0, 6.0f, 3.0f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("ちょっと、ちょっと、まってよ");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(1.0f);

            // Everything is rearranged while the screen is covered, and only the fade-in after the
            // Wait and Up steps shows the result.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddFadeOut(0.3f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitTween();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideMessageWindow();
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                // Nothing later in this sequence sets IsClamp or LookAtObject back, unlike the
                // earlier pair.
                CameraController.Instance.IsClamp = false;
                CameraController.Instance.LookAtObject = null;
                // The player is still where it was hidden at the top of its walk, (10, 7) in the
                // example, so the camera is centred there keeping its own z, and the companions
                // land at (9, 7) and (11, 7).
                CameraController.Instance.transform.position = new Vector3(FieldPlayer.Instance.transform.position.x, FieldPlayer.Instance.transform.position.y, CameraController.Instance.transform.position.z);
                FieldPlayer.Instance.gameObject.SetActive(true);
                FieldCharacter1.Instance.gameObject.SetActive(true);
                Root.SetActive(false);
                FieldCharacter1.Instance.transform.position = FieldPlayer.Instance.transform.position + new Vector3(-1, 0, 0);
                FieldCharacter2.Instance.transform.position = FieldPlayer.Instance.transform.position + new Vector3(1, 0, 0);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldPlayer.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter1.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaAction(FieldCharacter2.Instance.gameObject, IxledexActor.Action.Wait);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldPlayer.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Up);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddFadeIn(0.3f, 0, 0, 0, true);

            // From here the dark scene is shown; each line with no speaker's icon is preceded by
            // AddHideEmotion("0"), so no character's icon stays up while it shows.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddJumpObjNum(FieldPlayer.Instance.gameObject, 1);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("なんだ？？？真っ暗だぞ[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.汗汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter1.Instance.gameObject, IxledexActor.Direction.Down);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddJumpObjNum(FieldCharacter1.Instance.gameObject, 2);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("あれ？出口はどこだ？[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("トリックオアトリート[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter2.Instance.gameObject, EmotionIcon.Id.汗汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Right);
            // Turns right, then left, with 0.2-second waits so companion 2 visibly looks both ways
            // before its line.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.2f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddCharaDirection(FieldCharacter2.Instance.gameObject, IxledexActor.Direction.Left);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWait(0.2f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("な、なんなの？[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("トリックオアトリート！[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.汗汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddJumpObjNum(FieldPlayer.Instance.gameObject, 2);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("どこから声がきこえるんだ？[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("トリックオアトリート！！！！[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldCharacter2.Instance.gameObject, EmotionIcon.Id.ダメ);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("お、お菓子は食べちゃったから持ってないわ……[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("そうか、イタズラがいいのか。ならば存分に楽しむがいい[tap]");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("0", FieldPlayer.Instance.gameObject, EmotionIcon.Id.汗汗);
            // Ids "1" and "2" are used instead of "0" so that three icons are requested at once,
            // each with its own hide call below.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("1", FieldCharacter1.Instance.gameObject, EmotionIcon.Id.汗汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddShowEmotion("2", FieldCharacter2.Instance.gameObject, EmotionIcon.Id.汗汗);
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add("う、うわーーー[tap]");

            // Final fade-out; the window and all three icon ids are hidden before the room load.
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddFadeOut(0.3f);
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideMessageWindow();
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("0");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("1");
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddHideEmotion("2");
            // Load, wait and init must stay in this order and the scene name must match in both
            // calls, so InitRoomScene runs only after AddWaitLoadScene for 洋館４階部屋00 has finished
            // waiting.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                GameController.Instance.LoadRoomScene("洋館４階部屋00", null);
            });
            SingletonMonoBehaviour<ScriptEngine>.Instance.AddWaitLoadScene("洋館４階部屋00");
            SingletonMonoBehaviour<ScriptEngine>.Instance.Add(() =>
            {
                GameController.Instance.InitRoomScene();
            });
            // Starts the queued steps; the lambdas registered above execute only after this call.
            SingletonMonoBehaviour<ScriptEngine>.Instance.Run();
        }
    }
}
