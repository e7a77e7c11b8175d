/*
 * A logging interactable for checking the event lifecycle. It logs event start and finish and each
 * press and release, and releasing interact calls FinishEvent.
 */
using Game._Scripts.Interactions;
using UnityEngine;

namespace Game._Scripts.Interactables
{
    public class TestInteractable : EventableObject
    {
        protected override void OnEventStarted()
        {
            Debug.Log("OnEventStarted");
        }

        protected override void OnEventFinished()
        {
            Debug.Log("OnEventFinished");
        }

        public override bool StartInteract()
        {
            Debug.Log("Starting interact");
            // Unlike the camera interactables, this accepts the press even with no active event.
            return true;
        }

        /// <summary>
        /// Releasing interact finishes the event if one is active.
        /// </summary>
        public override bool StopInteract()
        {
            Debug.Log("Stopping interact");
            FinishEvent();
            return true;
        }
    }
}
