/*
 * Decides which help dialogs to show and remembers which ones were shown. Step flags are OR-ed
 * into static state loaded from GeneralSettings and written back before the dialog opens, so each
 * step appears at most once even if its dialog cannot be found. Dialogs are found by matching
 * their index to the flag value, and the cached list is rebuilt from the scene on a miss.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpManager : MonoBehaviour 
{
    private static HelpManager instance = null;

    public float SelectPackPosition = -1;
	
	private List<HelpDialog> dialogs = new List<HelpDialog>();
	
	public enum SelectHelpState : int
	{
		None 		= 0,
		ChoosePack  = 1,
		ChoosePicture = 2,
		TopControls = 4,
		Own = 8,
		
		Completed    = 17
	}
	public enum StoreHelpState : int
	{
		None 		= 0,
		CategoryAndPack = 1,
		Downloads 	= 2,

		
		Completed    = 1 + 2
	}

	private bool isCompleted = false;
	
	/// <summary>
	/// Creates a HelpManager on a new GameObject if none is registered yet. A manager placed in the
	/// scene registers itself in Start, replacing the stored instance.
	/// </summary>
	public static HelpManager Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject manager = new GameObject ("HelpManager");
				manager.AddComponent<HelpManager> ();
				
				HelpManager tutorialManager = manager.GetComponent<HelpManager> ();
				tutorialManager.Init ();
				instance = tutorialManager;
			}
			
			return instance;
		}
	}
	
	public void Init()
	{
		selectState = GeneralSettings.SelectHelpState;
        storeState = GeneralSettings.StoreHelpState;
        gameboardState = GeneralSettings.GameboardHelpState;
	}

    void Start()
    {
        instance = this;
        Init();
    }

    // Update is called once per frame
    void Update () 
	{
	}

    private static int selectState;
    private static int storeState;
    private static int gameboardState;

    public void TryShowSelect(SelectHelpState state)
    {
        if (selectState == (int)SelectHelpState.Completed)
            return;

        int search = (int)state;
        if ((selectState & search) != search)
        {
            // TopControls is held back until both ChoosePack and ChoosePicture have been shown.
            // With a state of 1 the call returns without recording anything; with a state of 3 it
            // proceeds.
            if (state == SelectHelpState.TopControls && (selectState & (int)(SelectHelpState.ChoosePack | SelectHelpState.ChoosePicture))
                != (int)(SelectHelpState.ChoosePack | SelectHelpState.ChoosePicture))
            {
                return;
            }

            selectState |= search;
            GeneralSettings.SelectHelpState = selectState;
            Debug.Log("show: " + search + "selectState: " + selectState);
            TryOpenDialog(search);
        }
    }

    //storeState
    public void TryShowStore(StoreHelpState state)
    {
        // Completed is 3, meaning both store steps, so once both have been shown later calls
        // return at once.
        if (storeState == (int)StoreHelpState.Completed)
            return;

        int search = (int)state;
        if ((storeState & search) != search)
        {
            storeState |= search;
            GeneralSettings.StoreHelpState = storeState;

            TryOpenDialog(search);
        }
        else
        {
            Debug.Log("already shown " + search.ToString());
        }
    }

	//gameboardState
    public bool TryShowGameBoard()
    {
        // Uses 0 for not shown and 1 for shown. On the first call it records 1, opens the dialog
        // with index 0 and returns whether that dialog was found.
        if (gameboardState == 1)
            return false;
        if (gameboardState == 0)
        {
            gameboardState = GeneralSettings.GameboardHelpState = 1;
            return TryOpenDialog(0);
        }
        return false;
    }

    private HelpDialog FindDialog(int index)
    {
        for (int i = 0; i < dialogs.Count; i++)
        {
            if (dialogs[i].index == index)
                return dialogs[i];
        }
        return null;
    }

    /// <summary>
    /// On a cache miss the list is rebuilt once from the scene and searched again, which picks up
    /// dialogs that appeared since the last search.
    /// </summary>
    private bool TryOpenDialog(int index)
    {
        var dialog = FindDialog(index);
        if (dialog == null)
        {
            RefreshDialogList();
            dialog = FindDialog(index);
        }

        if (dialog != null)
        {
            dialog.Open();
            return true;
        }

        Debug.Log("help dialog index " + index + " not found"); 
        return false;
    }

	private void RefreshDialogList()
	{
		dialogs.Clear ();

		// Finds only active HelpDialog objects, so a dialog whose object is inactive is reported
		// as not found.
		var helps = Object.FindObjectsOfType<HelpDialog> ();
		dialogs = new List<HelpDialog>(helps);
	}
}
