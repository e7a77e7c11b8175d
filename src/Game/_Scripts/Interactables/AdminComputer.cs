/*
 * Runs a password terminal as a camera-view fault. When the event starts it opens the terminal UI,
 * clears the input and turns off the deep, camera-shake and ambient systems. Entering the stored
 * password finishes the event, turns those systems back on and leaves the view. A key sound plays
 * only when the text grows, and a wrong password clears the field, refocuses it and plays a denial
 * sound.
 */
using Game._Scripts.CameraShakeSystem;
using Game._Scripts.DeepSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game._Scripts.Interactables
{
    public class AdminComputer : CameraInteractable
    {
        [SerializeField] private string _password;
        [SerializeField] private GameObject _toEnable;
        [SerializeField] private GameObject _toDisable;
        [SerializeField] private TMP_InputField _inputField;
        [SerializeField] private Button _applyButton;
        
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _deniedSound;
        [SerializeField] private AudioClip _applySound;
        [SerializeField] private AudioClip _buttonSound;
        [SerializeField] private AudioClip _stopEngineSound;
        /// <summary>
        /// Text length at the previous change, kept so that only growth plays the key sound.
        /// </summary>
        private int _endLength;


        protected override void Start()
        {
            base.Start();
            _toEnable.SetActive(false);
            _applyButton.onClick.AddListener(ApplyPassword);
            _inputField.onValueChanged.AddListener(_ => OnInputFieldValueChanged());
            _inputField.onSubmit.AddListener(_ => ApplyPassword());
        }

        private void OnInputFieldValueChanged()
        {
            // Going from "ab" to "abc" plays the key sound, while deleting or clearing to "" is
            // silent but still stores the new length.
            if (_inputField.text.Length > _endLength)
            {
                _audioSource.PlayOneShot(_buttonSound);
            }
            
            _endLength = _inputField.text.Length;
        }

        protected override void OnEventStarted()
        {
            _audioSource.PlayOneShot(_stopEngineSound);
            _toEnable.SetActive(true);
            _toDisable?.SetActive(false);
            // Each event starts with an empty field, and clearing it also resets _endLength
            // through the change callback.
            _inputField.text = "";
            DeepService.Instance.Disable();
            CameraShaker.Instance.Disable();
            CameraShaker.Instance.Shake();
            EarthAmbient.Disable();
        }

        protected override void OnEventFinished()
        {
            _toEnable.SetActive(false);
            _toDisable?.SetActive(true);
            _audioSource.PlayOneShot(_applySound);
            DeepService.Instance.Enable();
            CameraShaker.Instance.Enable();
            EarthAmbient.Enable();
        }

        private void ApplyPassword()
        {
            if (_inputField.text == _password)
            {
                // FinishEvent runs before Exit, so the systems are restored before control returns
                // to the player.
                FinishEvent();
                Exit();
            }
            else
            {
                _inputField.text = "";
                // Refocusing lets the player retype at once without clicking the field.
                _inputField.ActivateInputField();
                _audioSource.PlayOneShot(_deniedSound);
            }
        }

        protected override void Exit()
        {
            // Clearing the UI selection stops the input field from keeping keyboard focus after
            // the player leaves the view.
            EventSystem.current.SetSelectedGameObject(null);
            base.Exit();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _applyButton.onClick.RemoveListener(ApplyPassword);
        }
    }
}
