/*
 * Runs a sequence-entry fault. Each event picks one password at random from the list, shows its
 * characters as sprites in the image slots and puts the marker back at its start. Keypad buttons
 * report symbols, and each symbol that matches the next expected character moves the marker onto
 * that slot and hides it. The completed sequence finishes the event, which plays a success sound
 * and leaves the camera view.
 */
using System;
using System.Collections.Generic;
using Game._Scripts.Interactables.ElectricBox;
using UnityEngine;
using UnityEngine.UI;

namespace Game._Scripts.Interactables.Navigation
{
    /// <summary>
    /// Key/value pair that can be edited in the inspector, used here as a character-to-sprite
    /// table.
    /// </summary>
    [Serializable]
    public class SerializedPair<TK, TV>
    {
        [field: SerializeField] public TK Key { get; private set; }
        [field: SerializeField] public TV Value { get; private set; }
    }

    public class Navigation : CameraInteractable
    {
        [SerializeField] private GameObject _toEnable;
        [SerializeField] private GameObject _toDisable;
        [SerializeField] private GameObject _soundBreak;
        [SerializeField] private List<ElectricBoxButton> _buttons;
        [SerializeField] private List<string> _passwords;
        [SerializeField] private Image _boerImage;
        [SerializeField] private List<Image> _images;
        /// <summary>
        /// Maps each password character to the sprite shown in its slot.
        /// </summary>
        [SerializeField] private List<SerializedPair<char, Sprite>> _sprites;

        [SerializeField] private AudioClip _soundErrorClick;
        [SerializeField] private AudioClip _soundClick;
        [SerializeField] private AudioClip _soundSuccess;
        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Chosen when the event starts, and null before the first event.
        /// </summary>
        private string _randomPassword;
        private string _enteredPassword;
        /// <summary>
        /// Marker position recorded once, so each event restarts the marker there.
        /// </summary>
        private Vector3 _startPosition;

        protected override void Start()
        {
            base.Start();
            _soundBreak.SetActive(false);
            _audioSource = GetComponent<AudioSource>();
            _startPosition = _boerImage.transform.position;
        }

        public override bool StartInteract()
        {
            if (base.StartInteract())
            {
                _buttons.ForEach(b =>
                {
                    // Removing before adding keeps one handler per button however often the view
                    // is opened.
                    b.Clicked -= OnButtonClicked;
                    b.Clicked += OnButtonClicked;
                });
                return true;
            }

            return false;
        }

        private void OnButtonClicked(string symbol)
        {
            _audioSource.PlayOneShot(_soundClick);
            try
            {
                // Only the next expected character counts, so a wrong one is ignored and progress
                // is kept.
                if (symbol.ToCharArray()[0] != _randomPassword[_enteredPassword.Length])
                {
                    return;
                }
            }
            catch (Exception)
            {
                // An empty symbol, a password not yet chosen, or a click after the sequence is
                // complete throws here and is ignored.
                return;
            }

            // With password "A7K" and "A" entered, a click on "7" matches index 1, so the marker
            // moves to slot 1, that slot hides and the entry becomes "A7".
            _boerImage.transform.position = _images[_enteredPassword.Length].transform.position;
            _images[_enteredPassword.Length].gameObject.SetActive(false);
            _enteredPassword += symbol;
            if (_enteredPassword == _randomPassword)
            {
                FinishEvent();
            }
        }

        protected override void OnEventStarted()
        {
            _soundBreak.SetActive(true);
            _toEnable.SetActive(true);
            _toDisable.SetActive(false);
            _randomPassword = _passwords[UnityEngine.Random.Range(0, _passwords.Count)];
            _enteredPassword = "";
            _boerImage.transform.position = _startPosition;
            // Every slot reappears before the new password fills them.
            _images.ForEach(b => { b.gameObject.SetActive(true); });
            // The image list needs at least as many slots as the longest password.
            for (int i = 0; i < _randomPassword.Length; i++)
            {
                _images[i].sprite = _sprites.Find(s => s.Key == _randomPassword[i]).Value;
            }
        }

        protected override void OnEventFinished()
        {
            _soundBreak.SetActive(false);
            _audioSource.PlayOneShot(_soundSuccess);
            _toEnable.SetActive(false);
            _toDisable.SetActive(true);
            Exit();
        }
    }
}
