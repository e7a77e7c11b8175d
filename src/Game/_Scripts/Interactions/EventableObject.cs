/*
 * Base for fault machines. Awake builds a HappenEvent from the inspector settings, Update ticks it
 * every frame, and its OnEvent calls OnEventStarted. FinishEvent fixes an active event and calls
 * OnEventFinished. Subclasses that override Awake, Start, Update or OnDestroy must call base, or
 * the event is never built, subscribed, ticked or unsubscribed.
 */
using Game._Scripts.HeatSystem;
using UnityEngine;

namespace Game._Scripts.Interactions
{
    public abstract class EventableObject : MonoBehaviour, IInteractable
    {
        [SerializeField] private float _timeToCheck = 1f;
        /// <summary>
        /// The inspector enforces a minimum of 1.
        /// </summary>
        [SerializeField] [Min(1f)] private float _multiplier;
        [SerializeField] private AnimationCurve _chances;
        [SerializeField] private HappenEvent _happenEvent;
        [SerializeField] private float _decreaseTemperature;

        /// <summary>
        /// Mirrors whether the HappenEvent reports an active fault.
        /// </summary>
        public bool IsActive => _happenEvent.IsActive;


        private void Initialize(GameObject sender, float multiplier, AnimationCurve curve, float timeToCheck,
            float decreaseTemperature)
        {
            _happenEvent = new HappenEvent(sender, multiplier, curve, timeToCheck, decreaseTemperature);
            // Every instance subscribes, so one Fired finishes every active event.
            HeatService.Instance.Fired += FinishEvent;
        }

        protected virtual void Awake()
        {
            Initialize(gameObject, _multiplier, _chances, _timeToCheck, _decreaseTemperature);
        }

        protected virtual void Start()
        {
            // Subscribed in Start, after Awake has built the event.
            _happenEvent.OnEvent += OnEventStarted;
        }

        protected virtual void Update()
        {
            _happenEvent.Tick();
        }

        public virtual bool StartInteract()
        {
            return true;
        }

        public virtual bool StopInteract()
        {
            return true;
        }

        public virtual bool UpdateInteraction()
        {
            return true;
        }


        protected void FinishEvent()
        {
            // Only an active fault is finished, so a working machine neither lowers the heat nor
            // plays its fix.
            if (!IsActive)
                return;

            // The event is fixed before the subclass reacts in OnEventFinished.
            _happenEvent.Fix();
            OnEventFinished();
        }

        protected abstract void OnEventStarted();
        protected abstract void OnEventFinished();

        protected virtual void OnDestroy()
        {
            _happenEvent.OnEvent -= OnEventStarted;
        }
    }
}
