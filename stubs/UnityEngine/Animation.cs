// Stand-in for the Unity engine: animation types. Nothing moves: a clip "plays" for its length in game time, and the
// Animator keeps its parameters and, from each time it is enabled, plays its controller's first clip once, sending the
// clip's events to its object (SendMessage with the event's floatParameter) as their times pass;
// AnimationCurve evaluates its keys (Hermite) as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public void AddEvent(AnimationEvent evt) { events = events.Concat(new[] { evt }).OrderBy(e => e.time).ToArray(); }
    }

    public sealed class AnimationState
    {
        internal float startedAt = -1f;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public float weight { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationState playing;

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
        }

        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

        public bool isPlaying
        {
            get
            {
                if (playing == null || !enabled) return false;
                var mode = playing.wrapMode != WrapMode.Default ? playing.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
                float speed = Mathf.Abs(playing.speed) > 0f ? Mathf.Abs(playing.speed) : 1f;
                return Time.time - playing.startedAt < playing.length / speed;
            }
        }

        public bool IsPlaying(string name) { return isPlaying && playing.name == name; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>
        /// The PlayMode argument is ignored here: the named state simply replaces whatever was
        /// playing, while Unity uses the mode to choose which other playing animations to stop.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            var s = this[animation];
            if (s == null) return false;
            playing = s;
            s.enabled = true;
            s.time = 0f;
            s.startedAt = Time.time;
            return true;
        }

        public void Stop() { if (playing != null) playing.enabled = false; playing = null; }
        public void Stop(string name) { if (playing != null && playing.name == name) Stop(); }
        /// <summary>
        /// Does nothing in this stub, whereas Unity samples the current state of the animations and
        /// applies it to the object.
        /// </summary>
        public void Sample() { }
        /// <summary>
        /// Only the playing clip's game-time start is reset and its time field is left as it is,
        /// whereas Unity rewinds every animation on the component.
        /// </summary>
        public void Rewind() { if (playing != null) playing.startedAt = Time.time; }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        internal float clipTime;   // how far its clip has played since it was last enabled

        // Each frame, after the scripts' Update: the clip's events whose time has come are sent.
        internal static void Advance()
        {
            foreach (Animator a in FindObjectsOfType(typeof(Animator)))
            {
                var clip = a.enabledCalled && a.runtimeAnimatorController != null ? a.runtimeAnimatorController.animationClips.FirstOrDefault() : null;
                if (clip == null) continue;
                float from = a.clipTime;
                a.clipTime += Time.deltaTime * a.speed;
                foreach (var e in clip.events.Where(e => e.time >= from && e.time < a.clipTime).ToArray())
                    if (a.enabledCalled) a.gameObject.SendMessage(e.functionName, e.floatParameter);
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        /// <summary>
        /// In Unity a trigger resets itself once a transition consumes it; here it simply stays
        /// true until ResetTrigger is called.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        /// <summary>
        /// Layer and normalizedTime are ignored, and no state changes: the name is only stored
        /// under the "#state" key, whereas Unity switches the Animator to that state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { parameters["#state"] = stateName; }
    }

    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> list = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get { return list.ToArray(); }
            set { list = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        }

        public int length { get { return list.Count; } }
        public Keyframe this[int index] { get { return list[index]; } }

        public int AddKey(Keyframe key)
        {
            if (list.Any(k => k.time == key.time)) return -1;
            list.Add(key);
            list = list.OrderBy(k => k.time).ToList();
            return list.IndexOf(key);
        }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int MoveKey(int index, Keyframe key)
        {
            list.RemoveAt(index);
            list.Add(key);
            list = list.OrderBy(k => k.time).ToList();
            return list.IndexOf(key);
        }

        public void RemoveKey(int index) { list.RemoveAt(index); }

        public float Evaluate(float time)
        {
            if (list.Count == 0) return 0f;
            if (time <= list[0].time) return list[0].value;
            var last = list[list.Count - 1];
            if (time >= last.time) return last.value;
            int i = 0;
            while (time > list[i + 1].time) i++;
            Keyframe a = list[i], b = list[i + 1];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
