// Plain stand-in for Unity's audio mixer, scene manager, Input System and Cinemachine, not their
// code: only the members that the game, the example and the tests call, written from those calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    /// <summary>Holds its exposed parameters by name; a parameter never set reads as 0 dB.</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new();

        public bool GetFloat(string name, out float value) => _parameters.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The host's build settings: the code that builds each scene, by build index.</summary>
        public static readonly List<Action> BuildSettings = new();

        public static Scene GetActiveScene() => new() { buildIndex = PlayerLoop.activeScene };

        /// <summary>At the end of the frame the active scene's objects are destroyed and the scene is built.</summary>
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.pendingScene = sceneBuildIndex;
    }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    /// <summary>Bound to keyboard keys ("&lt;Keyboard&gt;/e"); enabled actions read the keys at the start of each frame.</summary>
    public class InputAction
    {
        private static readonly List<InputAction> Enabled = new();
        private readonly Dictionary<string, KeyCode> _keys = new(StringComparer.OrdinalIgnoreCase);

        public InputAction(string name = null, InputActionType type = default, string binding = null)
        {
            this.name = name;
            if (binding != null)
                _keys[""] = Key(binding);
        }

        public struct CallbackContext { }

        public struct CompositeSyntax
        {
            private readonly InputAction _action;
            internal CompositeSyntax(InputAction action) { _action = action; }

            public CompositeSyntax With(string name, string binding)
            {
                _action._keys[name] = Key(binding);
                return this;
            }
        }

        public string name { get; }
        public bool enabled => Enabled.Contains(this);
        public bool inProgress { get; private set; }
        public event Action<CallbackContext> started;
        public event Action<CallbackContext> canceled;

        public CompositeSyntax AddCompositeBinding(string composite) => new(this);

        public void Enable()
        {
            if (!enabled)
                Enabled.Add(this);
        }

        /// <summary>Disabling a held action cancels it.</summary>
        public void Disable()
        {
            Enabled.Remove(this);
            Actuate(false);
        }

        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (typeof(TValue) == typeof(Vector2))
                return (TValue)(object)(enabled ? new Vector2(Held("Right") - Held("Left"), Held("Up") - Held("Down")).normalized : Vector2.zero);
            return (TValue)(object)(enabled ? Held("") : 0f);
        }

        private float Held(string part) => _keys.TryGetValue(part, out var key) && Input.GetKey(key) ? 1 : 0;

        private void Actuate(bool actuated)
        {
            if (actuated == inProgress)
                return;
            inProgress = actuated;
            (actuated ? started : canceled)?.Invoke(new CallbackContext());
        }

        private static KeyCode Key(string binding) => Enum.Parse<KeyCode>(binding.Split('/').Last(), true);

        internal static void UpdateEnabled()
        {
            foreach (var action in Enabled.ToList())
                action.Actuate(action._keys.Values.Any(Input.GetKey));
        }

        /// <summary>A scene load drops the unloaded scene's actions.</summary>
        internal static void DisableAll() => Enabled.Clear();
    }
}

namespace Unity.Cinemachine
{
    using UnityEngine;

    public class CinemachineCamera : MonoBehaviour { }

    public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
    {
        public float AmplitudeGain;
        public float FrequencyGain;
    }

    /// <summary>
    /// Turns its camera's transform by the mouse motion times the Pan and Tilt gains each frame,
    /// early in the frame so that the view is turned before other scripts read it.
    /// </summary>
    [DefaultExecutionOrder(-200)]
    public class CinemachineInputAxisController : MonoBehaviour
    {
        public class Reader
        {
            public float Gain = 1;
        }

        public class Controller
        {
            public string Name;
            public Reader Input = new();
        }

        public List<Controller> Controllers = new() { new Controller { Name = "Look X (Pan)" }, new Controller { Name = "Look Y (Tilt)" } };

        private void Update()
        {
            var mouse = UnityEngine.Input.mouseDelta;
            var euler = transform.rotation.eulerAngles;
            var pitch = euler.x > 180 ? euler.x - 360 : euler.x;
            pitch = Mathf.Clamp(pitch + mouse.y * Gain("Tilt"), -89, 89);
            transform.rotation = Quaternion.Euler(pitch, euler.y + mouse.x * Gain("Pan"), 0);
        }

        private float Gain(string axis) => Controllers.First(c => c.Name.Contains(axis)).Input.Gain;
    }
}
