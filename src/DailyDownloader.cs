/*
 * Loads one daily picture into a threaded sprite and reports the outcome through the ImageLoaded
 * event. LoadImage resets both flags and resolves a picture id from the path. It loads from a
 * local file when UPJPlugin returns a key for that id, and otherwise treats the path as a url. The
 * sprite then calls threadedSpriteLoaded, which raises ImageLoaded on success and on failure
 * alike, so listeners must check IsImageLoaded or Error.
 */
using System;
using System.Collections;
using UnityEngine;
using JalteVio;

public class DailyDownloader : MonoBehaviour, LORRONEXThreadedSprite.IHandler {
    public event Action ImageLoaded;

    public bool fakeDelay;

    public bool Error {
        // error is hidden once an image has loaded, so a later failure callback does not make
        // Error true.
        get { return !imageLoaded && error; }
    }

    public bool IsImageLoaded {
        get { return imageLoaded; }
    }

    public int PictureId { get; internal set; }

    public LORRONEXThreadedSprite sprite;
    private bool imageLoaded = false;
    private bool error = false;

    public void LoadImage(string path) {
        Debug.Log("trying to load daily pic. path: " + path);

        imageLoaded = false;
        error = false;

        if (fakeDelay) {
            StartCoroutine(FakeDelay(path, 5));
        }

        // Looked up by the url's last segment, as SharedData.FindDailyPicIdByUrl does.
        PictureId = SharedData.FindDailyPicIdByUrl(path);
        string key = UPJPlugin.upjPictureKey(PictureId);
        if (!string.IsNullOrEmpty(key)) {
            Processor.shared.loadSpriteFile(sprite, key);
        } else {
            Processor.shared.loadSpriteUrl(sprite, path);
        }
    }

    private IEnumerator FakeDelay(string path, float seconds) {
        yield return new WaitForSeconds(seconds);
        Processor.shared.loadSpriteUrl(sprite, path);
    }

    void Awake() {
        // Registers this component as the sprite's callback target, so sprite must be assigned
        // before Awake runs.
        sprite.handler = this;
    }

    void OnDestroy() {
        sprite.clear();
    }

    public void threadedSpriteLoaded(LORRONEXThreadedSprite upjSprite, bool loaded) {
        Debug.Log("daily threadedSpriteLoaded " + loaded);
        if (loaded && !imageLoaded) {
            imageLoaded = true;
            if (ImageLoaded != null) {
                ImageLoaded();
            }
        } else {
            error = true;
            if (ImageLoaded != null) {
                ImageLoaded();
            }
        }
    }

    public void Clear() {
        sprite.clear();
        imageLoaded = false;
        error = false;
    }
}
