/*
 * Locked shelf: inspecting it shows a message, then the Input coroutine shows a hint button and a
 * four-digit numeric input dialog. The coroutine waits for the dialog's callback. If the entry
 * matches the fixed code, it sets unLocked and runs the ItemGet component on the same object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Game
{
	public class 洋館４階部屋02_棚01 : Lock
	{
		public override void RunScript()
		{
			//会話
			ScriptEngine.Instance.Add("カギがかかっている\n４ケタの暗証番号を入力するようだ[tap]");
			ScriptEngine.Instance.Add(Input());

			ScriptEngine.Instance.Run();
		}

		private IEnumerator Input()
		{
			bool end = false;
			string input = string.Empty;
			GameHintDialog.Instance.ShowHintButton(SaveHint, () =>
			{
				GameDialog.Instance.ShowMessage("この部屋の中をよく調べてみよう");
			});

			GameInputDialog.Instance.InputField.contentType = InputField.ContentType.IntegerNumber;
			GameInputDialog.Instance.InputField.characterLimit = 4;
			GameInputDialog.Instance.ShowInput("暗証番号を入力", new GameInputDialog.EndAction((string text) =>
			{
				end = true;
				input = text;
			}));

			while (!end)
				yield return null;

			GameHintDialog.Instance.HideHintButton();

			// An empty or null entry ends the coroutine with no message and leaves the lock
			// closed.
			if (string.IsNullOrEmpty(input))
				yield break;

			if (input == "1031")
			{
				unLocked = true;
				// The result message is added with a second argument of true while the sequence is
				// already running.
				ScriptEngine.Instance.Add("………[tap]ロックが外れた！！[tap]", true);
				GetComponent<ItemGet>().RunScript();
			}
			else
			{
				ScriptEngine.Instance.Add("………[tap]間違いのようだ[tap]", true);
			}
		}
	}
}
