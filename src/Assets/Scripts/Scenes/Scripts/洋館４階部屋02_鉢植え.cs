/*
 * Inspecting the potted plant queues one line of puzzle text and runs it.
 */
using UnityEngine;

namespace Game
{
	public class 洋館４階部屋02_鉢植え : Script
	{
		public override bool IsRunSearch() { return true; }
		public override void RunScript()
		{
			//会話
			ScriptEngine.Instance.Add("？？？？－７７３４＝？？？？[tap]");

			ScriptEngine.Instance.Run();
		}
	}
}
