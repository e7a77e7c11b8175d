/*
 * Interaction contract: start, stop and update each return a bool.
 */
using UnityEngine;

namespace Game._Scripts.Interactions
{
    public interface IInteractable
    {
        bool StartInteract();
        bool StopInteract();
        bool UpdateInteraction();
        bool IsActive { get; }
    }
}
