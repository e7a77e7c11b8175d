/*
 * Models a random malfunction that is polled through Tick. While heat is enabled, an inactive
 * event rolls every _timeToCheck seconds against a curve sampled at depth progress. Starting the
 * event registers a heat multiplier under the sender and raises both events. Fix clears the event,
 * removes the multiplier, lowers the temperature and restarts the wait.
 */
using System;
using Game._Scripts.DeepSystem;
using Game._Scripts.HeatSystem;
using UnityEngine;

[Serializable]
public class HappenEvent
{
    public static event Action GlobalHappenEvent;
    public event Action OnEvent;
    public bool IsActive => _eventWorking;

    private AnimationCurve _curve;
    private bool _eventWorking;
    private GameObject _sender;
    private float _multiplier;
    private float _nextTickTime;
    private float _timeToCheck;
    private float _decreaseTemperature;

    public HappenEvent(GameObject sender, float multiplier, AnimationCurve curve, float timeToCheck, float decreaseTemperature)
    {
        _sender = sender;
        _multiplier = multiplier;
        _curve = curve;
        _timeToCheck = timeToCheck;
        _decreaseTemperature = decreaseTemperature;
    }

    public void Tick()
    {
        if (!HeatService.Instance.Enabled)
        {
            return;
        }

        // _nextTickTime starts at zero, so the first enabled Tick checks at once. Later checks
        // stay spaced out even while the event is running.
        if (Time.time < _nextTickTime)
        {
            return;
        }

        if (!_eventWorking)
        {
            // The curve value is the chance per check. A value of 0.25 starts the event on about
            // one check in four, and 1 or more always does.
            float value = _curve.Evaluate(DeepService.Instance.Progress);

            if (UnityEngine.Random.value <= value)
            {
                StartEvent();
            }
        }
        _nextTickTime = Time.time + _timeToCheck;
    }

    private void StartEvent()
    {
        _eventWorking = true;
        HeatService.Instance.AddMultiplier(_sender, _multiplier);

        GlobalHappenEvent?.Invoke();
        OnEvent?.Invoke();
    }

    public void Fix()
    {
        _eventWorking = false;
        _nextTickTime = Time.time + _timeToCheck;
        HeatService.Instance.RemoveMultiplier(_sender);
        HeatService.Instance.Decrease(_decreaseTemperature);
    }
}
