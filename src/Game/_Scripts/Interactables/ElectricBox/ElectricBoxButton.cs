/*
 * Keypad key that passes its configured symbol to Clicked on an EventSystem click, then plays the
 * ClickAnimation state on an Animator expected on the same GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game._Scripts.Interactables.ElectricBox
{
    public class ElectricBoxButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private string _symbol;

        private Animator _animator;

        public event Action<string> Clicked;
        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            Clicked?.Invoke(_symbol);
            _animator.Play("ClickAnimation");
        }
    }
}
