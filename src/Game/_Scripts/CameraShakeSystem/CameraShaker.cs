/*
 * Sets the gains of a list of Cinemachine Perlin noise components. Each frame it applies a
 * baseline shake that grows with DeepService progress, and Shake plays a two-second burst that
 * overrides it. The _shaking flag passes control between the burst coroutine and Update. The
 * _enabled flag decides whether the baseline runs and whether gains are zeroed when a burst ends.
 * While it is enabled, DeepService.Instance must exist.
 */
using System.Collections;
using System.Collections.Generic;
using Game._Scripts.DeepSystem;
using Unity.Cinemachine;
using UnityEngine;

namespace Game._Scripts.CameraShakeSystem
{
    public class CameraShaker : MonoBehaviour
    {
        private static CameraShaker _instance;
        public static CameraShaker Instance => _instance;
        
        [SerializeField]
        private float _startFreqValue = 1;
        [SerializeField]
        private float _freqMultiplier = 30;
        [SerializeField]
        private float _startAmplitudeValue = 0.2f;
        [SerializeField]
        private float _amplitudeMultiplier = 2f;
        
        [SerializeField]
        private List<CinemachineBasicMultiChannelPerlin> _shake;

        private bool _enabled = true;
        private bool _shaking;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public void Shake()
        {
            // Cancelling first means a repeated call restarts the decay from 20 instead of running
            // two bursts.
            StopAllCoroutines();
            StartCoroutine(StartShake());
        }

        private IEnumerator StartShake()
        {
            // While shaking, Update does not overwrite the burst's gains.
            _shaking = true;
            _shake.ForEach(s => s.AmplitudeGain = 20);
            _shake.ForEach(s => s.FrequencyGain = 20);
            var t = 0f;
            while (t < 2)
            {
                // Linear decay over two seconds: at t = 0.5 both gains are 15, nearing 0 as t
                // nears 2.
                _shake.ForEach(s => s.AmplitudeGain = 20f - t * 10);
                _shake.ForEach(s => s.FrequencyGain = 20f - t * 10);
                
                t += Time.deltaTime;
                yield return null;
            }
            // Baseline shaking resumes if enabled; otherwise the gains end at zero.
            _shaking = false;
            // The last burst frame leaves gains slightly above zero, so a disabled shaker zeroes
            // them again here.
            if (!_enabled)
                Disable();
        }
        
        private void Update()
        {
            if (!_enabled || _shaking)
                return;
            
            // With default values and progress 0.5: frequency 1 + 0.5 × 30 = 16, amplitude 0.2 +
            // 0.5 × 2 = 1.2.
            _shake.ForEach(s => s.FrequencyGain = _startFreqValue + DeepService.Instance.Progress * _freqMultiplier);
            _shake.ForEach(s => s.AmplitudeGain = _startAmplitudeValue + DeepService.Instance.Progress * _amplitudeMultiplier);
        }

        public void Enable()
        {
            // Gains are not set here; Update restores the baseline on the next frame unless a
            // burst is running.
            _enabled = true;
        }

        public void Disable()
        {
            // Zeroing during a burst is overwritten by the coroutine and then repeated when the
            // burst ends.
            _shake.ForEach(s => s.FrequencyGain = 0);
            _shake.ForEach(s => s.AmplitudeGain = 0);
            _enabled = false;
        }
        
        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
