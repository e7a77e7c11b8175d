/*
 * Base for interactables that take over the view. A press opens a dedicated Cinemachine camera,
 * disables the player controller and HUD and frees the cursor, but only while a fault is active.
 * Escape, or a subclass calling Exit, undoes each of those steps.
 */
using Game._Scripts.Interactions;
using Unity.Cinemachine;
using UnityEngine;

namespace Game._Scripts.Interactables
{
    public abstract class CameraInteractable : EventableObject
    {
        [SerializeField] private CinemachineCamera _camera;
        [SerializeField] private PlayerController _playerController;

        public override bool StartInteract()
        {
            // With no active fault the press is refused and the player keeps control.
            if (!IsActive)
                return false;

            _playerController.Disable();
            _camera.gameObject.SetActive(true);
            Hud.Instance.Disable();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

            return true;
        }

        protected override void Update()
        {
            base.Update();
            if (!IsActive)
                return;

            // Escape leaves the view only while the fault is still active.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Exit();
            }
        }

        protected virtual void Exit()
        {
            Hud.Instance.Enable();
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            _playerController.Enable();
            _camera.gameObject.SetActive(false);
        }
    }
}
