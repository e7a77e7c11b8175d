/*
 * Singleton that adds to a depth value at a fixed rate until it reaches a configured maximum, and
 * exposes it both raw and as a 0 to 1 Progress fraction. Execution order -100 runs its Awake and
 * Update before scripts with default order, so Instance is set by the time they read it.
 */
using System;
using UnityEngine;

namespace Game._Scripts.DeepSystem
{
    [DefaultExecutionOrder(-100)]
    public class DeepService : MonoBehaviour
    {
        public event Action Reached;
        private static DeepService _instance;
        public static DeepService Instance => _instance;
        
        [SerializeField]
        private float _maxDepth;
        [SerializeField]
        private float _increaseSpeed;

        private float _depth;
        public float Depth => _depth;
        public float Progress => _depth / _maxDepth;

        private bool _enabled = true;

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

        private void Update()
        {
            IncreaseDepth();
        }

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            _enabled = false;
        }

        private void IncreaseDepth()
        {
            if (!_enabled)
                return;
            
            _depth += _increaseSpeed * Time.deltaTime;

            // Depth is clamped, but Reached fires every frame while the service is enabled at the
            // maximum; with speed 2 and maximum 100 it first fires after 50 seconds.
            if (_depth >= _maxDepth)
            {
                _depth = _maxDepth;
                Reached?.Invoke();
            }
        }
        
        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
