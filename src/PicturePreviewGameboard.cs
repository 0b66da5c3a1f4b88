/*
 * Loads a picture into a serialized sprite component, registers itself as that component's handler
 * and reports the outcome through the ImageLoaded callback. The texture property stays null until
 * a load succeeds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class PicturePreviewGameboard : MonoBehaviour, JalteVio.LORRONEXThreadedSprite.IHandler
{
    public Texture texture { get { return imageLoaded ? sprite.sprite.texture : null; } }
    public System.Action<bool> ImageLoaded;
    
    [SerializeField]
    private JalteVio.LORRONEXThreadedSprite sprite;
    
    private bool imageLoaded;

    public void LoadImage(string path)
    {
        imageLoaded = false;
        JalteVio.Processor.shared.loadSpriteFile(sprite, path);
    }

    void Awake()
    {
        sprite.handler = this;
    }
    
    void OnDestroy()
    {
        sprite.clear();
    }

    #region LORRONEXThreadedSprite.IHandler
    public void threadedSpriteLoaded(JalteVio.LORRONEXThreadedSprite lorronexSprite, bool loaded)
    {
        // After a success, further callbacks are ignored until LoadImage resets imageLoaded.
        // Failures are reported only while nothing has loaded.
        if (loaded && !imageLoaded)
        {
            imageLoaded = true;
            if (ImageLoaded != null)
                ImageLoaded(loaded);
        }
        else if (!loaded && !imageLoaded)
        {
            if (ImageLoaded != null)
                ImageLoaded(loaded);
        }
    }
    #endregion
}
