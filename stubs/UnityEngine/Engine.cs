// Stand-in for the Unity engine's services (Time, Debug, Resources, Application, JsonUtility, GUILayout),
// its animation and audio components (which record what they are told; nothing plays) and its attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.LowLevel;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedTime => time;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // Assets are the children of one inactive root GameObject named "Resources".
    public static class Resources
    {
        public static Object Load(string path) => Load<GameObject>(path);

        public static T Load<T>(string path) where T : Object
        {
            var asset = PlayerLoop.roots.FirstOrDefault(r => r.name == "Resources")?.Find(path)?.gameObject;
            return asset == null ? null : asset as T ?? asset.GetComponent<T>();
        }
    }

    public enum RuntimePlatform { LinuxPlayer, WebGLPlayer }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
    }

    // Nothing is drawn: each frame's controls are recorded so that a host can print them. Button answers true
    // once for the label the host clicked; TextField returns what the host typed, else the text it was given.
    public static class GUILayout
    {
        public static readonly List<string> drawn = new List<string>();
        public static string clicked;
        public static string typed;

        public static bool Button(string text)
        {
            drawn.Add("[" + text + "]");
            if (clicked != text)
                return false;
            clicked = null;
            return true;
        }

        public static string TextField(string text)
        {
            if (typed != null)
            {
                text = typed;
                typed = null;
            }
            drawn.Add("<" + text + ">");
            return text;
        }

        public static void Label(string text) => drawn.Add(text);
        public static void Box(string text) => drawn.Add(text);
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }

    // Records the parameters set; there is no state machine.
    public class Animator : MonoBehaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetTrigger(string name) => parameters[name] = true;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetInteger(string name, int value) => parameters[name] = value;
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    // A state per clip name; a clip plays until it is stopped.
    public class Animation : MonoBehaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public bool isPlaying { get; private set; }

        public AnimationState this[string clip]
        {
            get
            {
                if (!states.ContainsKey(clip))
                    states[clip] = new AnimationState();
                return states[clip];
            }
        }

        public void Play(string clip)
        {
            _ = this[clip];
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : MonoBehaviour
    {
        public bool mute;

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class ScriptableObject : Object
    {
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    // Nothing in it is used; FlipChart's scripts import it.
}
