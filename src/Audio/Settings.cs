/*
 * Binds a UI slider to the sound-effects mixer level; setting the value after subscribing calls
 * SetVolume whenever it differs from the slider's current value.
 */
using UnityEngine;

namespace Audio
{
    public class Settings : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Slider _slider;

        private void Start()
        {
            _slider.onValueChanged.AddListener(OnValueChanged);
            _slider.value = AudioManager.Instance.SfxVolume;
        }

        private void OnValueChanged(float value)
        {
            AudioManager.Instance.SetVolume("SfxVolume", value);
        }
    }
}
