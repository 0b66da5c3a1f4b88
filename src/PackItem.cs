/*
 * Drives one pack tile, showing the pack's localized name, its icon, download progress, a
 * redownload button and the New and Completed labels. InitItem sets up the tile from a PackInfo,
 * SetState follows later download progress, and PrepareForRedownloading resets the tile for a
 * fresh download. When the tile is returned to its pool, its icon is cleared and the redownload
 * button hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using JalteVio;

public class PackItem : MonoBehaviour, IScrollItem, GSInstantiatePoolItem.IHandler
{
	public class PackInfo
	{
		public int pack_id;
		/// <summary>
		/// Download fraction. Values from 0 up to but not including 1 mean the pack is downloading,
		/// 1 or more means it is finished, and below 0 means it failed.
		/// </summary>
		public float state;
		public string name;
		public string icon;
		public bool pausedDl;
		public bool completed;
		public bool is_new;
	}

	[SerializeField] private Text packName;
	[SerializeField] protected LORRONEXThreadedSprite spriteIcon;
	[SerializeField] private	DownloadProgress downloadProgress;
	[SerializeField] private	GameObject redownloadButton;
	[SerializeField] private GameObject labelCompleted;
	[SerializeField] private GameObject labelNew;
	public bool isNew;

	public const float IMAGE_PREVIEW_ASPECT_RATIO = 1.2047619f;

	public int packId;
	public string icon;
	private	float state;

	public string PackName
	{
		get { return packName.text; }
	}

	public bool IsUrlImageSource
	{
		get
		{
			return !string.IsNullOrEmpty(spriteIcon.url);
		}
	}

	public bool isDownloading;

	protected void Start()
	{
		GSInstantiatePoolItem item = GetComponent<GSInstantiatePoolItem>();
		if (item != null) item.handler = this;
	}

	public void instantiatePoolItemChangedUsed (GSInstantiatePoolItem item)
	{
		if (!item.poolUsed)
		{
			UnUseItem();
		}
	}

	public void UnUseItem()
	{
		spriteIcon.clear();

		if (redownloadButton != null) redownloadButton.SetActive(false);
	}

	public void InitItem(PackInfo packInfo)
	{
		this.packId = packInfo.pack_id;
		this.icon = packInfo.icon;
		packName.text = SharedData.GetLocalizedString("Pack-" + packId);
		this.state = packInfo.state;
		// The progress widget receives 1 - state. A state of 0.25 therefore passes 0.75, and a
		// fresh download passes 1, the same value PrepareForRedownloading uses.
		if (state < 1 && state >= 0)
		{	
			downloadProgress.gameObject.SetActive(true);
			downloadProgress.SetState(1 - state);

            isDownloading = true;

			gameObject.GetComponent<Button>().interactable = false;
		}
		else if (state < 0)
		{
			Debug.Log("fail state init");
			gameObject.GetComponent<Button>().interactable = false;
			redownloadButton.SetActive(true);
		}
		else
		{
			isDownloading = false;
			gameObject.GetComponent<Button>().interactable = true;
			downloadProgress.gameObject.SetActive(false);
		}

		Processor.shared.loadSpriteFile(this.spriteIcon, packInfo.icon);
		this.isNew = packInfo.is_new;
		labelNew.SetActive(isNew);
		labelCompleted.SetActive(packInfo.completed);
	}

	public void RemoveNewLabel()
	{
		if (isNew)
		{
			isNew = false;
			labelNew.SetActive(isNew);
		}
	}

	public void SetState(PackInfo packInfo, bool b)
	{
		// Only tiles marked as downloading react to updates. Finished or failed tiles ignore them
		// until PrepareForRedownloading sets the flag again.
		if (isDownloading)
		{			
			// If the icon has no URL yet and the update carries one, the icon is loaded from that
			// URL. InitItem, by contrast, loads the icon as a file.
			if (spriteIcon.url == null && packInfo.icon != null)
			{
				Debug.Log("got url: " + packInfo.icon);
				this.icon = packInfo.icon;
				Processor.shared.loadSpriteUrl(this.spriteIcon, this.icon);
			}
            
			this.state = packInfo.state;

			downloadProgress.SetState(1 - this.state);
			if (this.state >= 1)
			{
				// Clamps the stored state, so a finished tile keeps exactly 1.
				this.state = 1;
                isDownloading = false;
				gameObject.GetComponent<Button>().interactable = true;
				downloadProgress.gameObject.SetActive(false);
			}
			else if (this.state < 0)
			{
				Debug.Log("state become less than 0");
				this.isDownloading = false;
                downloadProgress.gameObject.SetActive(false);
				redownloadButton.SetActive(true);
			}
		}
	}

	public void PrepareForRedownloading()
	{
		downloadProgress.gameObject.SetActive(true);
		downloadProgress.SetState(1f);
		redownloadButton.SetActive(false);

		isDownloading = true;

		spriteIcon.clear();
	}

	/// <summary>
	/// Called as the tile leaves the scroll view. Deactivating the icon object keeps icons that are
	/// off screen inactive.
	/// </summary>
	public void OnBecomeInvisible()
	{
		if (spriteIcon.isActiveAndEnabled)
		{
			spriteIcon.gameObject.SetActive(false);
		}
	}

	public RectTransform GetRectTransform()
	{
		return GetComponent<RectTransform>();
	}

	public void OnBecomeVisible()
	{
		if (!spriteIcon.isActiveAndEnabled)
		{
			spriteIcon.gameObject.SetActive(true);
		}
	}
}
