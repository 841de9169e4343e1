/*
 * Paper that draws one sorting order above its parent's sprite every frame, and shows one line of
 * puzzle text when inspected. The object and its parent both need a SpriteRenderer.
 */
using UnityEngine;

namespace Game
{
	public class 洋館４階部屋02_紙 : Script
	{
		void LateUpdate()
		{
			GetComponent<SpriteRenderer>().sortingOrder = transform.parent.GetComponent<SpriteRenderer>().sortingOrder + 1;
		}

		public override bool IsRunSearch() { return true; }
		public override void RunScript()
		{
			//会話
			ScriptEngine.Instance.Add("８７６５－？？？？＝？？？？[tap]");

			ScriptEngine.Instance.Run();
		}
	}
}
