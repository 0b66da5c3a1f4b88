/*
 * Shows the suggestion tile for what to play after the puzzle. Init sizes the caption and
 * collapses the tile, then picks one of three choices. The first is the next picture in the pack
 * not yet completed, whose preview loads asynchronously and is wired up in ImageLoaded. The second
 * is the first such picture in a pack with state 1. The last is a link to the store.
 * nextImageLoaded and nextImageDelayedShow let a Show call that arrives early wait for the preview
 * to load. nextConfig holds the deferred settings change that PlayNextImage applies before loading
 * the game scene.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class ResultPopupNextImage : ResultPopupImage {
    [SerializeField]
    private GameData gameData;
    public SceneLoader sceneLoader;

    public Action OnClick;
    [NonSerialized]
    public SuggestioinType suggestioinType;
    [SerializeField]
    private PicturePreviewGameboard nextPicturePreview;
    private bool nextImageLoaded;
    private bool nextImageDelayedShow;
    // The next game's config, set only when the tile is played.
    private Action nextConfig;

    private Vector2 previewFullSize;

    /// <summary>
    /// Caption size and gap, all as fractions of the collapsed tile's size.
    /// </summary>
    protected const float captionRelativeWidth = 0.8f;
    protected const float captionRelativeHeigth = 0.12f;
    protected const float captionRelativeVerticalOffset = 0.015f;

    public override void Init(Vector3 initialPosition, Vector2 fullSize, Texture texture) {
        previewFullSize = fullSize;

        // The enum value is used as an index into imageTextures, so this shows the Random
        // placeholder (index 1) until a real image is chosen.
        ResetState(initialPosition, previewFullSize, imageTextures[SuggestioinType.Random.GetHashCode()]);

        // With baseScale 0.4 and a full size of (1000,1000), the caption is 320 by 48. It sits 200
        // plus 48 units below the collapsed tile's centre, just under the tile.
        float captionSizeX = captionRelativeWidth * baseScale * previewFullSize.x;
        float captionSizeY = captionRelativeHeigth * baseScale * previewFullSize.y;
        lblCaption.rectTransform.sizeDelta = new Vector2(captionSizeX, captionSizeY);
        float captionOffsetY = 0.5f * baseScale * previewFullSize.y;
        lblCaption.rectTransform.anchoredPosition = new Vector3(collapsedPosition.x, collapsedPosition.y - captionOffsetY - captionSizeY);

        footer.SetActive(true);

        Collapse();

        // Besides returning the path, this prepares the next game's config. An empty result means
        // the pack has no other unsolved picture.
        string nextPicturePath = GetNextPicturePath();
        if (!string.IsNullOrEmpty(nextPicturePath)) {
            // Cleared before loading starts, so a Show call from the popup's collapse is held
            // until ImageLoaded.
            nextImageLoaded = false;
            nextPicturePreview.ImageLoaded += ImageLoaded;
            nextPicturePreview.LoadImage(nextPicturePath);
        } else {
            // With no next picture in the pack, the tile tries the mystery choice first and falls
            // back to the store. Either way it has no image to wait for, so it is shown at once.
            if (!TrySetMysteryConfig()) {
                image.texture = imageTextures[SuggestioinType.Random.GetHashCode()];
                btnFooter.onClick.RemoveAllListeners();
                btnFooter.onClick.AddListener(OpenStore);
                btnPicture.onClick.RemoveAllListeners();
                btnPicture.onClick.AddListener(OpenStore);
                var btnFooterLabel = btnFooter.GetComponentInChildren<Text>();
                if (btnFooterLabel != null) {
                    btnFooterLabel.text = SharedData.GetLocalizedString(LocalizationKeys.ResultGetNewPuzzles);
                }
                lblCaption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultStoreText);
            }
            nextImageLoaded = true;
            Show();
        }
    }

    public override void Show() {
        // A Show call that arrives before the preview has loaded is remembered and repeated by
        // ImageLoaded.
        if (!nextImageLoaded) {
            nextImageDelayedShow = true;
            return;
        }
        gameObject.SetActive(true);
        lblCaption.gameObject.SetActive(true);
    }

    private string GetNextPicturePath() {
        // The search needs the active picture's position in its pack. If the picture is not found
        // in the pack, the method returns an empty string.
        var packInfos = gameData.SelectPackInfo(GameboardSettings.Config.ActivePackId);
        var allProgressInfos = gameData.SaveList();

        var currentIndex = -1;
        for (var i = 0; i < packInfos.Count; i++) {
            if (packInfos[i].pictureId == GameboardSettings.Config.ActivePictureId) {
                currentIndex = i;
                break;
            }
        }

        if (currentIndex > -1) {
            // The scan wraps around the pack and leaves out the current picture. With 5 pictures
            // and the current one at index 3, it checks indexes 4, 0, 1 and 2.
            for (var checkIndex = currentIndex + 1; checkIndex < currentIndex + packInfos.Count; checkIndex++) {
                var currentNextIndex = checkIndex % packInfos.Count;
                if (!packInfos[currentNextIndex].completedSome) {
                    var progressInfos = allProgressInfos.FindAll(save => save.pictureId == packInfos[currentNextIndex].pictureId);
                    foreach (var t in progressInfos)
                    {
                        // A save with the same shape, rotation and size is resumed instead of
                        // starting the picture fresh.
                        if (t.shape == GameboardSettings.Config.ActiveGameShape && t.rotation == GameboardSettings.Config.ActiveRotation && t.size == GameboardSettings.Config.ActiveGameSize) {
                            // The lambda only records the config change. It runs when the player
                            // chooses to play.
                            nextConfig = () => GameboardSettings.SetProgressConfig(gameData.GetPackIdBySaveId(t.save_id), t);
                            return gameData.PicturePathById(t.pictureId);
                        }
                    }
                    var path = gameData.PicturePathById(packInfos[currentNextIndex].pictureId);
                    var pictureId = packInfos[currentNextIndex].pictureId;
                    nextConfig = () => GameboardSettings.Config.NextPicture(pictureId, path);
                    return path;
                }
            }
        }

        return string.Empty;
    }

    private bool TrySetMysteryConfig() {
        PackItem.PackInfo targetPack = null;
        PackPreviewItem.PictureInfo targetPicture = null;

        // Takes packs in list order and uses the first picture without completedSome in the first
        // pack that has one.
        var notBlockedPacks = gameData.SelectPackList().Where(pack => pack.state == 1f);
        foreach (var pack in notBlockedPacks) {
            var pictures = gameData.SelectPackInfo(pack.pack_id);
            foreach (var picture in pictures) {
                if (!picture.completedSome) {
                    targetPicture = picture;
                    break;
                }
            }
            if (targetPicture != null) {
                targetPack = pack;
                break;
            }
        }
        if (targetPack != null && targetPicture != null) {
            var label = btnFooter.GetComponentInChildren<Text>();
            if (label != null) {
                label.text = SharedData.GetLocalizedString(LocalizationKeys.ResultMysteryNext);
            }
            switch (GameboardSettings.Config.PictureType) {
                case GameboardSettings.PictureType.Daily:
                    lblCaption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultMysteryDailyText);
                    break;
                default:
                    lblCaption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultMysteryPackText);
                    break;
            }
            // Uses the Next texture, index 0, because the picture stays hidden in this choice.
            image.texture = imageTextures[SuggestioinType.Next.GetHashCode()];
            nextConfig = () => GameboardSettings.Config.NextPackPickture(targetPack.pack_id, targetPicture.pictureId, gameData.PicturePathById(targetPicture.pictureId));
            btnFooter.onClick.RemoveAllListeners();
            btnFooter.onClick.AddListener(PlayNextImage);
            btnPicture.onClick.RemoveAllListeners();
            btnPicture.onClick.AddListener(PlayNextImage);
            return true;
        }
        return false;
    }

    private void ImageLoaded(bool success) {
        // Unsubscribes first so the handler runs only once for this load.
        nextPicturePreview.ImageLoaded -= ImageLoaded;
        image.texture = nextPicturePreview.texture;
        btnFooter.onClick.RemoveAllListeners();
        btnFooter.onClick.AddListener(PlayNextImage);
        btnPicture.onClick.RemoveAllListeners();
        btnPicture.onClick.AddListener(PlayNextImage);
        var label = btnFooter.GetComponentInChildren<Text>();
        if (label != null) {
            label.text = SharedData.GetLocalizedString(LocalizationKeys.ResultPlayNext);
        }
        lblCaption.text = SharedData.GetLocalizedString(LocalizationKeys.ResultNextImageText);

        // If the popup asked for Show while loading, the tile is shown now.
        nextImageLoaded = true;
        if (nextImageDelayedShow) {
            Show();
        }
    }

    public void PlayNextImage() {
        // The config is applied before the scene loads, so the game scene starts with the chosen
        // picture.
        nextConfig();
        sceneLoader.LoadScene(SceneLoader.gameScene);
        if (OnClick != null) {
            OnClick();
        }
    }

    public void OpenStore() {
        sceneLoader.LoadScene(SceneLoader.storeScene);
        if (OnClick != null) {
            OnClick();
        }
    }

    /// <summary>
    /// The values are used as indexes into imageTextures.
    /// </summary>
    public enum SuggestioinType {
        Next = 0,
        Random = 1,
        Store = 2
    }
}
