/*
 * Shows the header of a pack preview: it keeps the pack id and icon path, sets the displayed name
 * and loads the icon sprite. It can be filled either from a pack item, which may load its icon
 * from a URL or a file, or from raw pack info, whose name is looked up by the key "Pack-" plus the
 * id and whose icon always loads from a file.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JalteVio;

public class PreviewHeader : MonoBehaviour {
	public int packId;
	
	public string iconPath;

	[SerializeField]
	protected LORRONEXThreadedSprite spriteiconPath;

	[SerializeField]
	Text packName;

    /// <summary>
    /// Reads the label text, so it returns whatever the last InitPreviewItem call set.
    /// </summary>
    public string PackName {
        get {
            return packName.text;
        }
    }

	public void InitPreviewItem(PackItem item) {
		packId = item.packId;
		iconPath = item.icon;
		packName.text = item.PackName;
		if (item.IsUrlImageSource) {
			Processor.shared.loadSpriteUrl(spriteiconPath, iconPath);
		} else {
			Processor.shared.loadSpriteFile(spriteiconPath, iconPath);
		}
	}

	public void InitPreviewItem(PackItem.PackInfo item) {
		packId = item.pack_id;
		iconPath = item.icon;
		packName.text = SharedData.GetLocalizedString("Pack-" + item.pack_id);
		Processor.shared.loadSpriteFile(spriteiconPath, iconPath);
	}

	/// <summary>
	/// Clears only the icon sprite; packId, iconPath and the name label keep their last values.
	/// </summary>
	public void ClearData () {
		spriteiconPath.clear();
	}
}
