// Stand-in for the audio toolkit's AudioController and AudioObject (not the toolkit): a silent device that records what the game asks it to play.
using System.Collections.Generic;

/// <summary>One requested playback; nothing is heard, so sounds end at once and music runs
/// until another track replaces it.</summary>
public class AudioObject
{
    public string audioID { get; private set; }
    public bool isMusic { get; private set; }

    internal AudioObject(string audioID, bool isMusic)
    {
        this.audioID = audioID;
        this.isMusic = isMusic;
    }

    public bool IsPlaying()
    {
        return isMusic && AudioController.MusicPlaying == audioID;
    }
}

public static class AudioController
{
    /// <summary>Every audio id asked for (sounds and music), in order. For tests.</summary>
    public static readonly List<string> Played = new List<string>();

    /// <summary>The music track started last, or null. For tests.</summary>
    public static string MusicPlaying { get; private set; }

    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    public static AudioObject Play(string audioID)
    {
        Played.Add(audioID);
        return new AudioObject(audioID, false);
    }

    public static AudioObject PlayAfter(string audioID, AudioObject playingAudio, double deltaDsp = 0.0, float volume = 1f, float startTime = 0f)
    {
        return Play(audioID);
    }

    public static AudioObject PlayMusic(string audioID)
    {
        Played.Add(audioID);
        MusicPlaying = audioID;
        return new AudioObject(audioID, true);
    }

    public static bool IsPlaying(string audioID)
    {
        return MusicPlaying == audioID;
    }

    public static void SetCategoryVolume(string name, float volume)
    {
        categoryVolumes[name] = volume;
    }

    /// <summary>The volume last set for a category (1 if never set).</summary>
    public static float GetCategoryVolume(string name)
    {
        float v;
        return categoryVolumes.TryGetValue(name, out v) ? v : 1f;
    }

    /// <summary>Forgets what was played and the category volumes. For tests.</summary>
    public static void ClearRecord()
    {
        Played.Clear();
        MusicPlaying = null;
        categoryVolumes.Clear();
    }
}
