/*
 * Drives the game's menu, play, win and lose states from one scene. Start puts the heat, shake,
 * depth, HUD and player systems into a paused menu state and wires the play button, the heat
 * service's Fired event to the lose handler, the depth service's Reached event to the win handler,
 * and both retry buttons. OnGameStart switches those systems on. OnWin and OnLose each play a
 * clip, free the cursor, show their panel and switch the same systems back off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Game._Scripts.HeatSystem;
using Game._Scripts.CameraShakeSystem;
using Game._Scripts.DeepSystem;
using Audio;

/// <summary>
/// The later execution order lets this Start run after scripts at the default order such as
/// PlayerController, so the player's input actions already exist when Disable is called, and the
/// cursor lock set in the player's Start is undone here.
/// </summary>
[DefaultExecutionOrder(100)]
public class Boot : MonoBehaviour
{
    [SerializeField] private GameObject _toDisable;
    [SerializeField] private PlayerController _playerController;
    [SerializeField] private Button _playButton;
    [SerializeField] private GameObject _loosePanel;
    [SerializeField] private GameObject _winPanel;
    [SerializeField] private GameObject _terminal;
    [SerializeField] private Button _againButton1;
    [SerializeField] private Button _againButton2;
    [SerializeField] private AudioClip _audioWin;
    [SerializeField] private AudioClip _audioLose;

    private void Start()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        _terminal.SetActive(false);

        HeatService.Instance.Disable();
        CameraShaker.Instance.Disable();
        DeepService.Instance.Disable();
        Hud.Instance.Disable();
        _playerController.Disable();

        _playButton.onClick.AddListener(OnGameStart);
        HeatService.Instance.Fired += OnLose;
        DeepService.Instance.Reached += OnWin;

        // Both retry buttons reload the active scene by its build index, which rebuilds every
        // scene object and its state from scratch.
        _againButton1.onClick.AddListener(() => { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
        _againButton2.onClick.AddListener(() => { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
    }

    private void OnGameStart()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        HeatService.Instance.Enable();
        CameraShaker.Instance.Enable();
        DeepService.Instance.Enable();
        Hud.Instance.Enable();
        _playerController.Enable();

        _toDisable.SetActive(false);
        _terminal.SetActive(true);
    }

    private void OnLose()
    {
        AudioManager.Instance.PlaySfx(_audioLose, 1f);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        _terminal.SetActive(false);

        _loosePanel.SetActive(true);
        _playerController.Disable();

        HeatService.Instance.Disable();
        CameraShaker.Instance.Disable();
        DeepService.Instance.Disable();
        Hud.Instance.Disable();
    }

    private void OnWin()
    {
        AudioManager.Instance.PlaySfx(_audioWin, 1f);
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        _terminal.SetActive(false);

        _winPanel.SetActive(true);
        _playerController.Disable();

        HeatService.Instance.Disable();
        CameraShaker.Instance.Disable();
        DeepService.Instance.Disable();
        Hud.Instance.Disable();
    }
}
