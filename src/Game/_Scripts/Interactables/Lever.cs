/*
 * Runs a pull-lever fault. When the event starts, the arrow animation rises, steam comes from the
 * pipe and particles play. One press while the fault is active finishes the event, drops the
 * arrow, stops the particles and steam, plays the lowered lever animation and plays the lever
 * sound.
 */
using UnityEngine;
using Game._Scripts.Interactions;

namespace Game._Scripts.Interactables
{
    public class Lever : EventableObject
    {
        /// <summary>
        /// Animator layer and normalized start time used when playing the "LeverAnimation" state.
        /// </summary>
        [SerializeField] private int _layerLoweredLeverAnimation;
        [SerializeField] private float _normilizedTimeLoweredLeverAnimation;
        [SerializeField] private GameObject _leverParticles;
        [SerializeField] private GameObject _steamFromPipe;
        [SerializeField] private GameObject _objectSoundLever;
        [SerializeField] private GameObject _pressureRelief;
        [SerializeField] private Animator _arrowAnimtor;

        private Animator _animator;


        protected override void Awake()
        {
            base.Awake();
            _steamFromPipe.SetActive(false);
            _animator = GetComponent<Animator>();
            _leverParticles.SetActive(false);
        }

        protected override void OnEventStarted()
        {
            _arrowAnimtor.Play("ArrowUp");
            _steamFromPipe.SetActive(true);
            PlayParticles();
        }

        protected override void OnEventFinished()
        {
            _arrowAnimtor.Play("ArrowDown");
            StopParticles();
        }

        public override bool StartInteract()
        {
            // A press outside an active fault does nothing, so the lever only moves while the
            // fault is live.
            if (!IsActive)
                return false;
            // Finishing first runs OnEventFinished, and the lever visuals and sound follow.
            FinishEvent();
            LoweredLever();
            return true;
        }

        private void LoweredLever()
        {
            _steamFromPipe.SetActive(false);
            PlayLoweredAnimation();
            _objectSoundLever.GetComponent<AudioSource>().Play();
        }

        private void PlayLoweredAnimation()
        {
            // Without an Animator on this object the animation is skipped, but the sound still
            // plays.
            if (_animator != null)
                _animator.Play("LeverAnimation", _layerLoweredLeverAnimation, _normilizedTimeLoweredLeverAnimation);
        }

        private void PlayParticles()
        {
            _leverParticles.SetActive(true);
        }

        private void StopParticles()
        {
            _leverParticles.SetActive(false);
        }
    }
}
