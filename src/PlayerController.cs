/*
 * Moves a character controller from the Player input map along the camera's flattened heading, and
 * tunes look sensitivity on the child Cinemachine input axis controller. Awake caches components
 * and default sensitivities. Start applies sensitivity, creates and enables the input actions, and
 * hands them to the interaction component. Enable and Disable toggle movement input and camera
 * look together.
 */
using Game._Scripts.Player;
using UnityEngine;
using Unity.Cinemachine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private float _currentSpeed;
    [SerializeField] private float _defaultXSensitivity = 1f;
    [SerializeField] private float _defaultYSensitivity = 1f;
    [SerializeField] private PlayerInteractions _playerInteractions;

    private float _currentXSensitivity;
    private float _currentYSensitivity;
    private CharacterController _characterController;
    private CinemachineCamera _cinCam;
    private CinemachineInputAxisController _inputAxisController;
    private PlayerInputActions _playerInputActions;

    private void Awake()
    {
        _characterController = GetComponent<CharacterController>();
        _cinCam = GetComponentInChildren<CinemachineCamera>();
        _inputAxisController = GetComponentInChildren<CinemachineInputAxisController>();

        _currentXSensitivity = _defaultXSensitivity;
        _currentYSensitivity = _defaultYSensitivity;
    }

    private void Start()
    {
        ApplySensitivity();

        // The actions are created here rather than in Awake, so Enable needs Start to have run
        // first. Disable tolerates the null through its null-conditional call.
        _playerInputActions = new PlayerInputActions();
        _playerInputActions.Player.Enable();

        _playerInteractions.Initialize(_playerInputActions);

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    [ContextMenu("Enable")]
    public void Enable()
    {
        _playerInputActions.Player.Enable();
        _inputAxisController.enabled = true;
    }

    [ContextMenu("Disable")]
    public void Disable()
    {
        _playerInputActions?.Player.Disable();
        _inputAxisController.enabled = false;
    }

    private void OnDestroy()
    {
        // Disabled actions no longer call back into the destroyed player.
        _playerInputActions?.Player.Disable();
    }

    private void Update()
    {
        Move();
    }

    private void Move()
    {
        Vector2 inputVec = _playerInputActions.Player.Move.ReadValue<Vector2>();

        // Input x and y scale the flattened right and forward vectors. Multiplying by deltaTime
        // makes _currentSpeed a distance per second.
        Vector3 moveVec = (GetForward() * inputVec.y + GetRight() * inputVec.x) * Time.deltaTime * _currentSpeed;
        _characterController.Move(moveVec);
    }

    private Vector3 GetForward()
    {
        Vector3 camForw = _cinCam.transform.forward;
        // Dropping y keeps movement horizontal: a camera looking down along (0, -0.5, 0.866)
        // yields forward (0, 0, 1) after normalizing.
        camForw.y = 0;
        return camForw.normalized;
    }

    private Vector3 GetRight()
    {
        Vector3 camRight = _cinCam.transform.right;
        camRight.y = 0;
        return camRight.normalized;
    }

    public void SetSensitivity(float xSensitivity, float ySensitivity)
    {
        // Sensitivity is clamped to the range 0.1 to 50, so a request of 0 becomes 0.1 and a
        // request of 80 becomes 50.
        _currentXSensitivity = Mathf.Clamp(xSensitivity, 0.1f, 50f);
        _currentYSensitivity = Mathf.Clamp(ySensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void SetXSensitivity(float xSensitivity)
    {
        _currentXSensitivity = Mathf.Clamp(xSensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void SetYSensitivity(float ySensitivity)
    {
        _currentYSensitivity = Mathf.Clamp(ySensitivity, 0.1f, 50f);
        ApplySensitivity();
    }

    public void ResetSensitivity()
    {
        _currentXSensitivity = _defaultXSensitivity;
        _currentYSensitivity = _defaultYSensitivity;
        ApplySensitivity();
    }

    private void ApplySensitivity()
    {
        // Returns when no axis controller was found among the children, leaving all gains
        // unchanged.
        if (_inputAxisController == null)
            return;

        var controllers = _inputAxisController.Controllers;

        foreach (var controller in controllers)
        {
            // Axes are matched by name. Names containing X or Pan take the horizontal gain, names
            // containing Y or Tilt take the vertical gain negated, which inverts vertical look,
            // and other axes keep their gain.
            if (controller.Name.Contains("X") || controller.Name.Contains("Pan"))
            {
                controller.Input.Gain = _currentXSensitivity;
            }
            else if (controller.Name.Contains("Y") || controller.Name.Contains("Tilt"))
            {
                controller.Input.Gain = -_currentYSensitivity;
            }
        }
    }
}
