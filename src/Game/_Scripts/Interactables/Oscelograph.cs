/*
 * Runs a wave-tuning fault. The event starts with random X and Y tiling values inside their
 * ranges. Holding the four on-screen buttons changes those values each frame, clamped to the
 * ranges and written to the material. When both values are within their tolerances of the targets,
 * the event finishes, releasing the buttons and leaving the view.
 */
using Game._Scripts.DeepSystem;
using UnityEngine;

namespace Game._Scripts.Interactables
{
    public class Oscelograph : CameraInteractable
    {
        [SerializeField] private GameObject _toEnable;
        [SerializeField] private OscelographButton _buttonUp;
        [SerializeField] private OscelographButton _buttonDown;
        [SerializeField] private OscelographButton _buttonLeft;
        [SerializeField] private OscelographButton _buttonRight;
        [SerializeField] private float _speedX;
        [SerializeField] private float _speedY;
       
        [SerializeField] private float _randomXMin;
        [SerializeField] private float _randomXMax;
        [SerializeField] private float _randomYMin;
        [SerializeField] private float _randomYMax;
        
        /// <summary>
        /// Tolerances that set how close each tiling must get to its target to finish.
        /// </summary>
        [SerializeField] private float _clampX;
        [SerializeField] private float _clampY;
        
        /// <summary>
        /// Targets must lie inside the random ranges, because the values are clamped to those
        /// ranges.
        /// </summary>
        [SerializeField] private float _targetX;
        [SerializeField] private float _targetY;

        [SerializeField] private Material _material;
        [SerializeField] private GameObject _sound;

        private float _tilingY;
        private float _tilingX;

        protected override void Awake()
        {
            base.Awake();
            _sound.SetActive(false);
        }

        protected override void OnEventStarted()
        {
            _sound.SetActive(true);
            _tilingX = Random.Range(_randomXMin, _randomXMax);
            _tilingY = Random.Range(_randomYMin, _randomYMax);
            _toEnable.SetActive(true);
        }

        protected override void OnEventFinished()
        {
            _sound.SetActive(false);
            _toEnable.SetActive(false);
            _buttonDown.Disable();
            _buttonUp.Disable();
            _buttonLeft.Disable();
            _buttonRight.Disable();
            Exit();
        }

        protected override void Update()
        {
            base.Update();

            if (!IsActive)
                return;

            if (_buttonUp.IsClicked)
            {
                // The change is proportional to the current value: speed 1, tiling 2, max 4 and a
                // 0.5 s frame lower Y by 0.25. Up lowers Y and down raises it.
                _tilingY -= _speedY * _tilingY / _randomYMax * Time.deltaTime;
            }

            if (_buttonDown.IsClicked)
            {
                _tilingY += _speedY * _tilingY / _randomYMax * Time.deltaTime;
            }

            if (_buttonLeft.IsClicked)
            {
                // Left raises X and right lowers it, scaled the same way.
                _tilingX += _speedX * _tilingX / _randomXMax * Time.deltaTime;
            }

            if (_buttonRight.IsClicked)
            {
                _tilingX -= _speedX * _tilingX / _randomXMax * Time.deltaTime;
            }

            // Clamping keeps both values inside the ranges they were drawn from.
            _tilingY = Mathf.Clamp(_tilingY, _randomYMin, _randomYMax);
            _tilingX = Mathf.Clamp(_tilingX, _randomXMin, _randomXMax);

            _material.SetFloat("_TilingY", _tilingY);
            _material.SetFloat("_TilingX", _tilingX);

            // Both axes must be within tolerance in the same frame for the event to finish.
            if (Mathf.Abs(_tilingY - _targetY) < _clampY && Mathf.Abs(_tilingX - _targetX) < _clampX)
            {
                FinishEvent();
            }
        }
    }
}
