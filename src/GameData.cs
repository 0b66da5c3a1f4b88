/*
 * Wraps a native plugin's puzzle save storage: it creates a save from the board config, writes
 * every piece between a begin call and a commit call, reads pieces back through a static callback,
 * and deletes or completes saves. It also sends completion reports. When fake is true, each save
 * method returns without calling the plugin: SaveCreate gives 0 and SaveLoad gives an empty list.
 * Loading points a static field at this instance for the length of the native call, so the
 * callback can fill this instance's list.
 */
using AOT;
using System;
using System.Collections.Generic;

public class GameData : SharedData
{
	public bool fake;

	private static UPJPlugin.DelegateEnumerateSaveElements saveElementsCallback;

	// get current saves that should be displayed in gameboard;
	private List<Gameboard.Save> frameSaves = new List<Gameboard.Save>();

	public int SaveCreate(GameboardSettings.GameboardConfig config)
	{
        if (fake)
        {
            return 0;
        }
		// Rotation goes as 1 or 0 and shape and size as enum ints; the plugin's int result is
		// returned unchanged.
		return UPJPlugin.upjSaveCreate(config.ActivePictureId, config.ActiveRotation?1:0, (int)config.ActiveGameShape, (int)config.ActiveGameSize);
	}

	public void SaveCurrentState(int saveId,
	                             float time, int counterPreview, int counterBorder,
	                             PuzzleElement[,] elements)
	{
        if (fake)
        {
            return;
        }


        // The upjSaveBegin, upjSaveAdd and upjSaveCommit calls form one batch for saveId, so they
        // must stay in this order; elements must not be null.
        UPJPlugin.upjSaveBegin();
		foreach (PuzzleElement element in elements) {
			// A piece still in the side list is stored with its ListId negated in the group slot
			// (ListId 5 is stored as -5); any other piece stores its group_id.
			UPJPlugin.upjSaveAdd(element.inList? -element.ListId : element.group_id,
			                     element.xGrid, element.yGrid,
			                     element.positioned.x, element.positioned.y,
			                     (int)element.rotation,
			                     element.isBordered ? 1 : 0);
		}
		if (!UPJPlugin.upjSaveCommit(saveId, time, counterPreview, counterBorder)) {
		}
	}

	public void SaveCommit(int saveId,
	                       float time, int counterPreview, int counterBorder)
	{
        if (fake)
        {
            return;
        }


        // Writes only the timer and counters for saveId, with no piece batch.
        UPJPlugin.upjSaveCommitActive(saveId, time, counterPreview, counterBorder);
	}

	/// <summary>
	/// The attribute lets native code call this static method on ahead-of-time compiled platforms;
	/// because the callback is static, it reaches the instance through
	/// __ProcessorEnumerateSaveElements.
	/// </summary>
	[MonoPInvokeCallback (typeof(UPJPlugin.DelegateEnumerateSaveElements))]
	private static void __DelegateEnumerateSaveElements(int xgrid, int ygrid,
	                                            int group,
	                                            double xpos, double ypos,
	                                            int rotation, int flags) {
		// Double positions are narrowed to float; this works only while SaveLoad has the static
		// field set.
		__ProcessorEnumerateSaveElements.frameSaves.Add (new Gameboard.Save () {
			xgrid = xgrid,
			ygrid = ygrid,
			group = group,
			xpos = (float) xpos,
			ypos = (float) ypos,
			rotation = rotation,
			flags = flags
		});
	}

	public List<Gameboard.Save> SaveLoad(int saveId,
	                                     ref float time, ref int previewCounter, ref int borderCounter)
	{
		if (fake) {
			return new List<Gameboard.Save>();
		}
        
		// The same list object is cleared and returned on every load, so a list a caller kept from
		// an earlier load is emptied here.
		frameSaves.Clear ();

		__ProcessorEnumerateSaveElements = this;
		// The ref arguments receive the saved timer and the preview and border counters.
		UPJPlugin.upjSaveLoad(saveId,
		                      __DelegateEnumerateSaveElements,
		                      ref time, ref previewCounter, ref borderCounter);
		__ProcessorEnumerateSaveElements = null;
		return frameSaves;
	}

	public void SaveDelete(int saveid, bool deleteSourcePic = false)
	{
        if (fake)
        {
            return;
        }
        // Passes false as the second flag; CompleteSave passes true.
        UPJPlugin.upjSaveDelete(saveid, false, deleteSourcePic);
	}
	
	public void CompleteSave(int saveid,
			                 float timer, int previewCounter, int borderCounter,
	                         bool deleteSourcePic)
	{
        if (fake)
        {
            return;
        }

        // The completion is recorded before the save is deleted, and the activity report follows.
        UPJPlugin.upjSaveCompleted(saveid, timer, previewCounter, borderCounter);

        UPJPlugin.upjSaveDelete(saveid, true, deleteSourcePic);

		SendActivityReport ();
	}

	public void SendCompletedPuzzle(GameboardSettings.GameboardConfig config, float time) {
		
		int pieces = GameboardSettings.GameSizeToPieceCount (config.ActiveGameSize);
        string puzzleType = string.Empty;
        // OwnCamera and OwnLibrary share the label "own"; any type not listed falls back to
        // "pack".
        switch (config.PictureType)
        {
            case GameboardSettings.PictureType.Daily:
                puzzleType = "daily";
                break;

            case GameboardSettings.PictureType.Pack:
                puzzleType = "pack";
                break;

            case GameboardSettings.PictureType.OwnCamera:
            case GameboardSettings.PictureType.OwnLibrary:
                puzzleType = "own";
                break;
            case GameboardSettings.PictureType.Facebook:
                puzzleType = "fb";
                break;
            default:
                puzzleType = "pack";
                break;
        }

		string shape = config.ActiveGameShape.ToString().ToLower();

		string pic_id = PictureIdenty (config.ActivePictureId);

		// The time is cast to int, which truncates it: 93.7 becomes 93. Identity becomes "None"
		// when the plugin gives no identity.
		UPJPlugin.upjContentLoad ("action=puzzle_completed&time=" + (int)(time) 
		                          + "&puzzle_type=" + puzzleType
		                          + "&image_size=" + pieces
		                          + "&image_type=" + shape
                                  + "&rotation=" + (config.ActiveRotation ? 1: 0)
		                          + "&identity=" + PictureIdenty(config.ActivePictureId)
		                          , false, null);

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add(EventUserPropertiesNames.InGameTime, GeneralSettings.InGameTime.ToString());
        parameters.Add(EventUserPropertiesNames.SolvedPuzzlesCount, (GeneralSettings.CompletedCount + 1).ToString());

		string pictureName = string.IsNullOrEmpty (pic_id) ? config.PicturePath : pic_id;
		string packId = config.ActivePackId.ToString ();

    }

	public static string PictureIdenty(int picId) {
		string pictureIdentify = UPJPlugin.upjPictureIdentity(picId);
		// A null or empty identity from the plugin becomes "None".
		return (string.IsNullOrEmpty(pictureIdentify) ? "None" : pictureIdentify);
	}

	public static void SendActivityReport() {
		// Reads the piece count from the global GameboardSettings.Config, not from a passed
		// config.
		int g = GameboardSettings.GameSizeToPieceCount(GameboardSettings.Config.ActiveGameSize);
		EventManager.SendUserReport();
		EventManager.TrackPlayTime();
		EventManager.TrackCompleteCount(g);
	}

	/// <summary>
	/// Set only during SaveLoad's native call, so the static callback knows which instance's
	/// frameSaves to fill.
	/// </summary>
	private static GameData __ProcessorEnumerateSaveElements = null;
}
