/*
 * Plays the ending cutscene, but only when the ending flag is saved; otherwise the object
 * deactivates itself. Start stages the scene directly: it hides the background, moves the camera
 * to a marker, puts the player and two companions in a row facing up and shows the boss above
 * them. It then fills ScriptEngine with the whole sequence up front: dialogue with emotion icons,
 * head turns, jumps, the ending music, the group walking off, a fade to black, closing text, and a
 * final load of the title scene. Nothing plays until Run is called at the end of Start.
 */
using UnityEngine;

namespace Game
{
	public class 洋館外観_エンディング : MonoBehaviour
	{
		public GameObject Boss;
		public GameObject CameraPosition;
		public GameObject PlayerPosition;
		public GameObject background;

		void Start()
		{
			// Kept hidden until the queued action after the first fade-out turns it on, so it only
			// appears behind the closing text.
			background.SetActive(false);

			if (SaveData.Instance.IsFlag(SaveData.Flags.エンディング))
			{
				var player = FieldPlayer.Instance;
				var chara1 = FieldCharacter1.Instance;
				var chara2 = FieldCharacter2.Instance;

				//カメラ制御
				CameraController.Instance.IsClamp = false;
				// The clamp and look-at target are cleared before the position is written; the new
				// position takes x and y from the marker and keeps the camera's own z.
				CameraController.Instance.LookAtObject = null;
				Camera.main.transform.position =
					new Vector3(CameraPosition.transform.position.x,
					CameraPosition.transform.position.y,
					Camera.main.transform.position.z);

				//キャラの移動
				player.transform.position = PlayerPosition.transform.position;
				// The boss is placed 2 units up, so facing Up turns all three toward it.
				player.Actor.SetDirection(IxledexActor.Direction.Up);

				chara1.gameObject.SetActive(true);
				// Companions stand 1 unit to each side of the player. For example, a player at
				// (5,3) puts chara1 at (4,3), chara2 at (6,3) and the boss at (5,5).
				chara1.transform.position = PlayerPosition.transform.position + new Vector3(-1, 0, 0);
				chara1.Actor.SetDirection(IxledexActor.Direction.Up);

				chara2.gameObject.SetActive(true);
				chara2.transform.position = PlayerPosition.transform.position + new Vector3(1, 0, 0);
				chara2.Actor.SetDirection(IxledexActor.Direction.Up);

				Boss.SetActive(true);
				Boss.transform.position = PlayerPosition.transform.position + new Vector3(0, 2, 0);

				// The calls from here on only queue steps in order.
				ScriptEngine.Instance.AddFadeIn(3f, 1F, 1F, 1F, true);

				//脱出
				ScriptEngine.Instance.AddShowEmotion("0", player.gameObject, EmotionIcon.Id.ヒラメキ);
				ScriptEngine.Instance.Add("あっ、外だ[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara1.gameObject, EmotionIcon.Id.ジャンケンチョキ);
				ScriptEngine.Instance.Add("やったー[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara2.gameObject, EmotionIcon.Id.音符);
				ScriptEngine.Instance.Add("あぁ、よかった[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.グチャグチャ);
				ScriptEngine.Instance.Add("しかし、お主らのように屋敷に来るものはたくさんいるんじゃが、お菓子にはまったくありつけん[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara1.gameObject, EmotionIcon.Id.クエスチョン);
				ScriptEngine.Instance.Add("ん？なんかハロウィンを勘違いしてない？[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.クエスチョン);
				ScriptEngine.Instance.Add("来た者を閉じ込めて、トリックオアトリート……[tap]");
				ScriptEngine.Instance.Add("つまり、ここから出してほしければお菓子を差し出せ、さもなくばイタズラして楽しむぞという祭りじゃろ[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", player.gameObject, EmotionIcon.Id.ビックリ);
				ScriptEngine.Instance.Add("逆だよ！行った先でお菓子かイタズラかってせまるんだよ[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara2.gameObject, EmotionIcon.Id.汗);
				ScriptEngine.Instance.Add("閉じ込められるのがわかっているなら行かないよ……[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.グチャグチャ);
				ScriptEngine.Instance.Add("ぐぬぬ……[tap]");
				ScriptEngine.Instance.AddHideMessageWindow();

				ScriptEngine.Instance.AddShowEmotion("0", player.gameObject, EmotionIcon.Id.クエスチョン);
				ScriptEngine.Instance.Add("じゃぁ、一緒にいく？[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.クエスチョン);
				ScriptEngine.Instance.Add("なんじゃと？[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", player.gameObject, EmotionIcon.Id.ケーキ);
				ScriptEngine.Instance.Add("お菓子たべたいんだろ？[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.Add("ワシがいってもいいのか？[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", player.gameObject, EmotionIcon.Id.クエスチョン);
				// Unlike the lines around it, this line has no [tap] marker, and the head turns
				// below are queued right after it.
				ScriptEngine.Instance.Add("みんないいだろ？");
				// The player looks left at chara1, chara1 looks back, then the player looks right
				// at chara2 and chara2 looks back, with each turn held for 1 second.
				ScriptEngine.Instance.AddCharaDirection(player.gameObject, IxledexActor.Direction.Left);
				ScriptEngine.Instance.AddWait(1f);
				ScriptEngine.Instance.AddCharaDirection(chara1.gameObject, IxledexActor.Direction.Right);
				ScriptEngine.Instance.AddWait(1f);
				ScriptEngine.Instance.AddCharaDirection(player.gameObject, IxledexActor.Direction.Right);
				ScriptEngine.Instance.AddWait(1f);
				ScriptEngine.Instance.AddCharaDirection(chara2.gameObject, IxledexActor.Direction.Left);
				ScriptEngine.Instance.AddWait(1f);
				ScriptEngine.Instance.AddHideEmotion("0");
				ScriptEngine.Instance.AddHideMessageWindow();

				ScriptEngine.Instance.AddCharaDirection(player.gameObject, IxledexActor.Direction.Up);
				ScriptEngine.Instance.AddCharaDirection(chara1.gameObject, IxledexActor.Direction.Up);
				ScriptEngine.Instance.AddCharaDirection(chara2.gameObject, IxledexActor.Direction.Up);
				// Both companions are queued to jump twice, and the AddWaitTween below waits for
				// these tweens.
				ScriptEngine.Instance.AddJumpObjNum(chara1.gameObject, 2).AddJumpObjNum(chara2.gameObject, 2);
				// The music change is queued as an action, so it starts at this point in the
				// sequence rather than when Start runs.
				ScriptEngine.Instance.Add(() =>
				{
					SoundManager.Instance.PlayBgm(SoundManager.Bgm.エンディング);
				});
				ScriptEngine.Instance.AddWaitTween();

				// Traced from player (5,3): the player steps to (5,4) and the boss comes down to
				// (5,4). They split to (4.7,3) and (5.3,3), then both move to row 2 while the
				// companions slide 0.7 inward to (4.7,3) and (5.3,3) behind them. Finally all four
				// move 5 down. The last group of moves has no AddWaitTween after it.
				ScriptEngine.Instance.AddWait(1f)
				.AddMoveByForSpeed(player.gameObject, 0, 1, 1f)
				.AddCharaAction(player.gameObject, IxledexActor.Action.Walk)
				.AddWaitTween()
				.AddCharaAction(player.gameObject, IxledexActor.Action.Wait)
				.AddWait(0.5f)
				.AddShowEmotion("0", Boss.gameObject, EmotionIcon.Id.ハート)
				.AddWait(1f)
				.AddMoveByForSpeed(Boss.gameObject, 0, -1, 1f)
				.AddCharaAction(Boss.gameObject, IxledexActor.Action.Walk)
				.AddWaitTween()
				.AddHideEmotion("0")
				.AddMoveByForSpeed(Boss.gameObject, .3F, -1, 1f)
				.AddMoveByForSpeed(player.gameObject, -0.3F, -1, 1f)
				.AddCharaAction(player.gameObject, IxledexActor.Action.Walk)
				.AddCharaDirection(player.gameObject, IxledexActor.Direction.Down)
				.AddWaitTween()
				.AddMoveByForSpeed(Boss.gameObject, 0, -1, 1f)
				.AddMoveByForSpeed(player.gameObject, 0, -1, 1f)
				.AddMoveByForSpeed(chara1.gameObject, 0.7F, 0, 1f)
				.AddCharaDirection(chara1.gameObject, IxledexActor.Direction.Right)
				.AddCharaAction(chara1.gameObject, IxledexActor.Action.Walk)
				.AddMoveByForSpeed(chara2.gameObject, -0.7F, 0, 1f)
				.AddCharaDirection(chara2.gameObject, IxledexActor.Direction.Left)
				.AddCharaAction(chara2.gameObject, IxledexActor.Action.Walk)
				.AddWaitTween()
				.AddMoveByForSpeed(Boss.gameObject, 0, -5, 1f)
				.AddMoveByForSpeed(player.gameObject, 0, -5, 1f)
				.AddMoveByForSpeed(chara1.gameObject, 0, -5, 1f)
				.AddCharaDirection(chara1.gameObject, IxledexActor.Direction.Down)
				.AddMoveByForSpeed(chara2.gameObject, 0, -5, 1f)
				.AddCharaDirection(chara2.gameObject, IxledexActor.Direction.Down);

				// The fade to black leads into the closing-text part of the sequence.
				ScriptEngine.Instance.AddFadeOut(3F, 0F, 0F, 0F, true);
				ScriptEngine.Instance.Add(() => { background.SetActive(true); });

				//テキスト
				ScriptEngine.Instance.Add("このたびはゲームを最後まで遊んでいただきありがとうございます");
				// This text line has no [tap], so the fade-in and AddWaitTap queued after it
				// control when it moves on.
				ScriptEngine.Instance.AddFadeIn(1F, 0F, 0F, 0F, true);
				ScriptEngine.Instance.AddWaitTap();
				ScriptEngine.Instance.Add("今回、はじめて企画から一人でアプリを制作いたしました[tap]");
				ScriptEngine.Instance.Add("見通しの甘いところもあり、予定していたリリース日よりも大幅に遅れて申し訳ございませんでした[tap]");
				ScriptEngine.Instance.Add("当初の予定では洋館から脱出してクリアでしたが、やりたいことが膨らんで庭や洞窟、最後には異世界に手を出してしまいました[tap]");
				ScriptEngine.Instance.Add("おかげで粗びきな内容も含まれていますが、制作者としては満足したボリュームになっております[tap]");
				ScriptEngine.Instance.Add("次回のゲームでは今回の経験をかてにしてより良いアプリを制作できればと思っております[tap]");
				ScriptEngine.Instance.Add("今回と似たようなゲームであれば、もっとボリュームを増やしたり、新要素を入れてみたり………[tap]");
				ScriptEngine.Instance.Add("ということで、今回のアプリでの良い点や悪い点、またはご要望がございましたらレビューにてご報告していただけますと助かります[tap]");
				ScriptEngine.Instance.Add("みなさまが楽しめるアプリをリリースできるようにがんばります\n今後ともどうぞよろしくお願いします[tap]");

				//エンディング終了
				ScriptEngine.Instance.AddFadeOut(3F, 0F, 0F, 0F, true);
				// The title scene load is the last queued step; its callback runs a 2-second alpha
				// fade with black once loading calls back.
				ScriptEngine.Instance.Add(() =>
				{
					GameController.Instance.LoadRoomScene("タイトル", () =>
					{
						Fade.StartAlphaFade(Color.black, true, null, 2f);
					});
				});

				// Run is called only when ScriptEngine reports IsEnd; the queue is filled either
				// way.
				if (ScriptEngine.Instance.IsEnd)
					ScriptEngine.Instance.Run();
			}
			else
			{
				// Without the ending flag nothing is queued, and the boss is never activated by
				// this script.
				gameObject.SetActive(false);
			}
		}
	}
}
