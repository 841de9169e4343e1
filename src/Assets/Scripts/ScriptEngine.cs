/*
 * Runs a queued cutscene script one entry at a time. The shared list GameData.Instance.script
 * holds strings, Actions and IEnumerators, and RunInner removes and executes entries from its
 * front until the list is empty. A string entry is typed into the message window one character at
 * a time: a bracketed command such as [wait,1] is dispatched by name to the method of the same
 * name on this component, ＜…＞ sets the speaker name, and 【…】 switches to the pickup color. The Add
 * and Insert helpers build those command strings and register scene objects in _objectTable by
 * instance ID, so that a command can refer to an object by text. Tween commands collect in
 * tweenList until waitTween waits for them, and tap-waiting commands set isTapWait so that Update
 * does not also take that tap as a skip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;

namespace Game
{
	/// <summary>
	/// Command methods are found by name: RunInner passes the text before the first comma of a
	/// bracket to StartCoroutine. Renaming a command method therefore breaks every queued string
	/// that uses the old name.
	/// </summary>
	public class ScriptEngine : SingletonMonoBehaviour<ScriptEngine>
	{
		/// <summary>
		/// Called once by the chosen button in showChoice. It receives that option's trimmed text
		/// and its zero-based position among the options.
		/// </summary>
		public delegate void ChoiceCallback (string str, int num);

		// 実行中のスクリプト
		private string currentLine;

		// Tweenリスト
		private List<Tween> tweenList;

#region メッセージウィンドウのスタイル
		
		// 現在の色
		private string _fontColor;
		
		// 現在のサイズ
		private string _fontSize;

		// 通常の色
		private string defaultFontColor = "#000000ff";

		// アイテムを拾うときの色
		private string pickupFontColor = "#ff0000ff";

		// 通常サイズ
		private string defaultFontSize = "35";

		// MessageWindowのフォントカラー、サイズを指定出来るようにする
		private const string closeFontStyle = "</size></color>";

#endregion // #region メッセージウィンドウのスタイル
		
		// スキップ(全文表示)フラグ
		public bool allDisp = false;

		// スキップ(全文表示)フラグ 1回だけ
		public bool allDispOneTime = false;

		/// <summary>
		/// Starts true so the first Run is accepted. RunInner sets it false while the queue is
		/// processed and back to true just before the end callbacks run.
		/// </summary>
		private bool _isEnd = true;
		public bool IsEnd { get { return _isEnd; } }

		/// <summary>
		/// True only while tap, waitTap, waitOrTap or waitSeOrTap are waiting for input. Update
		/// checks it so that the tap ending such a wait does not also set allDispOneTime.
		/// </summary>
		public bool isTapWait { get; private set; }

		// スクリプト終了のコールバック
		public List<Action> EndCallbackList = new List<Action>();
		/// <summary>
		/// EndCallbackList runs after every completed run and is never cleared here.
		/// EndCallbackOneTimeList runs after it and is then emptied, so its actions fire for one
		/// run only.
		/// </summary>
		public List<Action> EndCallbackOneTimeList = new List<Action>();

		// ゲームオブジェクトのキー
		private Dictionary<string, GameObject> _objectTable = new Dictionary<string, GameObject>();

		// エフェクトのキー
		private Dictionary<string, EmotionIcon> iconDictionary = new Dictionary<string, EmotionIcon>();

		public void Awake()
		{
			base.Awake();
			tweenList = new List<Tween>();
		}

		/// <summary>
		/// Appends an empty color and size tag pair built from the _fontColor and _fontSize fields,
		/// so the message text ends with closeFontStyle. The display step in RunInner inserts each
		/// new character just before that suffix. With the defaults the pair is
		/// "&lt;color=#000000ff&gt;&lt;size=35&gt;&lt;/size&gt;&lt;/color&gt;".
		/// </summary>
		void ChangeMessageWindowFontStyle(string color, string size)
		{
			Text t = SingletonMonoBehaviour<MessageWindowController>.Instance.Message;
			t.text += "<color=" + _fontColor + "><size=" + _fontSize + "></size></color>";
		}
		
		void Update()
		{
			// While a run is active, a tap outside a tap wait sets allDispOneTime. That removes
			// the per-character delay for the rest of the current script entry, and RunInner
			// clears the flag when the next entry begins.
			if (IsEnd == false)
			{
				// 全文表示チェック
				if (
					MyInput.Tap &&
					(isTapWait == false)
				)
				{
					SingletonMonoBehaviour<ScriptEngine>.Instance.allDispOneTime = true;
					MyInput.SetDisableTime(0.01f);
				}
			}
		}

		/// <summary>
		/// Queues a coroutine entry. RunInner starts it and waits for it to finish before taking
		/// the next entry.
		/// </summary>
		public void Add(IEnumerator action)
		{
			Debug.Log(action);
			GameData.Instance.script.Add(action);
		}

		/// <summary>
		/// Queues a plain action. RunInner removes the action from the list before invoking it, so
		/// an action that calls Insert(0, ...) puts its entries next in line.
		/// </summary>
		public void Add(Action action)
		{
			Debug.Log(action);
			GameData.Instance.script.Add(action);
		}

		/// <summary>
		/// With erase true the text is prefixed with [clearText], so the window is emptied and the
		/// tag suffix restored before the first character appears. The command helpers all pass
		/// false so they leave the window text alone.
		/// </summary>
		public void Add(string script, bool erase = true)
		{
			Debug.Log(script);
			if (erase)
			{
				GameData.Instance.script.Add("[clearText]" + script);
			}
			else
			{
				GameData.Instance.script.Add(script);
			}
		}

		/// <summary>
		/// index is a position in the shared queue: 0 means the very next entry. List.Insert throws
		/// for an index above Count.
		/// </summary>
		public void Insert(int index, Action action)
		{
			GameData.Instance.script.Insert(index, action);
		}

		/// <summary>
		/// Same erase rule as Add: true prefixes [clearText] to the inserted text.
		/// </summary>
		public void Insert(int index, string script, bool erase = true)
		{
			if (erase)
			{
				GameData.Instance.script.Insert(index, "[clearText]" + script);
			}
			else
			{
				GameData.Instance.script.Insert(index, script);
			}
		}

		/// <summary>
		/// Empties the queue. If a run is active, RunInner finishes the string it already took off
		/// the list and then ends, because the list is empty.
		/// </summary>
		public void Clear()
		{
			GameData.Instance.script.Clear();
		}

		/// <summary>
		/// Starts RunInner only when no run is active. A call during a run only logs an error, and
		/// the current run also consumes anything added to the queue meanwhile.
		/// </summary>
		public void Run()
		{
			if (IsEnd == true)
			{
				Debug.Log("script run");
				StartCoroutine(RunInner());
			}
			else
			{
				Debug.LogError("script run error");
			}
		}

		IEnumerator RunInner()
		{
			//ゲームコントローラーが起動中はメニューを開けなくする
			GameControllerManager.Instance.Menu.SetActive(false);
			GameControllerManager.Instance.Sound.SetActive(false);
			GameControllerManager.Instance.Search.SetActive(false);
			GameControllerManager.Instance.Hint.SetActive(false);

			// Marks the engine busy before any entry runs, so a second Run call made from a queued
			// action is refused.
			_isEnd = false;

			isTapWait = false;
			MyInput.SetDisableTime(0.01f);

			// The local refers to the same List object as GameData.Instance.script, so entries
			// added or inserted during the run are seen by the loop condition.
			List<object> script = GameData.Instance.script;
			MessageWindowController messageWindow = SingletonMonoBehaviour<MessageWindowController>.Instance;
			if (messageWindow)
			{
				messageWindow.Name.text = string.Empty;
				messageWindow.Message.text = string.Empty;
			}

			// Color, size and allDispOneTime return to their defaults at the start of every entry.
			// A 【 left open or a skip tap therefore does not carry into the next queued string.
			while (0 < script.Count)
			{
				allDispOneTime = false;
				_fontColor = defaultFontColor;
				_fontSize = defaultFontSize;

				// Entries are dispatched by runtime type. An exact string is typed out; anything
				// else is tried first as an Action and then as an IEnumerator.
				if (script[0].GetType() == typeof(string))
				{
					currentLine = (string)script[0];
					script.RemoveAt(0);

					// Consumes the line from the front one character at a time. A command or a
					// name consumes everything up to and including its closing bracket in one
					// step.
					while (0 < currentLine.Length)
					{
						string c = currentLine.Substring(0, 1);
						currentLine = currentLine.Substring(1);

						if (c == "[")
						{
							int end = currentLine.IndexOf("]");
							if (end == -1)
							{
								Debug.Log("] missing 命令の終端がありません。");
							}

							// The text between [ and ] is split on commas. The first field is the
							// method name and is used untrimmed; the other fields are trimmed into
							// args. For example, "[wait, 1.5]" gives the name "wait" and args
							// {"1.5"}, while "[waitTap]" gives an empty args array. Arguments
							// therefore cannot contain commas or ].
							string[] ss = currentLine.Substring(0, end).Split(',');
							currentLine = currentLine.Substring(end + 1);
							string[] args = new string[ss.Length - 1];
							for (int i = 1; i < ss.Length; ++i)
							{
								args[i - 1] = ss[i].Trim();
							}

							if (ss[0] == "tap")
							{
								tapSe = true;
							}

							// A non-null Coroutine is awaited before reading on. A null result
							// lets the loop continue with the next character in the same frame.
							Coroutine coroutine = StartCoroutine(ss[0], args);
							if (coroutine != null)
							{
								yield return coroutine;
							}
						}
						else if (c == "【")
						{
							// アイテム取得や重要ワードを指定する
							_fontColor = pickupFontColor;
							// Appends a new tag pair in the pickup color, so the following
							// characters land in a new span:
							// "...</size></color><color=#ff0000ff><size=35></size></color>". The
							// bracket character itself is never shown.
							ChangeMessageWindowFontStyle(_fontColor, _fontSize);
						}
						else if (c == "】")
						{
							// 強調解除
							_fontColor = defaultFontColor;
							// Appends another pair in the default color, so text after 】 goes into
							// a fresh black span while the highlighted text keeps its red tag.
							ChangeMessageWindowFontStyle(_fontColor, _fontSize);
						}
						else
						{
							// When a character or name arrives while the window is hidden, the
							// message is reset to a single tag pair and the window is shown. This
							// keeps the suffix rule after hideMessageWindow or
							// messageWindowHidden.
							if (SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow.activeSelf == false)
							{
								SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text = string.Empty;
								ChangeMessageWindowFontStyle(_fontColor, _fontSize);
								SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow.SetActive(true);
							}

							// ＜name＞ puts the text up to ＞ into the name window and shows it. The
							// name is not typed out and costs no delay.
							if (c == "＜")
							{
								int end = currentLine.IndexOf("＞");
								if (end == -1)
								{
									Debug.Log("＞ missing 名前の終端がありません。");
								}

								string name = currentLine.Substring(0, end);
								currentLine = currentLine.Substring(end + 1);

								SingletonMonoBehaviour<MessageWindowController>.Instance.Name.text = name;
								SingletonMonoBehaviour<MessageWindowController>.Instance.NameWindow.SetActive(true);
							}
							else
							{
								// 表示
								SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text =
									SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text.Substring(
										0,
										SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text.Length - closeFontStyle.Length)
									+ c
									+ closeFontStyle;
								// The log receives the current name and the whole message text,
								// tags included, after every character.
								SingletonMonoBehaviour<Menu>.Instance.会話ログ.GetComponent<MessageLog>().Set(
									SingletonMonoBehaviour<MessageWindowController>.Instance.Name.text,
									SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text);

								// The 0.01-second pause per character is skipped when allDisp,
								// allDispOneTime or the fastest message speed is set. The rest of
								// the entry then appears in one frame unless a command inside it
								// waits.
								if (
									(allDisp == false) &&
									(allDispOneTime == false) &&
									(SaveData.Instance.messageSpeed != SaveData.メッセージ速度.最速)
								)
								{
									yield return new WaitForSeconds(0.01f);
								}
							}
						}
					}
				}
				else
				{
					// An Action runs synchronously after it is removed. Any other entry is removed
					// and, if it is an IEnumerator, started and awaited; an entry of another type
					// is dropped without effect.
					Action action = script[0] as Action;
					if (action != null)
					{
						script.RemoveAt(0);
						action();
					}
					else 
					{
						IEnumerator e = script[0] as IEnumerator;
						script.RemoveAt(0);
						if (e != null)
						{
							Coroutine coroutine = StartCoroutine(e);
							yield return coroutine;
						}
					}
				}
			}

			// Once the queue is empty, the window is hidden and the camera's follow target goes
			// back to the FieldPlayer object.
			if (messageWindow)
			{
				messageWindow.MessageWindow.SetActive(false);
			}

			SingletonMonoBehaviour<CameraController>.Instance.LookAtObject = FieldPlayer.Instance.gameObject;

			// IsEnd reads true before the callbacks run, so the callbacks see a finished engine.
			_isEnd = true;

			foreach (Action callback in EndCallbackList)
			{
				callback();
			}

			foreach (Action callback in EndCallbackOneTimeList)
			{
				callback();
			}

			// The one-time list is cleared only after both lists have run, so a one-time callback
			// fires after all the persistent ones.
			EndCallbackOneTimeList.Clear();

			//エフェクト全消去.
			foreach (KeyValuePair<string, EmotionIcon> obj in iconDictionary) {
				obj.Value.SetActive(false);
			}
			// Icon keys and object ids belong to a single run. They are forgotten here, so entries
			// queued for a later run must register their objects through GetObjectId again.
			iconDictionary.Clear();

			_objectTable.Clear();
		}

		/// <summary>
		/// Registers obj under its instance ID, as a decimal string, and returns that key; the
		/// command methods turn the key back into the object through GetObject. Repeated calls
		/// return the same key without adding a duplicate. A null obj yields the text "null", which
		/// only cameraLookAt treats specially.
		/// </summary>
		public string GetObjectId(GameObject obj)
		{
			if (obj == null)
			{
				return "null";
			}

			string id = obj.GetInstanceID().ToString();

			if (_objectTable.ContainsKey(id) == false)
			{
				_objectTable.Add(id, obj);
			}

			return id;
		}

		/// <summary>
		/// Plain dictionary lookup: an id not registered during this run throws
		/// KeyNotFoundException.
		/// </summary>
		GameObject GetObject(string obj)
		{
			return _objectTable[obj];
		}

		/// <summary>
		/// Instantiated once per option in showChoice. It must carry ListItem, MyButton and a
		/// LayoutElement whose preferredHeight is used to size the choice panel.
		/// </summary>
		[SerializeField] private GameObject itemPrefab;
		[NonSerialized] public bool gameController = false;
		/// <summary>
		/// Set by the action that AddShowChoice queues just before its showChoice entry, and set to
		/// null after the chosen button has called it.
		/// </summary>
		public ChoiceCallback choiceCallback;

		private bool tapSe = false;

		/// <summary>
		/// Blocks the queue by polling MyInput.Tap once per frame. isTapWait is raised during the
		/// wait so that Update does not also treat the ending tap as a skip.
		/// </summary>
		IEnumerator tap(string[] args)
		{
			isTapWait = true;

			while (!MyInput.Tap)
			{
				yield return null;
			}
			
			isTapWait = false;

			if (tapSe)
			{
				tapSe = false;
			}
			
			MyInput.SetDisableTime(0.01f);
		}

		/// <summary>
		/// The same text that AddTap queues. Placed inside a message line, it pauses typing at that
		/// point until the player taps.
		/// </summary>
		public const string Tap = "[tap]";

		public void AddTap()
		{
			Add("[tap]", false);
		}

		// 指定されたオブジェクトを、指定した座標までを、指定された速度で移動する。
		void moveToForSpeed(string[] args)
		{
			GameObject obj = GetObject(args[0]);

			// z is kept from the object's current position, so only x and y change.
			Vector3 target = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), obj.transform.position.z);
			Vector3 e = target - obj.transform.position;
			// The duration is distance divided by speed. Moving from (0,0) to (3,4) at speed 2
			// covers a distance of 5, so the tween lasts 2.5 seconds. The distance is measured
			// from the position at the moment the command runs.
			float time = e.magnitude / float.Parse(args[3], CultureInfo.InvariantCulture);

			// The tween starts immediately and the queue moves on. Only a later waitTween blocks
			// until it is done.
			Tweener tween = obj.transform.DOMove(target, time);

			tweenList.Add(tween);
		}

		string MoveToForSpeed(GameObject obj, float x, float y, float speed)
		{
			// Formatting with the invariant culture writes a '.' decimal point, which matches the
			// invariant float.Parse in the command method on any device locale.
			return string.Format(CultureInfo.InvariantCulture, "[moveToForSpeed,{0},{1},{2},{3}]", GetObjectId(obj), x, y, speed);
		}

		public void AddMoveToForSpeed(GameObject obj, float x, float y, float speed)
		{
			Add(MoveToForSpeed(obj, x, y, speed), false);
		}

		public void InsertMoveToForSpeed(int index, GameObject obj, float x, float y, float speed)
		{
			Insert(index, MoveToForSpeed(obj, x, y, speed), false);
		}

		// 指定されたオブジェクトを、指定した座標までを、指定された時間で移動する。
		void moveToForTime(string[] args)
		{
			GameObject obj = GetObject(args[0]);

			Vector3 target = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), obj.transform.position.z);
			// Here the fourth argument is the duration itself, so the object covers a longer
			// distance faster in the same time.
			float time = float.Parse(args[3], CultureInfo.InvariantCulture);

			Tweener tween = obj.transform.DOMove(target, time);

			tweenList.Add(tween);
		}

		string MoveToForTime(GameObject obj, float x, float y, float time)
		{
			return string.Format(CultureInfo.InvariantCulture, "[moveToForTime,{0},{1},{2},{3}]", GetObjectId(obj), x, y, time);
		}

		public void AddMoveToForTime(GameObject obj, float x, float y, float time)
		{
			Add(MoveToForTime(obj, x, y, time), false);
		}

		public void InsertMoveToForTime(int index, GameObject obj, float x, float y, float time)
		{
			Insert(index, MoveToForTime(obj, x, y, time), false);
		}

		// 指定されたオブジェクトを、指定した距離だけを、指定された速度で移動する。
		void moveByForSpeed(string[] args)
		{
			GameObject obj = GetObject(args[0]);

			// The two numbers are an offset, added to the position at execution time rather than
			// when the command was queued. For example, at (1,1) with offset (2,0) and speed 4 the
			// tween goes to (3,1) in 0.5 seconds.
			Vector3 target = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);
			float time = target.magnitude / float.Parse(args[3], CultureInfo.InvariantCulture);

			Tweener tween = obj.transform.DOMove(obj.transform.position + target, time);
			
			tweenList.Add(tween);
		}

		string MoveByForSpeed(GameObject obj, float x, float y, float speed)
		{
			return string.Format(CultureInfo.InvariantCulture, "[moveByForSpeed,{0},{1},{2},{3}]", GetObjectId(obj), x, y, speed);
		}

		/// <summary>
		/// Returns the engine so calls can be chained, for example
		/// AddMoveByForSpeed(...).AddWaitTween().
		/// </summary>
		public ScriptEngine AddMoveByForSpeed(GameObject obj, float x, float y, float speed)
		{
			Add(MoveByForSpeed(obj, x, y, speed), false);
			return this;
		}

		public void InsertMoveByForSpeed(int index, GameObject obj, float x, float y, float speed)
		{
			Insert(index, MoveByForSpeed(obj, x, y, speed), false);
		}

		// 指定されたオブジェクトを、指定した距離だけを、指定された時間で移動する。
		void moveByForTime(string[] args)
		{
			GameObject obj = GetObject(args[0]);

			Vector3 target = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);
			float time = float.Parse(args[3], CultureInfo.InvariantCulture);

			// The offset's z is 0, so the object keeps its depth.
			Tweener tween = obj.transform.DOMove(obj.transform.position + target, time);

			tweenList.Add(tween);
		}

		string MoveByForTime(GameObject obj, float x, float y, float time)
		{
			return string.Format(CultureInfo.InvariantCulture, "[moveByForTime,{0},{1},{2},{3}]", GetObjectId(obj), x, y, time);
		}

		public void AddMoveByForTime(GameObject obj, float x, float y, float time)
		{
			Add(MoveByForTime(obj, x, y, time), false);
		}

		public void InsertMoveByForTime(int index, GameObject obj, float x, float y, float time)
		{
			Insert(index, MoveByForTime(obj, x, y, time), false);
		}

		// 指定されたオブジェクトを、対象となるオブジェクトまでを、指定された速度で移動する。
		void moveToObjForSpeed(string[] args)
		{
			GameObject obj1 = GetObject(args[0]);
			GameObject obj2 = GetObject(args[1]);

			// obj2's position is read once when the command runs. The tween does not follow obj2
			// if it moves afterwards.
			Vector3 target = new Vector3(obj2.transform.position.x, obj2.transform.position.y, obj1.transform.position.z);
			Vector3 e = target - obj1.transform.position;
			float time = e.magnitude / float.Parse(args[2], CultureInfo.InvariantCulture);
			
			Tweener tween = obj1.transform.DOMove(target, time);

			tweenList.Add(tween);
		}

		string MoveToObjForSpeed(GameObject obj, GameObject to, float speed)
		{
			return string.Format(CultureInfo.InvariantCulture, "[moveToObjForSpeed,{0},{1},{2}]", GetObjectId(obj), GetObjectId(to), speed);
		}

		public void AddMoveToObjForSpeed(GameObject obj, GameObject to, float speed)
		{
			Add(MoveToObjForSpeed(obj, to, speed), false);
		}

		public void InsertMoveToObjForSpeed(int index, GameObject obj, GameObject to, float speed)
		{
			Insert(index, MoveToObjForSpeed(obj, to, speed), false);
		}

		// 指定されたオブジェクトを、対象となるオブジェクトまでを、指定された時間で移動する。
		void moveToObjForTime(string[] args)
		{
			GameObject obj1 = GetObject(args[0]);
			GameObject obj2 = GetObject(args[1]);

			Vector3 target = new Vector3(obj2.transform.position.x, obj2.transform.position.y, obj1.transform.position.z);
			// The duration is given directly, unlike moveToObjForSpeed where it comes from
			// distance and speed.
			float time = float.Parse(args[2], CultureInfo.InvariantCulture);
			Tweener tween = obj1.transform.DOMove(target, time);

			tweenList.Add(tween);
		}

		string MoveToObjForTime(GameObject obj, GameObject to, float time)
		{
			return string.Format(CultureInfo.InvariantCulture, "[moveToObjForTime,{0},{1},{2}]", GetObjectId(obj), GetObjectId(to), time);
		}

		public void AddMoveToObjForTime(GameObject obj, GameObject to, float time)
		{
			Add(MoveToObjForTime(obj, to, time), false);
		}

		public void InsertMoveToObjForTime(int index, GameObject obj, GameObject to, float time)
		{
			Insert(index, MoveToObjForTime(obj, to, time), false);
		}
		
		// 指定したオブジェクトの scale.xy を指定した拡大率にする。
		void scaleTo(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			float x = float.Parse(args[1], CultureInfo.InvariantCulture);
			float y = float.Parse(args[2], CultureInfo.InvariantCulture);
			// Only the x and y scale are animated; z stays at the current localScale.z.
			Vector3 target = new Vector3(x, y, obj.transform.localScale.z);

			Tweener tween = obj.transform.DOScale(target, float.Parse(args[3], CultureInfo.InvariantCulture));
			
			tweenList.Add(tween);
		}

		string ScaleTo(GameObject obj, Vector3 scale, float time)
		{
			return string.Format(CultureInfo.InvariantCulture, "[scaleTo,{0},{1},{2},{3}]", GetObjectId(obj), scale.x, scale.y, time);
		}

		public void AddScaleTo(GameObject obj, float scale, float time)
		{
			// A single float sets both axes. The vector's z of 0 is never written into the
			// command, so it does not flatten the object.
			Add(ScaleTo(obj, new Vector3(scale, scale, 0.0f), time), false);
		}

		public void InsertScaleTo(int index, GameObject obj, float scale, float time)
		{
			Insert(index, ScaleTo(obj, new Vector3(scale, scale, 0.0f), time), false);
		}

		public void AddScaleTo(GameObject obj, Vector3 scale, float time)
		{
			Add(ScaleTo(obj, scale, time), false);
		}

		public void InsertScaleTo(int index, GameObject obj, Vector3 scale, float time)
		{
			Insert(index, ScaleTo(obj, scale, time), false);
		}

		// ジャンプ移動（１回移動して戻る)
		void jumpToObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			Vector3 endPos = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), obj.transform.position.z);//終点位置
			float jumpPower = float.Parse(args[3], CultureInfo.InvariantCulture);//ジャンプの強さ
			int numJumps = int.Parse(args[4]);//ジャンプ回数
			float duration = float.Parse(args[5], CultureInfo.InvariantCulture);//トランジション(遷移、移動)時間
			
			// DOJump returns a Sequence. It is stored with the other tweens, so waitTween also
			// waits for the jump.
			Sequence tween = obj.transform.DOJump(endPos, jumpPower, numJumps, duration);

			tweenList.Add(tween);
		}

		string JumpToObj(GameObject obj, Vector3 endPos, float jumpPower, int numJumps, float duration)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[jumpToObj,{0},{1},{2},{3},{4},{5}]",
				GetObjectId(obj),
				endPos.x,
				endPos.y,
				jumpPower,
				numJumps,
				duration);
		}

		public void AddJumpToObj(GameObject obj, Vector3 endPos, float jumpPower, int numJumps, float duration)
		{
			Add(JumpToObj(obj, endPos, jumpPower, numJumps, duration), false);
		}

		public void InsertJumpToObj(int index, GameObject obj, Vector3 endPos, float jumpPower, int numJumps, float duration)
		{
			Insert(index, JumpToObj(obj, endPos, jumpPower, numJumps, duration), false);
		}

		// ジャンプ移動（１回移動して戻る)(今いる座標に対して処理を行う)
		void jumpByObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			Vector3 addPos = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);//今の位置に足す位置
			float jumpPower = float.Parse(args[3], CultureInfo.InvariantCulture);//ジャンプの強さ
			int numJumps = int.Parse(args[4]);//ジャンプ回数
			float duration = float.Parse(args[5], CultureInfo.InvariantCulture);//トランジション(遷移、移動)時間

			// The landing point is the current position plus the offset, taken when the command
			// runs.
			Sequence tween = obj.transform.DOJump(
				obj.transform.position + addPos, jumpPower, numJumps, duration);

			tweenList.Add(tween);
		}

		string JumpByObj(GameObject obj, Vector3 addPos, float jumpPower, int numJumps, float duration)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[jumpByObj,{0},{1},{2},{3},{4},{5}]",
				GetObjectId(obj),
				addPos.x,
				addPos.y,
				jumpPower,
				numJumps,
				duration);
		}

		public void AddJumpByObj(GameObject obj, Vector3 addPos, float jumpPower, int numJumps, float duration)
		{
			Add(JumpByObj(obj, addPos, jumpPower, numJumps, duration), false);
		}

		public void InsertJumpByObj(int index, GameObject obj, Vector3 addPos, float jumpPower, int numJumps, float duration)
		{
			Insert(index, JumpByObj(obj, addPos, jumpPower, numJumps, duration), false);
		}
		
		// ジャンプ移動（１回移動して戻る)(今いる座標に対して処理を行う)
		public void AddJumpObj(GameObject obj, float jumpPower = 0.5f, int numJumps = 1, float duration = 0.2f)
		{
			// A zero offset makes the object hop in place and land where it started.
			AddJumpByObj(obj, Vector3.zero, jumpPower, numJumps, duration);
		}

		// ジャンプ移動（１回移動して戻る)(今いる座標に対して処理を行う)
		public void InsertJumpObj(int index, GameObject obj, float jumpPower = 0.5f, int numJumps = 1, float duration = 0.2f)
		{
			InsertJumpByObj(index, obj, Vector3.zero, jumpPower, numJumps, duration);
		}

		// ジャンプ移動（１回移動して戻る)(今いる座標に対して処理を行う)
		public ScriptEngine AddJumpObjNum(GameObject obj, int numJumps = 1)
		{
			// The duration grows by 0.2 seconds per hop, so 3 jumps at power 0.5 take 0.6 seconds.
			AddJumpByObj(obj, Vector3.zero, 0.5f, numJumps, 0.2f * (float)numJumps);
			return this;
		}

		// ジャンプ移動（１回移動して戻る)(今いる座標に対して処理を行う)
		public void InsertJumpObjNum(int index, GameObject obj, int numJumps = 1)
		{
			InsertJumpByObj(index, obj, Vector3.zero, 0.5f, numJumps, 0.2f * (float)numJumps);
		}
		
		// 今の位置から指定位置へ移動し、元の位置に戻る
		public void punchPositionObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			Vector3 punch = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);//元の位置からどのタイミングで行うか
			float duration = float.Parse(args[3], CultureInfo.InvariantCulture);//アニメーション時間
			int vibrato = int.Parse(args[4]);//カーブ回数
			float elasticity = float.Parse(args[5], CultureInfo.InvariantCulture);//伸び率

			// PunchPositionObj writes only x and y, so the punch's z is always 0 when the tween
			// runs.
			Tweener tween = obj.transform.DOPunchPosition(punch, duration, vibrato, elasticity);

			tweenList.Add(tween);
		}

		string PunchPositionObj(GameObject obj, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[punchPositionObj,{0},{1},{2},{3},{4},{5}]",
				GetObjectId(obj),
				punch.x,
				punch.y,
				duration,
				vibrato,
				elasticity);
		}

		public void AddPunchPositionObj(GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Add(PunchPositionObj(obj, punch, duration, vibrato, elasticity), false);
		}

		public void InsertPunchPositionObj(int index, GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Insert(index, PunchPositionObj(obj, punch, duration, vibrato, elasticity), false);
		}

		public void AddPunchPositionMessageWindow(
			Vector3? punch = null, float duration = 0.5f, int vibrato = 10, float elasticity = 1.0f)
		{
			// With no punch given, the window is pushed 40 units along y and springs back.
			Vector3 p = punch.HasValue ? punch.Value : new Vector3(0,40,0);
			AddPunchPositionObj(SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow, p, duration, vibrato, elasticity);
		}

		public void InsertPunchPositionMessageWindow(
			int index, Vector3? punch = null, float duration = 0.5f, int vibrato = 10, float elasticity = 1.0f)
		{
			Vector3 p = punch.HasValue ? punch.Value : new Vector3(0,40,0);
			InsertPunchPositionObj(index, SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow, p, duration, vibrato, elasticity);
		}

		// 今の位置から指定位置へ回転し、元の位置に戻る
		public void punchRotationObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			Vector3 punch = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);//元の位置からどのタイミングで行うか
			float duration = float.Parse(args[3], CultureInfo.InvariantCulture);//アニメーション時間
			int vibrato = int.Parse(args[4]);//カーブ回数
			float elasticity = float.Parse(args[5], CultureInfo.InvariantCulture);//伸び率

			// The rotation punch values are angles about x and y; z is always 0 from the command
			// text.
			Tweener tween = obj.transform.DOPunchRotation(punch, duration, vibrato, elasticity);

			tweenList.Add(tween);
		}

		string PunchRotationObj(GameObject obj, Vector3 punch, float duration, int vibrato, float elasticity)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[punchRotationObj,{0},{1},{2},{3},{4},{5}]",
				GetObjectId(obj),
				punch.x,
				punch.y,
				duration,
				vibrato,
				elasticity);
		}

		public void AddPunchRotationObj(GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Add(PunchRotationObj(obj, punch, duration, vibrato, elasticity), false);
		}

		public void InsertPunchRotationObj(int index, GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Insert(index, PunchRotationObj(obj, punch, duration, vibrato, elasticity), false);
		}

		// 今の位置から指定位置へスケーリングし、元のスケールに戻る
		public void punchScaleObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);

			Vector3 punch = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);//元のスケールからどのタイミングで行うか
			float duration = float.Parse(args[3], CultureInfo.InvariantCulture);//アニメーション時間
			int vibrato = int.Parse(args[4]);//カーブ回数
			float elasticity = float.Parse(args[5], CultureInfo.InvariantCulture);//伸び率

			// The punch is added to the current scale and eased back. AddPunchScaleMessageWindow's
			// default of 0.5 enlarges x and y by half at the peak.
			Tweener tween = obj.transform.DOPunchScale(punch, duration, vibrato, elasticity);

			tweenList.Add(tween);
		}

		string PunchScaleObj(GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[punchScaleObj,{0},{1},{2},{3},{4},{5}]",
				GetObjectId(obj),
				punch.x,
				punch.y,
				duration,
				vibrato,
				elasticity);
		}

		public void AddPunchScaleObj(GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Add(PunchScaleObj(obj, punch, duration, vibrato, elasticity), false);
		}

		public void InsertPunchScaleObj(int index, GameObject obj, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1.0f)
		{
			Insert(index, PunchScaleObj(obj, punch, duration, vibrato, elasticity), false);
		}

		public void AddPunchScaleMessageWindow(
			float punch = 0.5f, float duration = 0.5f, int vibrato = 20, float elasticity = 1.0f)
		{
			AddPunchScaleObj(SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow, new Vector3(punch,punch,0), duration, vibrato, elasticity);
		}

		public void InsertPunchScaleMessageWindow(
			int index, float punch = 0.5f, float duration = 0.5f, int vibrato = 20, float elasticity = 1.0f)
		{
			InsertPunchScaleObj(index, SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow, new Vector3(punch,punch,0), duration, vibrato, elasticity);
		}

		// 今の位置から座標をふり動く
		public void shakePositionObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			//元の位置
			float duration = float.Parse(args[1], CultureInfo.InvariantCulture);//アニメーション時間
			Vector3 strength = new Vector3(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture), 0.0f/*動かすと見えなくなるから*/);//振動の量Xは*2になる
			int vibrato = int.Parse(args[4]);//どれくらいブルブル震えるか
			float randomness = float.Parse(args[5], CultureInfo.InvariantCulture);//どれくらいブルブルするか
			// bool.Parse accepts the "True" and "False" text that string.Format produces for the
			// two flags.
			bool snapping = bool.Parse(args[6]);//振動の結果の値が、小数第一位に四捨五入された値に置き換わる。
			bool fadeOut = bool.Parse(args[7]);//振動時間を過ぎたら振動が徐々に小さくなるか
			

			Tweener tween = obj.transform.DOShakePosition(duration, strength, vibrato, randomness, snapping, fadeOut);

			tweenList.Add(tween);
		}

		/// <summary>
		/// Eight fields follow the command name: id, duration, strength x and y, vibrato,
		/// randomness, snapping and fadeOut, in the order shakePositionObj reads them.
		/// </summary>
		string ShakePositionObj(
			GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool snapping = false, bool fadeOut = true)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[shakePositionObj,{0},{1},{2},{3},{4},{5},{6},{7}]",
				GetObjectId(obj),
				duration,
				strength.x,
				strength.y,
				vibrato,
				randomness,
				snapping,
				fadeOut);
		}

		public void AddShakePositionObj(
			GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool snapping = false, bool fadeOut = true)
		{
			Add(ShakePositionObj(obj, duration, strength, vibrato, randomness, snapping, fadeOut), false);
		}

		public void InsertShakePositionObj(
			int index, GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool snapping = false, bool fadeOut = true)
		{
			Insert(index, ShakePositionObj(obj, duration, strength, vibrato, randomness, snapping, fadeOut), false);
		}

		public void AddShakePositionObj(
			GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool snapping = false, bool fadeOut = true)
		{
			// The float overload fills all three axes, but only x and y are written, so the shake
			// still never moves z.
			Add(ShakePositionObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, snapping, fadeOut), false);
		}

		public void InsertShakePositionObj(
			int index, GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool snapping = false, bool fadeOut = true)
		{
			Insert(index, ShakePositionObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, snapping, fadeOut), false);
		}

		public void AddShakePositionMessageWindow(
			float duration = 0.5f, float strength = 40.0f, int vibrato = 20, float randomness = 90.0f, bool snapping = false, bool fadeOut = false)
		{
			AddShakePositionObj(SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow,
				duration, strength, vibrato, randomness, snapping, fadeOut);
		}

		public void InsertShakePositionMessageWindow(
			int index, float duration = 0.5f, float strength = 40.0f, int vibrato = 20, float randomness = 90.0f, bool snapping = false, bool fadeOut = false)
		{
			InsertShakePositionObj(index, SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow,
				duration, strength, vibrato, randomness, snapping, fadeOut);
		}

		// 今の位置から角度をふり動く
		public void shakeRotationObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			//元の位置
			float duration = float.Parse(args[1], CultureInfo.InvariantCulture);//アニメーション時間
			// Rotation takes all three strength axes from args 2 to 4, so vibrato is at index 5
			// here, one later than in shakePositionObj.
			Vector3 strength = new Vector3(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture), float.Parse(args[4], CultureInfo.InvariantCulture));//振動の量Xは*2になる
			int vibrato = int.Parse(args[5]);//どれくらいブルブル震えるか
			float randomness = float.Parse(args[6], CultureInfo.InvariantCulture);//どれくらいブルブルするか
			bool fadeOut = bool.Parse(args[7]);//振動時間を過ぎたら振動が徐々に小さくなるか

			Tweener tween = obj.transform.DOShakeRotation(duration, strength, vibrato, randomness, fadeOut);

			tweenList.Add(tween);
		}

		string ShakeRotationObj(
			GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[shakeRotationObj,{0},{1},{2},{3},{4},{5},{6},{7}]",
				GetObjectId(obj),
				duration,
				strength.x,
				strength.y,
				strength.z,
				vibrato,
				randomness,
				fadeOut);
		}

		public void AddShakeRotationObj(
			GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Add(ShakeRotationObj(obj, duration, strength, vibrato, randomness, fadeOut), false);
		}

		public void InsertShakeRotationObj(
			int index, GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Insert(index, ShakeRotationObj(obj, duration, strength, vibrato, randomness, fadeOut), false);
		}

		public void AddShakeRotationObj(
			GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Add(ShakeRotationObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, fadeOut), false);
		}

		public void InsertShakeRotationObj(
			int index, GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Insert(index, ShakeRotationObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, fadeOut), false);
		}

		// 今の位置からスケールをふり動く
		public void shakeScaleObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			
			//元の位置
			float duration = float.Parse(args[1], CultureInfo.InvariantCulture);//アニメーション時間
			Vector3 strength = new Vector3(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture), float.Parse(args[4], CultureInfo.InvariantCulture));//振動の量Xは*2になる
			int vibrato = int.Parse(args[5]);//どれくらいブルブル震えるか
			float randomness = float.Parse(args[6], CultureInfo.InvariantCulture);//どれくらいブルブルするか
			bool fadeOut = bool.Parse(args[7]);//振動時間を過ぎたら振動が徐々に小さくなるか

			Tweener tween = obj.transform.DOShakeScale(duration, strength, vibrato, randomness, fadeOut);

			tweenList.Add(tween);
		}

		/// <summary>
		/// This builder has no defaults; the public overloads supply vibrato 10, randomness 90 and
		/// fadeOut true.
		/// </summary>
		string ShakeScaleObj(
			GameObject obj, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
		{
			return string.Format(CultureInfo.InvariantCulture,
				"[shakeScaleObj,{0},{1},{2},{3},{4},{5},{6},{7}]",
				GetObjectId(obj),
				duration,
				strength.x,
				strength.y,
				strength.z,
				vibrato,
				randomness,
				fadeOut);
		}

		public void AddShakeScaleObj(
			GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Add(ShakeScaleObj(obj, duration, strength, vibrato, randomness, fadeOut), false);
		}

		public void InsertShakeScaleObj(
			int index, GameObject obj, float duration, Vector3 strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Insert(index, ShakeScaleObj(obj, duration, strength, vibrato, randomness, fadeOut), false);
		}

		public void AddShakeScaleObj(
			GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Add(ShakeScaleObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, fadeOut), false);
		}

		public void InsertShakeScaleObj(
			int index, GameObject obj, float duration, float strength, int vibrato = 10, float randomness = 90.0f, bool fadeOut = true)
		{
			Insert(index, ShakeScaleObj(obj, duration, new Vector3(strength,strength,strength), vibrato, randomness, fadeOut), false);
		}

		/// <summary>
		/// Waits for each collected tween in order until it stops playing, then empties the list.
		/// All the tweens started earlier, so the total wait is about that of the longest remaining
		/// one, not the sum. A tween that has already finished costs no frame.
		/// </summary>
		IEnumerator waitTween(string[] args)
		{
			foreach (Tween tween in tweenList)
			{
				while (tween.IsPlaying())
				{
					yield return null;
				}
			}

			tweenList.Clear();
		}

		public ScriptEngine AddWaitTween()
		{
			Add("[waitTween]", false);
			return this;
		}

		public void InsertWaitTween(int index)
		{
			Insert(index, "[waitTween]", false);
		}

		IEnumerator waitLoadScene(string[] args)
		{
			// Polls once per frame until the named scene is loaded. The name comes from the
			// command text, so it cannot contain commas or ].
			Scene scene = SceneManager.GetSceneByName(args[0]);
			while (!scene.isLoaded)
			{
				yield return null;
			}
		}

		public void AddWaitLoadScene(string sceneName)
		{
			Add("[waitLoadScene," + sceneName + "]", false);
		}

		public void InsertWaitLoadScene(int index, string sceneName)
		{
			Insert(index, "[waitLoadScene," + sceneName + "]", false);
		}

		// 指定されたobjをカメラに追わせる。nullも指定できる。nullの場合は、主人公オブジェクトを追いかける。
		void cameraLookAt(string[] args)
		{
			// "null" is the text GetObjectId returns for a null object; here it sets LookAtObject
			// to null.
			if (args[0] == "null")
			{
				SingletonMonoBehaviour<CameraController>.Instance.LookAtObject = null;
			}
			else
			{
				GameObject obj = GetObject(args[0]);
				SingletonMonoBehaviour<CameraController>.Instance.LookAtObject = obj.gameObject;
			}
		}

		public void AddCameraLookAt(GameObject obj)
		{
			Add("[cameraLookAt," + GetObjectId(obj) + "]", false);
		}

		public void InsertCameraLookAt(int index, GameObject obj)
		{
			Insert(index, "[cameraLookAt," + GetObjectId(obj) + "]", false);
		}
		
		// 掠れたメッセージウィンドウの表示を消す。
		void messageWindowHidden(string[] args)
		{
			// Only deactivates the window. The next character reopens it and resets the message to
			// a fresh tag pair.
			SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow.SetActive(false);
		}

		public void AddMessageWindowHidden()
		{
			Add("[messageWindowHidden]", false);
		}

		public void InsertMessageWindowHidden(int index)
		{
			Insert(index, "[messageWindowHidden]", false);
		}
		
		// フォント色を設定する。
		void fontColor(string[] args)
		{
			// "default" restores the black default. Any other value goes into the color tag as
			// given, such as #00ff00ff, and the new tag pair starts a new span, so earlier text
			// keeps its color.
			if (args[0] == "default")
			{
				_fontColor = defaultFontColor;
			}
			else
			{
				_fontColor = args[0];
			}

			ChangeMessageWindowFontStyle(_fontColor, _fontSize);
		}

		// フォントサイズを設定する。
		void fontSize(string[] args)
		{
			// The value goes into <size=...> unchecked; "default" restores 35.
			if (args[0] == "default")
			{
				_fontSize = defaultFontSize;
			}
			else
			{
				_fontSize = args[0];
			}

			ChangeMessageWindowFontStyle(_fontColor, _fontSize);
		}

		void charaAction(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			// The actor is searched in obj and its children. A missing actor is logged, and the
			// command does nothing else.
			IxledexActor actor = obj.GetComponentInChildren<IxledexActor>();
			if (actor == null)
			{
				Debug.Log(args[0] + " is null");
				return;
			}

			// args[1] is the enum name written by CharaAction; only Wait and Walk are mapped, and
			// other names are logged.
			switch (args[1])
			{
				case "Wait":
					actor.SetAction(IxledexActor.Action.Wait);
					break;
				case "Walk":
					actor.SetAction(IxledexActor.Action.Walk);
					break;
				default:
					Debug.Log(args[1] + " is not action");
					break;
			}
		}

		string CharaAction(GameObject obj, IxledexActor.Action action)
		{
			// No culture is passed because only an id and an enum name are written.
			return string.Format("[charaAction,{0},{1}]", GetObjectId(obj), action.ToString());
		}

		public ScriptEngine AddCharaAction(GameObject obj, IxledexActor.Action action)
		{
			Add(CharaAction(obj, action), false);
			return this;
		}

		public void InsertCharaAction(int index, GameObject obj, IxledexActor.Action action)
		{
			Insert(index, CharaAction(obj, action), false);
		}

		void charaDirection(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			IxledexActor actor = obj.GetComponentInChildren<IxledexActor>();
			if (actor == null)
			{
				Debug.Log(args[0] + " is null");
				return;
			}

			// Angles run counterclockwise from Right at 0: Up is 90, Left 180 and Down 270, with
			// the diagonals at 45-degree steps between them.
			switch (args[1])
			{
				case "Left":
					actor.ChangeDirection(180.0f);
					break;
				case "UpLeft":
					actor.ChangeDirection(135.0f);
					break;
				case "Up":
					actor.ChangeDirection(90.0f);
					break;
				case "UpRight":
					actor.ChangeDirection(45.0f);
					break;
				case "Right":
					actor.ChangeDirection(0.0f);
					break;
				case "DownRight":
					actor.ChangeDirection(315.0f);
					break;
				case "Down":
					actor.ChangeDirection(270.0f);
					break;
				case "DownLeft":
					actor.ChangeDirection(225.0f);
					break;
				default:
					Debug.Log(args[1] + " is not direction");
					break;
			}
		}

		string CharaDirection(GameObject obj, IxledexActor.Direction direction)
		{
			// direction.ToString() must produce one of the case labels in charaDirection; any
			// other name is only logged.
			return string.Format("[charaDirection,{0},{1}]", GetObjectId(obj), direction.ToString());
		}

		public ScriptEngine AddCharaDirection(GameObject obj, IxledexActor.Direction direction)
		{
			Add(CharaDirection(obj, direction), false);
			return this;
		}

		public void InsertCharaDirection(int index, GameObject obj, IxledexActor.Direction direction)
		{
			Insert(index, CharaDirection(obj, direction), false);
		}
		
		void charaLookAtObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			IxledexActor actor = obj.GetComponentInChildren<IxledexActor>();
			if (actor == null)
			{
				Debug.Log(args[0] + " is null");
				return;
			}

			GameObject to = GetObject(args[1]);
			// The target's position is read when the command runs, so the actor faces where the
			// target is at that moment.
			actor.LookAt(to.transform.position);
		}

		string CharaLookAtObj(GameObject obj, GameObject to)
		{
			return string.Format("[charaLookAtObj,{0},{1}]", GetObjectId(obj), GetObjectId(to));
		}

		public void AddCharaLookAtObj(GameObject obj, GameObject to)
		{
			Add(CharaLookAtObj(obj, to), false);
		}

		public void InsertCharaLookAtObj(int index, GameObject obj, GameObject to)
		{
			Insert(index, CharaLookAtObj(obj, to), false);
		}

		void charaLookAtPosition(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			IxledexActor actor = obj.GetComponentInChildren<IxledexActor>();
			if (actor == null)
			{
				Debug.Log(args[0] + " is null");
				return;
			}
			
			// The looked-at point always has z 0.
			Vector3 pos = new Vector3(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), 0.0f);
			actor.LookAt(pos);
		}

		string CharaLookAtPosition(GameObject obj, Vector3 vec)
		{
			return string.Format(CultureInfo.InvariantCulture, "[charaLookAtPosition,{0},{1},{2}]", GetObjectId(obj), vec.x, vec.y);
		}

		public void AddCharaLookAtPosition(GameObject obj, Vector3 vec)
		{
			Add(CharaLookAtPosition(obj, vec), false);
		}
		
		public void InsertCharaLookAtPosition(int index, GameObject obj, Vector3 vec)
		{
			Insert(index, CharaLookAtPosition(obj, vec), false);
		}

		void openShopMenu(string[] args)
		{
			GameObject[] tagObjects = GameObject.FindGameObjectsWithTag("Shop");
			foreach (GameObject tagObject in tagObjects)
			{
				if (tagObject.name == args[0])
				{
					return;
				}
			}
		}

		public void AddOpenShopMenu(string shopName)
		{
			Add("[openShopMenu," + shopName + "]", false);
		}

		public void InsertOpenShopMenu(int index, string shopName)
		{
			Insert(index, "[openShopMenu," + shopName + "]", false);
		}

		IEnumerator wait(string[] args)
		{
			// WaitForSeconds runs on scaled time, so the pause stretches or stops when
			// Time.timeScale changes.
			yield return new WaitForSeconds(float.Parse(args[0], CultureInfo.InvariantCulture));
		}

		public ScriptEngine AddWait(float time)
		{
			Add("[wait," + time.ToString(CultureInfo.InvariantCulture) + "]", false);
			return this;
		}

		public void InsertWait(int index, float time)
		{
			Insert(index, "[wait," + time.ToString(CultureInfo.InvariantCulture) + "]", false);
		}

		IEnumerator waitFrame(string[] args)
		{
			// Yields one frame per count; a count of 0 or less yields no frames.
			int frameNum = int.Parse(args[0]);
			for (int i = 0; i < frameNum; ++i)
			{
				yield return null;
			}
		}

		public void AddWaitFrame(int frameNum)
		{
			Add("[waitFrame," + frameNum + "]", false);
		}

		public void InsertWaitFrame(int index, int frameNum)
		{
			Insert(index, "[waitFrame," + frameNum + "]", false);
		}

		IEnumerator waitOrTap(string[] args)
		{
			// Ends on a tap or once the accumulated deltaTime reaches the time. A time of 0 or
			// less ends at once, and a time of 1 at 60 frames per second ends after about 60
			// frames without a tap.
			float time = float.Parse(args[0], CultureInfo.InvariantCulture);
			float timeCount = 0.0f;

			isTapWait = true;

			while (!MyInput.Tap && timeCount < time)
			{
				yield return null;
				timeCount += Time.deltaTime;
			}

			isTapWait = false;
			MyInput.SetDisableTime(0.01f);
		}

		public void AddWaitOrTap(float time)
		{
			Add("[waitOrTap," + time.ToString(CultureInfo.InvariantCulture) + "]", false);
		}

		public void InsertWaitOrTap(int index, float time)
		{
			Insert(index, "[waitOrTap," + time.ToString(CultureInfo.InvariantCulture) + "]", false);
		}

		IEnumerator waitTap(string[] args)
		{
			 // Same wait as the tap command: polls once per frame with isTapWait raised until
			 // MyInput.Tap is true.
			 isTapWait = true;

			while (!MyInput.Tap)
			{
				yield return null;
			}

			isTapWait = false;
			MyInput.SetDisableTime(0.01f);
		}
		
		public void AddWaitTap()
		{
			Add("[waitTap]", false);
		}

		public void InsertWaitTap(int index)
		{
			Insert(index, "[waitTap]", false);
		}

		void clearText(string[] args)
		{
			// Hides the name window, calls MessageLog.Add, empties the name and message, and then
			// re-appends a tag pair so the next characters have a suffix to go before. The color
			// and size are those current when the command runs, which at the start of an entry are
			// the defaults.
			SingletonMonoBehaviour<MessageWindowController>.Instance.NameWindow.SetActive(false);
			SingletonMonoBehaviour<Menu>.Instance.会話ログ.GetComponent<MessageLog>().Add();
			SingletonMonoBehaviour<MessageWindowController>.Instance.Message.text = string.Empty;
			SingletonMonoBehaviour<MessageWindowController>.Instance.Name.text = string.Empty;
			
			// 文字群を初期化する
			ChangeMessageWindowFontStyle(_fontColor, _fontSize);
		}

		public void AddClearText()
		{
			Add("[clearText]", false);
		}

		public void InsertClearText(int index)
		{
			Insert(index, "[clearText]", false);
		}

		void hideMessageWindow(string[] args)
		{
			SingletonMonoBehaviour<MessageWindowController>.Instance.MessageWindow.SetActive(false);
		}

		public void AddHideMessageWindow()
		{
			Add("[hideMessageWindow]", false);
		}

		public void InsertHideMessageWindow(int index)
		{
			Insert(index, "[hideMessageWindow]", false);
		}

		void se(string[] args)
		{
			// args[0] is the numeric value of a SoundManager.Se member. The optional second
			// argument is a delay that defaults to 0 when absent; AddSe always writes both.
			SoundManager.Se se = (SoundManager.Se)(int.Parse(args[0]));
			if (args.Length == 1)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(se, 0.0f);
			}
			else
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(se, float.Parse(args[1], CultureInfo.InvariantCulture));
			}
		}

		public void AddSe(SoundManager.Se se, float delay = 0.0f)
		{
			Add("[se," + ((int)se) + "," + delay.ToString(CultureInfo.InvariantCulture) + "]", false);
		}

		public void InsertSe(int index, SoundManager.Se se, float delay = 0.0f)
		{
			Insert(index, "[se," + ((int)se) + "," + delay.ToString(CultureInfo.InvariantCulture) + "]", false);
		}

		void stopSe(string[] args)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.StopSe();
		}

		public void AddStopSe()
		{
			Add("[stopSe]", false);
		}

		public void InsertStopSe(int index)
		{
			Insert(index, "[stopSe]", false);
		}

		IEnumerator waitSe(string[] args)
		{
			// Polls once per frame; if no sound effect is playing, the command ends at once.
			while (SingletonMonoBehaviour<SoundManager>.Instance.IsPlaySe())
			{
				yield return null;
			}
		}

		public void AddWaitSe()
		{
			Add("[waitSe]", false);
		}

		public void InsertWaitSe(int index)
		{
			Insert(index, "[waitSe]", false);
		}

		IEnumerator waitSeOrTap(string[] args)
		{
			isTapWait = true;
			
			// Ends when the sound effect stops or on a tap, whichever comes first.
			while (
				SingletonMonoBehaviour<SoundManager>.Instance.IsPlaySe() &&
				!MyInput.Tap)
			{
				yield return null;
			}

			isTapWait = false;
			MyInput.SetDisableTime(0.01f);
		}

		public void AddWaitSeOrTap()
		{
			Add("[waitSeOrTap]", false);
		}

		public void InsertWaitSeOrTap(int index)
		{
			Insert(index, "[waitSeOrTap]", false);
		}

		IEnumerator showChoice(string[] args)
		{
			GameObject choice = SingletonMonoBehaviour<MessageWindowController>.Instance.Choice;

			MyCommon.ShowWindow(choice.transform);

			Transform contents = choice.transform.GetChild(0).GetChild(0);
			// Destroy takes effect only at the end of the frame. DetachChildren removes the old
			// options from the hierarchy immediately, so the new items are the only children.
			foreach (Transform c in contents)
			{
				UnityEngine.Object.Destroy(c.gameObject);
			}
			contents.DetachChildren();

			bool select = false;
			for (int i = 0; i < args.Length; i++)
			{
				// ii copies the loop counter so each button's closure keeps its own index. The
				// shared i would read args.Length in every closure.
				int ii = i;

				//選択肢を生成.
				GameObject obj = UnityEngine.Object.Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
				obj.transform.SetParent(contents, false);

				ListItem list = obj.GetComponent<ListItem>();
				list.SetItemText(args[i], string.Empty);

				MyButton btn = obj.GetComponent<MyButton>();
				// The listener passes the option text and index to choiceCallback, sets the
				// callback to null and sets select, which releases the wait loop below.
				btn.OnClick.AddListener(
					() => {
						MyInput.SetDisableTime(0.01f);
						choiceCallback(args[ii], ii);
						choiceCallback = null;
						select = true;
					}
				);
			}

			RectTransform rect = choice.GetComponent<RectTransform>();
			// Panel height is each item's preferred height plus 10 per option, plus another 10.
			// With a preferred height of 60 and 3 options it becomes 70 × 3 + 10 = 220; the width
			// is unchanged.
			rect.sizeDelta = new Vector2(rect.rect.width, (itemPrefab.GetComponent<LayoutElement>().preferredHeight + 10) * args.Length + 10);

			while (!select)
			{
				yield return null;
			}
			
			MyInput.SetDisableTime(0.5f);

			MyCommon.HideWindow(choice.transform);
		}

		/// <summary>
		/// Queues two entries: an action that stores the callback, then the showChoice command.
		/// Each choice therefore gets its own callback even when several are queued before the run.
		/// Option texts are joined with commas, so they cannot contain commas or ].
		/// </summary>
		public void AddShowChoice(ChoiceCallback choiceCallback, params string[] args)
		{
			// 選択肢ごとのコールバックは、その選択肢を表示する直前に設定する
			Add(() => this.choiceCallback = choiceCallback);

			string s = "[showChoice";
			foreach (string a in args)
			{
				s += "," + a;
			}
			s += "]";
			Add(s, false);
		}

		public void InsertShowChoice(int index, ChoiceCallback choiceCallback, params string[] args)
		{
			// index++ puts the callback action at index and the command right after it, in the
			// same order AddShowChoice uses.
			Insert(index++, () => this.choiceCallback = choiceCallback);

			string s = "[showChoice";
			foreach (string a in args)
			{
				s += "," + a;
			}
			s += "]";
			Insert(index, s, false);
		}

		IEnumerator loadScene(string[] args)
		{
			// Hands the scene change to GameData.MoveScene, yields one frame, and then lets the
			// queue continue.
			GameData.Instance.MoveScene(args[0]);
			yield return null;
		}

		public void AddLoadScene(string scene)
		{
			Add("[loadScene," + scene + "]", false);
		}

		public void InsertLoadScene(int index, string scene)
		{
			Insert(index, "[loadScene," + scene + "]", false);
		}

		IEnumerator waitFade(string[] args)
		{
			// Polls Fade.IsFade once per frame until it reports false.
			while (Fade.IsFade())
			{
				yield return null;
			}
		}

		public void AddWaitFade()
		{
			Add("[waitFade]", false);
		}

		public void InsertWaitFade(int index)
		{
			Insert(index, "[waitFade]", false);
		}

		void fadeOut(string[] args)
		{
			// Arguments are ordered time, r, g, b. The three-argument Color constructor sets alpha
			// to 1.
			Color color = new Color(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture));
			float time = float.Parse(args[0], CultureInfo.InvariantCulture);
			Fade.StartAlphaFade(color, false, null, time);
		}

		const float defaultFadeTime = 0.3f;

		/// <summary>
		/// With wait true a waitFade entry follows, so the queue stays blocked until the fade ends.
		/// The Insert variants have no wait option and add only the fade command.
		/// </summary>
		public void AddFadeOut(float time = defaultFadeTime, float r = 0.0f, float g = 0.0f, float b = 0.0f, bool wait = true)
		{
			Add(string.Format(CultureInfo.InvariantCulture, "[fadeOut,{0},{1},{2},{3}]", time, r, g, b), false);
			if (wait)
			{
				AddWaitFade();
			}
		}

		public void InsertFadeOut(int index, float time = defaultFadeTime, float r = 0.0f, float g = 0.0f, float b = 0.0f)
		{
			Insert(index, string.Format(CultureInfo.InvariantCulture, "[fadeOut,{0},{1},{2},{3}]", time, r, g, b), false);
		}

		void fadeIn(string[] args)
		{
			Color color = new Color(float.Parse(args[1], CultureInfo.InvariantCulture), float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture));
			float time = float.Parse(args[0], CultureInfo.InvariantCulture);
			// Same arguments as fadeOut, but passes true where fadeOut passes false.
			Fade.StartAlphaFade(color, true, null, time);
		}

		public ScriptEngine AddFadeIn(float time = defaultFadeTime, float r = 0.0f, float g = 0.0f, float b = 0.0f, bool wait = true)
		{
			Add(string.Format(CultureInfo.InvariantCulture, "[fadeIn,{0},{1},{2},{3}]", time, r, g, b), false);
			if (wait)
			{
				AddWaitFade();
			}
			return this;
		}

		public void InsertFadeIn(int index, float time = defaultFadeTime, float r = 0.0f, float g = 0.0f, float b = 0.0f)
		{
			Insert(index, string.Format(CultureInfo.InvariantCulture, "[fadeIn,{0},{1},{2},{3}]", time, r, g, b), false);
		}

		public void showEmotion(string[] args)
		{
			// args are the icon key, an EmotionIcon.Id name, and world x, y and z. A key already
			// in iconDictionary reuses its icon; a new key takes one from EmotionIconController
			// and keeps it until the run ends.
			EmotionIcon emotion;
			if (iconDictionary.ContainsKey(args[0])) {
				emotion = iconDictionary[args[0]];
			} else {
				emotion = SingletonMonoBehaviour<EmotionIconController>.Instance.GetEmotionIcon();
				iconDictionary.Add(args[0], emotion);
			}
			// Enum.Parse is case-sensitive and throws on a name that is not a member of
			// EmotionIcon.Id.
			emotion.Emotion = (EmotionIcon.Id)System.Enum.Parse(typeof (EmotionIcon.Id), args[1]);
			emotion.transform.position = new Vector3(float.Parse(args[2], CultureInfo.InvariantCulture), float.Parse(args[3], CultureInfo.InvariantCulture), float.Parse(args[4], CultureInfo.InvariantCulture));
			emotion.transform.gameObject.SetActive(true);
		}

		public void showEmotionObj(string[] args)
		{
			GameObject obj = GetObject(args[0]);
			EmotionIcon emotion;

			// The icon is chosen in this order: an existing non-null entry for the key, then an
			// EmotionIcon in obj or its children, then one from EmotionIconController. The chosen
			// icon is stored under the key.
			if (iconDictionary.ContainsKey(args[1])) {
				if (iconDictionary[args[1]] == null) {
					emotion = obj.GetComponentInChildren<EmotionIcon>();
					if (emotion == null) {
						emotion = SingletonMonoBehaviour<EmotionIconController>.Instance.GetEmotionIcon();
					}
					iconDictionary[args[1]] = emotion;
				} else {
					emotion = iconDictionary[args[1]];
				}
			} else {
				emotion = obj.GetComponentInChildren<EmotionIcon>();
				if (emotion == null) {
					emotion = SingletonMonoBehaviour<EmotionIconController>.Instance.GetEmotionIcon();
				}
				iconDictionary.Add(args[1], emotion);
			}
			

			emotion.Emotion = (EmotionIcon.Id)System.Enum.Parse(typeof (EmotionIcon.Id), args[2]);
			// targetObject is given the object itself, not a position, so the icon can track obj
			// after this command.
			emotion.targetObject = obj;
			emotion.transform.gameObject.SetActive(true);
		}

		string ShowEmotionObj(GameObject obj, string id, EmotionIcon.Id emotion)
		{
			return string.Format("[showEmotionObj,{0},{1},{2}]", GetObjectId(obj), id, emotion.ToString());
		}

		/// <summary>
		/// This method takes id before obj, while InsertShowEmotion takes obj before id. Both write
		/// the object id, then the key, then the emotion name.
		/// </summary>
		public ScriptEngine AddShowEmotion(string id, GameObject obj, EmotionIcon.Id emotion)
		{
			Add(ShowEmotionObj(obj, id, emotion), false);
			return this;
		}

		public void InsertShowEmotion(int index, GameObject obj, string id, EmotionIcon.Id emotion)
		{
			Insert(index, ShowEmotionObj(obj, id, emotion), false);
		}

		//出現後非表示にする時は、シナリオ中に hideEmotion を使って消す。
		public void hideEmotion(string[] args)
		{
			// An unknown key is ignored. A known icon is only deactivated and stays in
			// iconDictionary, so the same key reuses it until the run ends.
			if (iconDictionary.ContainsKey(args[0])) {
				EmotionIcon emotion = iconDictionary[args[0]];
				emotion.transform.gameObject.SetActive(false);
			}
		}

		public ScriptEngine AddHideEmotion(string id)
		{
			Add(string.Format("[hideEmotion,{0}]", id), false);
			return this;
		}

		public void InsertHideEmotion(int index, string id)
		{
			Insert(index, string.Format("[hideEmotion,{0}]", id), false);
		}
	}
}
