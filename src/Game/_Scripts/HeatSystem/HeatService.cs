/*
 * Singleton temperature model. While enabled, temperature rises each frame at a base speed scaled
 * by the product of multipliers registered per GameObject, and Decrease lowers it by a positive
 * amount. Fired is raised whenever temperature exceeds the maximum. Execution order -100 makes
 * Instance ready before scripts with default order use it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game._Scripts.HeatSystem
{
    [DefaultExecutionOrder(-100)]
    public class HeatService : MonoBehaviour
    {
        private static HeatService _instance;
        public static HeatService Instance => _instance;

        public event Action Fired;
        
        [SerializeField]
        private float _startTemperature;
        [SerializeField]
        private float _increaseSpeed;
        [SerializeField]
        private float _maxTemperature;

        private float _temperature;
        public float Temperature => _temperature;
        public float MaxTemperature => _maxTemperature;

        /// <summary>
        /// Keyed by sender, so each object adds at most one factor and can withdraw it.
        /// </summary>
        private readonly Dictionary<GameObject, float> _multipliers = new ();
        private bool _enabled = true;
        public bool Enabled => _enabled;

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
        
        private void Start()
        {
            _temperature = _startTemperature;
        }

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
        }

        private void Update()
        {
            Heat();
        }

        private void Heat()
        {
            if (!_enabled)
                return;
            
            // Starting at 1 leaves an empty set neutral; factors 2 and 0.5 also combine to 1.
            var combinedMultiplier = 1f;

            foreach (var multiplier in _multipliers.Values)
            {
                combinedMultiplier *= multiplier;
            }

            _temperature += _increaseSpeed * combinedMultiplier * Time.deltaTime;
            
            // Nothing clamps or resets here: Fired repeats every enabled frame until temperature
            // is back at or below the maximum.
            if (_temperature > _maxTemperature)
            {
                Fired?.Invoke();
            }
        }

        public void AddMultiplier(GameObject sender, float multiplier)
        {
            // A second call from the same sender keeps the first value; remove it before setting a
            // new one.
            _multipliers.TryAdd(sender, multiplier);
        }

        public void RemoveMultiplier(GameObject sender)
        {
            _multipliers.Remove(sender);
        }

        public void Decrease(float amount)
        {
            // Zero and negative amounts are ignored, and nothing keeps temperature from going
            // below its start.
            if (amount <= 0)
                return;

            _temperature -= amount;
        }
        
        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
