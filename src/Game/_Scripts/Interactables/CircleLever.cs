/*
 * Runs a valve-wheel fault. While the event runs, particles and noise pipes are on, and holding
 * interact turns the wheel each frame with its sound on. Once the accumulated rotation reaches a
 * full turn the event finishes, and the sound, pipes and particles turn off again.
 */
using System.Collections.Generic;
using Game._Scripts.Interactions;
using UnityEngine;

namespace Game._Scripts.Interactables
{
    public class CircleLever : EventableObject
    {
        [SerializeField] private GameObject _leverParticles;
        [SerializeField] private GameObject _circleLever;
        [SerializeField] private float _rotationSpeed;
        [SerializeField] private List<GameObject> _noisePipes;
        [SerializeField] private GameObject _soundCircleLever;

        /// <summary>
        /// Degrees turned toward the next full turn. It is kept across releases, so partial
        /// progress is not lost.
        /// </summary>
        private float _totalAngle;


        protected override void Awake()
        {
            base.Awake();
            _leverParticles.SetActive(false);
            ActiveNoisePipes(false);
            _soundCircleLever.SetActive(false);
        }

        protected override void OnEventStarted()
        {
            PlayParticles();
            ActiveNoisePipes(true);
        }

        protected override void OnEventFinished()
        {
            _soundCircleLever.SetActive(false);
            ActiveNoisePipes(false);
            StopParticles();
        }

        public override bool UpdateInteraction()
        {
            if (!IsActive)
                return false;

            _soundCircleLever.SetActive(true);
            TwistCircleLever();
            return true;
        }

        private void TwistCircleLever()
        {
            // The negative speed turns the wheel one fixed way around world Y, by an amount scaled
            // by frame time.
            var delta = -_rotationSpeed * Time.deltaTime;
            _circleLever.transform.Rotate(0, delta, 0, Space.World);


            // At a speed of 90 per second, four seconds of holding reach 360 and finish the event.
            _totalAngle += Mathf.Abs(delta);
            if (_totalAngle >= 360f)
            {
                FinishEvent();
                // Reset after finishing, so the next event needs a fresh full turn.
                _totalAngle = 0;
            }
        }

        public override bool StopInteract()
        {
            // The wheel sound stops as soon as the player lets go, even partway through a turn.
            _soundCircleLever.SetActive(false);
            return base.StopInteract();
        }

        private void PlayParticles()
        {
            _leverParticles.SetActive(true);
        }

        private void StopParticles()
        {
            _leverParticles.SetActive(false);
        }

        private void ActiveNoisePipes(bool active)
        {
            foreach (var pipe in _noisePipes)
            {
                pipe.SetActive(active);
            }
        }
    }
}
