// Stand-in for Unity's modules and packages (UI, AI, SceneManagement, the Input System, URP, TextMeshPro,
// Cinemachine): plain replacements written from what src/ calls, under their own names.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Slider : Behaviour
    {
        float current;
        public float minValue, maxValue = 1;
        /// <summary>
        /// Setting value here only clamps and stores it; Unity's Slider also invokes onValueChanged
        /// when the value changes.
        /// </summary>
        public float value { get => current; set => current = Mathf.Clamp(value, minValue, maxValue); }
    }

    public class Button : Behaviour { }
}

namespace UnityEngine.Windows
{
    // MainMenu.cs imports this namespace and uses nothing from it.
    static class Unused { }
}

namespace UnityEngine.AI
{
    // Walks straight toward its destination, and stops at its stopping distance.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public Vector3 destination;

        internal void Walk()
        {
            var to = destination - transform.position;
            float left = to.magnitude - stoppingDistance;
            if (left > 0) transform.position += to.normalized * MathF.Min(left, speed * Time.deltaTime);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => Host.LoadAtEndOfFrame(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.LoadAsync(sceneName);
        internal static void Loaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public readonly struct CallbackContext
        {
            readonly int phase;
            readonly object value;
            internal CallbackContext(int phase, object value) => (this.phase, this.value) = (phase, value);

            public bool started => phase == 0;
            public bool performed => phase == 1;
            public bool canceled => phase == 2;
            /// <summary>
            /// A value of another type reads as default here; Unity's ReadValue throws an
            /// InvalidOperationException when T does not match the control's value type.
            /// </summary>
            public T ReadValue<T>() where T : struct => value is T read ? read : default;
        }
    }

    // Action maps by name: the start binds each action to a method, and a key press reaches the current map only.
    public class PlayerInput : Behaviour
    {
        readonly Dictionary<string, List<Action<InputAction.CallbackContext>>> bindings = new();
        public string currentActionMap = "Player";

        public void SwitchCurrentActionMap(string mapNameOrId) => currentActionMap = mapNameOrId;

        public void Bind(string map, string action, Action<InputAction.CallbackContext> method)
        {
            if (!bindings.TryGetValue(map + "/" + action, out var methods))
                bindings[map + "/" + action] = methods = new();
            methods.Add(method);
        }

        public void Press(string action, object value = null) => Send(action, value, 0, 1);
        public void Release(string action, object value = null) => Send(action, value, 2);

        // A method on a destroyed object is skipped.
        void Send(string action, object value, params int[] phases)
        {
            if (!bindings.TryGetValue(currentActionMap + "/" + action, out var methods)) return;
            foreach (var phase in phases)
                foreach (var method in methods.ToList())
                    if (method.Target is not Component { gameObject.destroyed: true })
                        Host.Guard(() => method(new InputAction.CallbackContext(phase, value)));
        }
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject { }

    public class VolumeProfile : ScriptableObject
    {
        public readonly List<VolumeComponent> components = new();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class ClampedFloatParameter
    {
        public float value;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class Vignette : UnityEngine.Rendering.VolumeComponent
    {
        public readonly UnityEngine.Rendering.ClampedFloatParameter intensity = new();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
    }
}

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Behaviour
    {
        public T GetCinemachineComponent<T>() => GetComponent<T>();
    }

    // The virtual camera's noise, a part of its object.
    public class CinemachineBasicMultiChannelPerlin : Component
    {
        public float m_AmplitudeGain, m_FrequencyGain;
    }
}
