/*
 * Inspecting this bookshelf queues one line of battle turn-order text and runs it.
 */
using UnityEngine;

namespace Game
{
	public class 洋館４階部屋02_本棚 : Script
	{
		public override bool IsRunSearch() { return true; }
		public override void RunScript()
		{
			//会話
			ScriptEngine.Instance.Add("このゲームのバトルでは行動順番をランダムで決定する[tap]");
			ScriptEngine.Instance.Run();
		}
	}
}
