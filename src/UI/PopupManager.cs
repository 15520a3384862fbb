/*
 * Keeps at most one popup open behind a shared Background. Showing the popup already open closes
 * it; showing another closes the current one first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class PopupManager : MonoBehaviour
    {
        public GameObject Background;
            
        /// <summary>
        /// Holds zero or one popup; a capacity of 1 matches that limit.
        /// </summary>
        private Stack<GameObject> _stack;

        private void Awake()
        {
            _stack = new Stack<GameObject>(1);
        }

        public void ShowPopUp(GameObject popup)
        {
            if (_stack.Count == 1)
            {
                if (_stack.Peek() == popup)
                {
                    HidePopUp();
                    return;
                }

                HidePopUp();
            }
            _stack.Push(popup);
            Background.SetActive(true);
            popup.SetActive(true);
        }

        public void HidePopUp()
        {
            Background.SetActive(false);
            // Pop throws on an empty stack, so HidePopUp needs a popup to be open.
            _stack.Pop().SetActive(false);
            _stack.Clear();
        }
    }
}
