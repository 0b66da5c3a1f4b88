// Stand-in for the Unity engine's legacy Animation (not the engine): plays clips from the host's clip table, firing their events by SendMessage as time passes; also WWW over local files.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
    }

    internal sealed class AnimationClip
    {
        public string name;
        public float length;
        public AnimationEvent[] events;
    }

    public class Animation : Behaviour
    {
        [NonSerialized] AnimationClip playing;
        [NonSerialized] float time, lastTime;

        public bool isPlaying => playing != null;

        // Playing the clip that is already playing goes on; another clip starts from its beginning.
        public bool Play(string name)
        {
            if (!Engine.clips.TryGetValue(name, out var clip))
            {
                Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found! (" + gameObject.name + ")");
                return false;
            }
            if (playing == clip) return true;
            playing = clip;
            time = 0f;
            lastTime = -1f;
            return true;
        }

        // Advances the playing clip (played once), firing each event whose time is passed.
        internal void Advance(float dt)
        {
            if (playing == null || !enabled) return;
            AnimationClip clip = playing;
            float from = lastTime, to = Math.Min(time + dt, clip.length);
            foreach (var ev in clip.events)
            {
                if (ev.time > from && ev.time <= to)
                {
                    gameObject.SendMessage(ev.functionName, ev, SendMessageOptions.RequireReceiver);
                    if (playing != clip || destroyed) return;
                }
            }
            time = lastTime = to;
            if (to >= clip.length) playing = null;
        }
    }

    // Reads file:// URLs and plain paths at once; there is no network in this stand-in.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly byte[] data;
        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("file://")) data = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7)));
                else if (!url.Contains("://")) data = File.ReadAllBytes(url);
                else error = "no network in this stand-in: " + url;
            }
            catch (Exception e) { error = e.Message; }
            if (error != null) Debug.LogWarning("WWW: " + error);
        }
        public string error { get; }
        public byte[] bytes => data;
        public override bool keepWaiting => false;
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(data); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(data);
        public void Dispose() { }
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));
    }
}
