/*
 * A hold button for the oscilloscope. IsClicked is true from pointer down to pointer up, with a
 * sound and an animation on each change. Disable releases a held button silently, so a finished
 * event does not leave it pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game._Scripts.Interactables
{
    public class OscelographButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool IsClicked { get; private set; }

        private Animator _animator;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _audioDown;
        [SerializeField] private AudioClip _audioUp;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void Disable()
        {
            // Only a pressed button is reset, so a released one keeps its current animation.
            if (IsClicked)
            {
                IsClicked = false;
                _animator.Play("OscelographButtonUp");
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _audioSource.PlayOneShot(_audioDown);
            IsClicked = true;
            _animator.Play("OscelographButtonDown");
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _audioSource.PlayOneShot(_audioUp);
            IsClicked = false;
            _animator.Play("OscelographButtonUp");
        }
    }
}
