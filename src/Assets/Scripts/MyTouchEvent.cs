/*
 * Shows a touch-catching object until the next pointer press, either to run a one-shot callback or
 * to let a coroutine wait for a tap. Each path hides the object again when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
    public class MyTouchEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        System.Action _downAction;

        bool _onPointerDown = true;

        public void TouchDownOneTimeAction(System.Action action)
        {
            gameObject.SetActive(true);
            _downAction = action;
        }

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            _onPointerDown = true;
            if (_downAction != null)
            {
                _downAction();
                _downAction = null;
                gameObject.SetActive(false);
            }
        }

        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
        }

        public IEnumerator WaitOnPointerDown(float second = 0.3f)
        {
            gameObject.SetActive(true);
            _onPointerDown = false;
            // The delay ignores presses made right away. A press that arrives during the delay
            // still ends the wait once the delay is over.
            yield return new WaitForSeconds(second);
            while (!_onPointerDown)
            {
                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
