/*
 * A radio that toggles playback on each press, stopping if it is playing and starting otherwise.
 * It is always active and ignores holding and release.
 */
using Game._Scripts.Interactions;
using UnityEngine;

namespace Game._Scripts.Interactables
{
    public class Radio : MonoBehaviour, IInteractable
    {
        [SerializeField] private AudioSource _audioSource;

        public bool StartInteract()
        {
            if (_audioSource.isPlaying)
            {
                _audioSource.Stop();
            }
            else
            {
                _audioSource.Play();
            }

            return true;
        }

        public bool StopInteract()
        {
            return true;
        }

        public bool UpdateInteraction()
        {
            return true;
        }

        public bool IsActive => true;
    }
}
