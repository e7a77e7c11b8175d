/*
 * Password-entry puzzle built on CameraInteractable. When its event starts, it picks a random
 * password from a list, shows it, and turns on sparks and sound. During an interaction, keypad
 * buttons append symbols and a backspace button removes the last one. The exact password finishes
 * the event and exits, while a wrong entry of full length plays an error sound and clears the
 * input. Button handlers are attached in StartInteract and removed in Exit, so input is read only
 * between them.
 */
using System;
using System.Collections.Generic;
using Game._Scripts.HeatSystem;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game._Scripts.Interactables.ElectricBox
{
    public class ElectricBox : CameraInteractable
    {
        [SerializeField]
        private List<ElectricBoxButton> _buttons;
        [SerializeField]
        private ElectricBoxButton _backspaceButton;
        [SerializeField]
        private List<string> _availablePasswords;

        [SerializeField]
        private TMP_Text _enteredText;
        [SerializeField]
        private TMP_Text _targetPassword;
        
        [SerializeField]
        private GameObject _toEnable; 
        [SerializeField]
        private GameObject _toDisable; 
        
        [SerializeField]
        private GameObject _soundClicked;
        [SerializeField]
        private GameObject _soundError;
        [SerializeField]
        private GameObject _soundSuccess;
        [SerializeField]
        private GameObject _soundElBox;

        [SerializeField]
        private GameObject _sparks;

        private string _enteredPassword;
        private string _password;

        private AudioSource _audioSourceClick;
        protected override void Start()
        {
            _audioSourceClick = _soundClicked.GetComponent<AudioSource>();
            _sparks.SetActive(false);
            _soundElBox.SetActive(false);
            base.Start();
            _toEnable.SetActive(false);
        }

        public override bool StartInteract()
        {
            // Handlers attach only when the base class accepts the interaction.
            if (!base.StartInteract())
                return false;

            _buttons.ForEach(b => b.Clicked += OnButtonClicked);
            _backspaceButton.Clicked += OnBackspaceButtonClicked;
            _toDisable.SetActive(false);
            return true;
        }
        
        private void OnBackspaceButtonClicked(string symbol)
        {
            _audioSourceClick.Play();
            // Backspace on empty input only plays the click and redraws the text.
            if (_enteredPassword.Length > 0)
            {
                _enteredPassword = _enteredPassword.Remove(_enteredPassword.Length - 1);
            }
            
            _enteredText.text = _enteredPassword;
        }
        
        private void OnButtonClicked(string symbol)
        {
            _audioSourceClick.Play();
            _enteredPassword += symbol;

            // Only the whole entry is compared: with password 123, typing 1, 2, 4 is not rejected
            // until 124 reaches length 3, then it is cleared with the error sound.
            if (_enteredPassword == _password)
            {
                FinishEvent();
                Exit();
            } 
            else if (_enteredPassword.Length >= _password.Length)
            {
                _soundError.GetComponent<AudioSource>().Play();
                _enteredPassword = "";
            }
            
            _enteredText.text = _enteredPassword;
        }

        protected override void Exit()
        {
            base.Exit();
            _buttons.ForEach(b => b.Clicked -= OnButtonClicked);
            _backspaceButton.Clicked -= OnBackspaceButtonClicked;
            _toDisable.SetActive(true);
        }

        protected override void OnEventStarted()
        {
            _sparks.SetActive(true);
            _soundElBox.SetActive(true);
            _enteredPassword = "";
            _enteredText.text = "";
            // The int overload of Random.Range excludes the upper bound, so every index is
            // reachable; the list must not be empty.
            _password = _availablePasswords[Random.Range(0, _availablePasswords.Count)];
            _targetPassword.text = _password;
            _toEnable.SetActive(true);
        }

        protected override void OnEventFinished()
        {
            _sparks.SetActive(false);
            _soundElBox.SetActive(false);
            _toEnable.SetActive(false);
            _soundSuccess.GetComponent<AudioSource>().Play();
        }
    }
}
