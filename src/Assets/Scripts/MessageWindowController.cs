/*
 * A singleton holding scene references to the message and name windows, their texts and a choice
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Game
{
    public class MessageWindowController : SingletonMonoBehaviour<MessageWindowController>
    {
        public GameObject MessageWindow;
        public GameObject NameWindow;
        public Text Message;
        public Text Name;
        public GameObject Choice;

    }

}
