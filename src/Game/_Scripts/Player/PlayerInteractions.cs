/*
 * Finds what the player is aiming at and sends the interact action to it. Each frame a ray from
 * this transform picks a target on the Interactable layer and switches the aim icon. Press, hold
 * and release are passed to that target's StartInteract, UpdateInteraction and StopInteract. A
 * release, or losing or changing the target, sends StopInteract only to a target that was pressed,
 * then clears it.
 */
using Game._Scripts.Interactions;
using UnityEngine;
using UnityEngine.UI;

namespace Game._Scripts.Player
{
    public class PlayerInteractions : MonoBehaviour
    {
        [SerializeField] private Image _aimImage;
        [SerializeField] private Image _defaultImage;

        [SerializeField] private float _interactionDistance;
        private IInteractable _interactable;

        private PlayerInputActions _playerInputActions;
        /// <summary>
        /// True from a press reaching a target until its stop, so stops and holds reach only that
        /// target.
        /// </summary>
        private bool _startInteract;


        public void Initialize(PlayerInputActions playerInputActions)
        {
            _playerInputActions = playerInputActions;
            // Initialize must run before Update, which reads the action's inProgress.
            _playerInputActions.Player.Interact.started += _ => StartInteract();
            _playerInputActions.Player.Interact.canceled += _ => StopInteract();
        }

        private void StartInteract()
        {
            // A press aimed at nothing is dropped and the flag stays false.
            if (_interactable is null)
                return;

            _startInteract = true;
            _interactable.StartInteract();
        }

        private void StopInteract()
        {
            if (_interactable is null || !_startInteract)
            {
                // The target is cleared even when it never received a press.
                _interactable = null;
                return;
            }

            _startInteract = false;
            _interactable.StopInteract();
            _interactable = null;
        }


        private void Update()
        {
            // FindInteractable runs first so a hold reaches only what is aimed at this frame;
            // losing or changing the target calls StopInteract and clears it.
            FindInteractable();
            UpdateInteraction();
        }


        private void UpdateInteraction()
        {
            // A hold reaches only a target that got StartInteract.
            if (_playerInputActions.Player.Interact.inProgress && _startInteract)
            {
                _interactable?.UpdateInteraction();
            }
        }


        private void FindInteractable()
        {
            ShowAimImage(false);
            if (Physics.Raycast(new Ray(transform.position, transform.forward),
                    out var hit, _interactionDistance, LayerMask.GetMask("Interactable")))
            {
                // Holding on lever A and then aiming at lever B sends A StopInteract and makes B
                // the target without a press, so holding does nothing to B until a new press.
                if (hit.transform.TryGetComponent(out IInteractable interactable))
                {
                    // A new target stops the interaction with the old one.
                    if (interactable != _interactable)
                        StopInteract();
                    _interactable = interactable;
                    // The aim icon shows only for a target with an active fault, though inactive
                    // ones are still targeted.
                    if (interactable.IsActive)
                    {
                        ShowAimImage(true);
                    }
                }
                else
                {
                    StopInteract();
                }
            }
            else
            {
                // When nothing is within range, the target is cleared every frame.
                StopInteract();
            }
        }

        private void ShowAimImage(bool active)
        {
            _aimImage.gameObject.SetActive(active);
            _defaultImage.gameObject.SetActive(!active);
        }
    }
}
