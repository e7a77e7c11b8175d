using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions: the Player map, with Move on W, A, S, D as a 2D vector and Interact
/// on E.
/// </summary>
public class PlayerInputActions
{
    public PlayerActions Player { get; } = new PlayerActions();

    public class PlayerActions
    {
        public InputAction Move { get; } = new InputAction("Move", InputActionType.Value);
        public InputAction Interact { get; } = new InputAction("Interact", InputActionType.Button, "<Keyboard>/e");

        public PlayerActions()
        {
            Move.AddCompositeBinding("2DVector")
                .With("Up", "<Keyboard>/w")
                .With("Down", "<Keyboard>/s")
                .With("Left", "<Keyboard>/a")
                .With("Right", "<Keyboard>/d");
        }

        public void Enable()
        {
            Move.Enable();
            Interact.Enable();
        }

        public void Disable()
        {
            Move.Disable();
            Interact.Disable();
        }
    }
}
