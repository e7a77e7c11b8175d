/*
 * Singleton that plays music and sound effects through two audio sources and sets mixer group
 * levels, converting between linear volume (0 to 1) and decibels. SetVolume writes log-scaled
 * decibels, and the volume getters convert them back. The mute methods write fixed levels of -80
 * and 0 dB directly and track on/off flags. Only the first instance survives Awake; any later copy
 * destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Audio
{
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager _instance;

        [SerializeField]
        private AudioMixer _audioMixer;

        [SerializeField]
        private AudioSource _sfxSource;
        [SerializeField]
        private AudioSource _musicSource;

        public float MusicVolume
        {
            get
            {
                _audioMixer.GetFloat("MusicVolume", out var value);
                // Inverts SetVolume: -6.02 dB gives 10^(-0.301) ≈ 0.5, while the -80 dB floor
                // reads back as 0.0001, not 0.
                return Mathf.Pow(10, value / 20);
            }
        }

        public float SfxVolume
        {
            get
            {
                _audioMixer.GetFloat("SfxVolume", out var value);
                return Mathf.Pow(10, value / 20);
            }
        }

        public bool IsMusicOn { get; private set; } = true;
        public bool IsSfxOn { get; private set; } = true;

        public static AudioManager Instance => _instance;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Starts sound effects at half linear volume, about -6 dB.
            SetVolume("SfxVolume", 0.5f);
        }

        public void PlayMusic(AudioClip clip, float volume = 1f)
        {
            _musicSource.clip = clip;
            _musicSource.volume = volume;
            // Music loops until another clip replaces it; PlaySfx leaves loop as configured on its
            // source.
            _musicSource.loop = true;
            _musicSource.Play();
        }

        public void PlaySfx(AudioClip clip, float volume = 1f)
        {
            _sfxSource.clip = clip;
            _sfxSource.volume = volume;
            _sfxSource.Play();
        }

        public void SetVolume(string group, float volume)
        {
            // Log10(0) is negative infinity, so zero is replaced by the -80 dB floor; for example
            // 0.5 maps to about -6.02 dB.
            var mixedVolume = Mathf.Log10(volume) * 20;
            if (volume == 0)
                mixedVolume = -80;
            _audioMixer.SetFloat(group, mixedVolume);
        }

        public void MuteMusic()
        {
            _audioMixer.SetFloat("MusicVolume", -80);
            IsMusicOn = false;
        }

        public void UnmuteMusic()
        {
            // Unmuting sets 0 dB (linear 1), not the level in use before muting.
            _audioMixer.SetFloat("MusicVolume", 0);
            IsMusicOn = true;
        }

        public void MuteSfx()
        {
            _audioMixer.SetFloat("SfxVolume", -80);
            IsSfxOn = false;
        }

        public void UnmuteSfx()
        {
            _audioMixer.SetFloat("SfxVolume", 0);
            IsSfxOn = true;
        }

        private void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
