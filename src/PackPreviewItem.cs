/*
 * One pooled picture tile in a pack preview grid. It shows either a progress percentage or a
 * completed label, loads its preview sprite, and hides that sprite while the tile is scrolled out
 * of view.
 */
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class PackPreviewItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler {
    [SerializeField]
    public LORRONEXThreadedSprite sprite;

    [SerializeField]
    GameObject labelCompletedSome;

    [SerializeField]
    GameObject labelProgress;

    [SerializeField]
    Text progressValue;

    public ProgressItem.ProgressInfo progressInfo;
    public int pictureId;
    public GameboardSettings.PictureType pictureType;
    public int packId;

    /// <summary>
    /// Row data for one picture of a pack; pictureType defaults to Pack when the source does not
    /// set it.
    /// </summary>
    public class PictureInfo {
        public int pictureId;
        public string preview;
        public bool completedSome;
        public bool completed100plus;
        public GameboardSettings.PictureType pictureType = GameboardSettings.PictureType.Pack;
    }

    /// <summary>
    /// The pool calls this when the item's in-use state changes; on release the sprite is cleared
    /// so a reused tile does not show an old picture.
    /// </summary>
    public virtual void instantiatePoolItemChangedUsed(GSInstantiatePoolItem item) {
        if (!item.poolUsed) {
            UnUseItem();
        }
    }

    void Start() {
        GetComponent<GSInstantiatePoolItem>().handler = this;
    }

    /// <summary>
    /// Saved progress takes precedence over completedSome: a picture with a save shows only the
    /// percentage label.
    /// </summary>
    public void InitItem(PictureInfo packInfo, int id, ProgressItem.ProgressInfo progress) {
        packId = id;
        progressInfo = progress;
        pictureType = packInfo.pictureType;
        pictureId = packInfo.pictureId;
        gameObject.name = (packInfo.pictureId).ToString();
        if (progress != null) {
            labelCompletedSome.SetActive(false);
            labelProgress.SetActive(true);
            // The cast truncates after clamping, so 0.004 gives "1%", 0.426 gives "42%" and 1.0
            // gives "99%"; a started picture never reads 0% or 100%.
            progressValue.text = ((int)Mathf.Clamp(progress.completed * 100f, 1f, 99f)).ToString() + "%";
        } else {
            labelCompletedSome.SetActive(packInfo.completedSome);
            labelProgress.SetActive(false);
        }

        Processor.shared.loadSpriteFile(sprite, packInfo.preview);
    }

    /// <summary>
    /// Toggles only the sprite's object, leaving the labels in place, and checks first so a tile
    /// that is already hidden is left alone.
    /// </summary>
    public void OnBecomeInvisible() {
        if (sprite.isActiveAndEnabled) {
            sprite.gameObject.SetActive(false);
        }
    }

    public RectTransform GetRectTransform() {
        return GetComponent<RectTransform>();
    }

    public void OnBecomeVisible() {
        if (!sprite.isActiveAndEnabled) {
            sprite.gameObject.SetActive(true);
        }
    }

    public void UnUseItem() {
        sprite.clear();
    }
}
