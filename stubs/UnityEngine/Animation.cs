// Stand-in for the Unity engine's legacy Animation (not the engine): plays clips from the host's clip table, firing their events by SendMessage as time passes; also WWW over local files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationEvent
    {
        public AnimationEvent() { }
        public AnimationEvent(float time, string functionName) { this.time = time; this.functionName = functionName; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    public sealed class AnimationState
    {
        internal AnimationClip clip;
        public string name => clip.name;
        public float length => clip.length;
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float normalizedTime { get => length > 0 ? time / length : 1f; set => time = value * length; }
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        [NonSerialized] AnimationState playing;
        [NonSerialized] float lastTime;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool isPlaying => playing != null;
        public bool IsPlaying(string name) => playing != null && playing.name == name;
        public AnimationState this[string name] => State(name);
        public IEnumerator GetEnumerator() => new List<AnimationState>(states.Values).GetEnumerator();
        public int GetClipCount() => states.Count;

        AnimationState State(string name)
        {
            if (states.TryGetValue(name, out var s)) return s;
            if (!Engine.clips.TryGetValue(name, out var c)) return null;
            return states[name] = new AnimationState { clip = c, wrapMode = c.wrapMode };
        }

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string name, PlayMode mode) => Play(name);
        public bool Play(string name)
        {
            var s = State(name);
            if (s == null) { Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found! (" + gameObject.name + ")"); return false; }
            if (playing == s) return true;
            if (playing != null) playing.enabled = false;
            s.time = 0f; s.enabled = true;
            playing = s;
            lastTime = -1f;
            return true;
        }
        public void Stop() { if (playing != null) { playing.enabled = false; playing.time = 0f; } playing = null; }
        public void Stop(string name) { if (IsPlaying(name)) Stop(); }
        public void Rewind() { if (playing != null) { playing.time = 0f; lastTime = -1f; } }
        public void Sample() { }
        public void AddClip(AnimationClip c, string newName) { Engine.clips[newName] = c; }

        // Advances the playing clip, firing each event whose time is passed.
        internal void Advance(float dt)
        {
            if (playing == null || !enabled) return;
            AnimationState s = playing;
            float from = lastTime, to = s.time + dt * s.speed;
            bool loop = (s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode) == WrapMode.Loop;
            bool ended = !loop && to >= s.length;
            if (ended) to = s.length;
            foreach (var ev in s.clip.events)
            {
                if (ev.time > from && ev.time <= to)
                {
                    ev.animationState = s;
                    gameObject.SendMessage(ev.functionName, ev, SendMessageOptions.RequireReceiver);
                    if (playing != s || destroyed) return;
                }
            }
            if (ended) { s.time = s.length; s.enabled = false; playing = null; return; }
            if (loop && s.length > 0 && to >= s.length) { to -= s.length; lastTime = -1f; s.time = to; return; }
            s.time = to; lastTime = to;
        }
    }

    // Reads file:// and plain paths at once; there is no network in this stand-in.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;
        public WWW(string url)
        {
            this.url = url;
            try
            {
                string path = url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : url;
                if (url.Contains("://") && !url.StartsWith("file://")) error = "no network";
                else data = File.ReadAllBytes(path);
            }
            catch (Exception e) { error = e.Message; }
        }
        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public float progress => 1f;
        public override bool keepWaiting => false;
        public byte[] bytes => data ?? new byte[0];
        public string text => data == null ? "" : System.Text.Encoding.UTF8.GetString(data);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);
        public void Dispose() { }
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
