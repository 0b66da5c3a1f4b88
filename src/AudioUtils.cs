/*
 * Turns sound effects and music on and off and plays named clips through AudioController. The two
 * flags are saved with SharedData settings: a setter applies the category volume and saves only
 * when the value changes, and Initialize loads the saved values and applies both volumes. The
 * public Play methods go through PlaySound, which plays nothing while sounds are off. PlayMusic
 * starts the track only while music is enabled and the track is not already playing.
 */
using UnityEngine;
using System;

public class AudioUtils {
    private static bool soundEnabled = true;

    public static bool SoundEnabled {
        get {
            return soundEnabled;
        }
        set {
            // Unchanged values are skipped, so the saved setting is not rewritten and, for music,
            // the track is not requested again.
            if (soundEnabled != value) {
                soundEnabled = value;
                AudioController.SetCategoryVolume(SoundCategory, soundEnabled ? 1f : 0f);
                SharedData.SettingsSetBool("s_SoundEnabled", soundEnabled);
            }
        }
    }

    private static bool musicEnabled = true;

    public static bool MusicEnabled {
        get {
            return musicEnabled;
        }
        set {
            if (musicEnabled != value) {
                musicEnabled = value;
                AudioController.SetCategoryVolume(MusicCategory, musicEnabled ? 1f : 0f);
                SharedData.SettingsSetBool("s_MusicEnabled", musicEnabled);
                // After enabling, this starts the track if it is not already playing. After
                // disabling, PlayMusic returns null because MusicEnabled is false, and the
                // category volume of 0 silences anything still playing.
                PlayMusic();
            }
        }
    }

    private const string ButtonSoundName = "button";
    private const string PapperCutSoundName = "papper";
    private const string PuzzleCompletedSoundName = "completed";
    private const string FilterSoundName = "filter";
    private const string MovePeacesToGameboardSoundName = "to_table";
    private const string MovePeacesToSideListSoundName = "to_panel";
    private const string ItemSetSoundName = "item_set";
    private const string RedSoundName = "red";
    private const string MusicName = "Track";
    private const string MusicCategory = "Music";
    private const string SoundCategory = "Sounds";

    public static void Initialize() {
        // The fields are set directly, not through the setters, so loading neither writes the
        // settings back nor starts music; true is passed as the fallback value.
        soundEnabled = SharedData.SettingsGetBool("s_SoundEnabled", true);
        musicEnabled = SharedData.SettingsGetBool("s_MusicEnabled", true);
        try {
            AudioController.SetCategoryVolume(MusicCategory, musicEnabled ? 1f : 0f);
            AudioController.SetCategoryVolume(SoundCategory, soundEnabled ? 1f : 0f);
        } catch(Exception) {
            Debug.LogError("NO AUDIO");
        }
    }

    public static AudioObject PlayMusic() {
        return PlayMusic(MusicName);
    }

    public static AudioObject PlayButtonSound() {
        return PlaySound(ButtonSoundName);
    }

    public static AudioObject PlayPapperCutSound() {
        return PlaySound(PapperCutSoundName);
    }

    public static AudioObject PlayFilterSound() {
        return PlaySound(FilterSoundName);
    }

    public static AudioObject PlayPuzzleCompletedSound() {
        return PlaySound(PuzzleCompletedSoundName);
    }

    public static AudioObject PlayMovePeacesToGameboardSound() {
        return PlaySound(MovePeacesToGameboardSoundName);
    }

    public static AudioObject PlayMovePeacesToSideListSound() {
        return PlaySound(MovePeacesToSideListSoundName);
    }

    public static AudioObject PlayRedSound() {
        return PlaySound(RedSoundName);
    }

    public static AudioObject PlayItemSetSound() {
        return PlaySound(ItemSetSoundName);
    }

    /// <summary>
    /// Returns null when sounds are off or the id is empty, so callers of the public Play methods
    /// must accept a null AudioObject.
    /// </summary>
    private static AudioObject PlaySound(string audioId) {
        if (!soundEnabled) {
            return null;
        }
        if (!string.IsNullOrEmpty(audioId)) {
            return AudioController.Play(audioId);
        }
        return null;
    }

    private static AudioObject PlayMusic(string audioId) {
        if (!string.IsNullOrEmpty(audioId) && MusicEnabled) {
            // A request is skipped while the track is already playing, so repeated calls, such as
            // the one from the MusicEnabled setter, do not restart it.
            if (!AudioController.IsPlaying(audioId)) {
                return AudioController.PlayMusic(audioId);
            }
        }
        return null;
    }
}
