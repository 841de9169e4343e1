/*
 * Runs the opening wake-up event once per save, keyed by scene and object name. On a repeat visit
 * the object just deactivates. Otherwise Start faces the three characters down and queues a
 * sequence. It places them at StartPosition 0–2 after a short wait and points the camera at the
 * player. Then it plays a fade-in and dialogue, walks the companions onto the player, hides them
 * and saves the flag. Finally it opens the name input, waits for it through the WaitNameInput
 * coroutine, and calls tutorial.Run. StartPosition needs at least three entries.
 */
using UnityEngine;
using System.Collections;

namespace Game
{
	public class 洋館４階部屋00_目を覚ます : MonoBehaviour
	{
		public 洋館４階部屋00_チュートリアル tutorial;

		public GameObject[] StartPosition;

		void Start()
		{
			//保存用のキーを作成
			string save = gameObject.scene.name + "_" + gameObject.name;
			//すでに終了していたら自身を削除
			if (SaveData.Instance.IsFlag(save))
				gameObject.SetActive(false);
			else
			{
				var player = FieldPlayer.Instance.gameObject;
				var chara1 = FieldCharacter1.Instance.gameObject;
				var chara2 = FieldCharacter2.Instance.gameObject;

				FieldPlayer.Instance.Actor.SetDirection(IxledexActor.Direction.Down);
				FieldCharacter1.Instance.Actor.SetDirection(IxledexActor.Direction.Down);
				FieldCharacter2.Instance.Actor.SetDirection(IxledexActor.Direction.Down);
				FieldPlayer.Instance.Actor.SetAction(IxledexActor.Action.Wait);
				FieldCharacter1.Instance.Actor.SetAction(IxledexActor.Action.Wait);
				FieldCharacter2.Instance.Actor.SetAction(IxledexActor.Action.Wait);

				//座標を変更
				ScriptEngine.Instance.AddWait(0.1f);
				ScriptEngine.Instance.Add(() =>
				{
					// Indices 0, 1 and 2 are read, for the player, chara1 and chara2 in that
					// order.
					player.transform.position = StartPosition[0].transform.position;
					chara1.SetActive(true);
					chara1.transform.position = StartPosition[1].transform.position;
					chara2.gameObject.SetActive(true);
					chara2.transform.position = StartPosition[2].transform.position;

					//カメラ制御
					CameraController.Instance.IsClamp = true;
					CameraController.Instance.LookAtObject = player;
					CameraController.Instance.Position = player.transform.position;
				});

				//体を起こす
				ScriptEngine.Instance.AddFadeIn(0.3f, 0, 0, 0, true).AddWaitFade();
				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.グチャグチャ);
				ScriptEngine.Instance.Add("うぅん………[tap]");
				ScriptEngine.Instance.AddHideEmotion("0");
				ScriptEngine.Instance.AddJumpObjNum(player, 1);
				ScriptEngine.Instance.Add("はっ[tap]");
				ScriptEngine.Instance.AddWaitTween();

				ScriptEngine.Instance.AddHideMessageWindow();
				// The player looks left, right and then down, pausing 0.5 seconds after each turn.
				ScriptEngine.Instance.AddCharaDirection(player, IxledexActor.Direction.Left).AddWait(0.5f).AddCharaDirection(player, IxledexActor.Direction.Right).AddWait(0.5f).AddCharaDirection(player, IxledexActor.Direction.Down).AddWait(0.5f);

				//会話
				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.汗汗);
				ScriptEngine.Instance.Add("こ、ここは？[tap]");
				ScriptEngine.Instance.AddCharaDirection(chara1, IxledexActor.Direction.Up);
				ScriptEngine.Instance.AddShowEmotion("0", chara1, EmotionIcon.Id.汗汗);
				ScriptEngine.Instance.Add("屋敷に入ったところでどうなったんだ？[tap]");
				ScriptEngine.Instance.AddCharaDirection(chara2, IxledexActor.Direction.Up);
				ScriptEngine.Instance.AddShowEmotion("0", chara2, EmotionIcon.Id.涙);
				ScriptEngine.Instance.Add("たしか変な声が聞こえてきて……、イタズラがどうとか言ってたわ[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.Add("じゃぁここは屋敷の中なのか[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara1, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.Add("気味が悪いな。はやくここからでよう[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara2, EmotionIcon.Id.オバケ);
				ScriptEngine.Instance.Add("おばけとか出てきたらどうしよう……[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.グチャグチャ);
				ScriptEngine.Instance.Add("そんなバカみたいなこと……[tap]");
				ScriptEngine.Instance.AddShowEmotion("0", chara2, EmotionIcon.Id.ダメ);
				ScriptEngine.Instance.Add("でも、さっきの声とか[tap]");

				// Three different keys let all three icons show at once; keys "1" and "2" are
				// hidden separately below.
				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.AddShowEmotion("1", chara1, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.AddShowEmotion("2", chara2, EmotionIcon.Id.三点リーダー);
				ScriptEngine.Instance.AddHideMessageWindow();
				ScriptEngine.Instance.AddWaitTap();

				ScriptEngine.Instance.AddShowEmotion("0", player, EmotionIcon.Id.ビックリ);
				ScriptEngine.Instance.AddHideEmotion("1");
				ScriptEngine.Instance.AddHideEmotion("2");
				ScriptEngine.Instance.Add("とにかく気をつけながら出よう[tap]");
				ScriptEngine.Instance.AddHideEmotion("0");
				ScriptEngine.Instance.AddHideMessageWindow();

				//仲間がプレイヤーの位置に移動
				ScriptEngine.Instance.AddCharaAction(chara1, IxledexActor.Action.Walk).AddMoveToObjForSpeed(chara1, player, 2);
				ScriptEngine.Instance.AddCharaAction(chara2, IxledexActor.Action.Walk).AddMoveToObjForSpeed(chara2, player, 2);
				ScriptEngine.Instance.AddWaitTween();

				//キャラクター削除
				ScriptEngine.Instance.Add(() =>
				{
					chara1.SetActive(false);
					chara2.SetActive(false);
					ScriptEngine.Instance.allDisp = true;

					//保存
					SaveData.Instance.SetFlag(save, true);
				});

				//名前入力
				ScriptEngine.Instance.AddWait(0.5f);
				ScriptEngine.Instance.Add(() =>
				{
					NameInput.Instance.Open();
				});
				// The coroutine is queued so the sequence waits here until NameInput reports
				// IsEnd.
				ScriptEngine.Instance.Add(WaitNameInput());

				//チュートリアルを開始
				ScriptEngine.Instance.Add(() =>
				{
					// The tutorial starts only after name input has finished.
					tutorial.Run();
				});

				//すでにシーンが終了していたら処理を開始
				if (ScriptEngine.Instance.IsEnd)
					ScriptEngine.Instance.Run();
			}
		}

		//名前入力まち
		private IEnumerator WaitNameInput()
		{
			// Checks once per frame.
			while (!NameInput.Instance.IsEnd)
				yield return null;
		}
	}
}
