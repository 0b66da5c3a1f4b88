/*
 * Holds shared static state for the game's scenes: scene identifiers, values left for the next
 * scene and placement flags. Its helpers format counts with spaced thousands and size a sliced
 * sprite as a progress bar. They also project a point onto a box edge and cut text to a line
 * limit. Others load the store from pending pack links and decide when to ask for a rating, using
 * per-version counters in plugin settings.
 */
using UnityEngine;

public static class GameUtils
{
	public static readonly GSSceneIdentifier sceneHome				= new GSSceneIdentifier("HomeScreen");
	public static readonly GSSceneIdentifier sceneSelectPack		= new GSSceneIdentifier("SelectPackScreen");
	public static readonly GSSceneIdentifier sceneStore				= new GSSceneIdentifier("StoreScreen");
    public static readonly GSSceneIdentifier sceneInProgress        = new GSSceneIdentifier("InProgressScreen");
	public static readonly GSSceneIdentifier sceneGame				= new GSSceneIdentifier("GameScreen");

	public static bool isFirstLaunch = false;

	public static string loadingSelectPackDailyPicture = null;
	public static int loadingSelectPackPacklId = -1;
	public static bool loadingSelectPackOwn = false;

	/// <summary>
	/// Set by processPackLins just before the store scene is loaded.
	/// </summary>
	public static int loadingStorePackId = -1;
    
	public static bool loadingHomeAchievements = false;
	
	public static bool progressWholeContent = false;

    /// <summary>
    /// Bit flags: each value is a separate power of two, so members can be combined; the obsolete
    /// members keep their bits.
    /// </summary>
    public enum ReTransformerMasks
    {
        [System.Obsolete]
        __Featured          =   1,
        [System.Obsolete]
        __NoFeatured        =   2,
        Banner              =   4,
        NoBanner            =   8,
        PhonePortrait       =   0x10,
        PadPortrait         =   0x20,
        PadLandscape        =   0x40,
        InProgress          =   0x80,
        NoInProgress        =   0x100
    };

	public static bool canProcessPlacementStore						= false;
	public static bool canProcessPlacementSelectPackFromHome		= false;
	public static bool canProcessPlacementSelectPackFromStore		= false;
	public static bool canProcessPlacementSelectPackFromGame		= false;
	public static bool canProcessPlacementOnStart					= false;
    public static bool canProcessPlacementInProgressFromGame = false;

    public static string creditsString(int credits){
        return string.Format("+{0}", countString(credits));
    }

    /// <summary>
    /// Builds digits right to left and puts a space before every fourth digit; 1234567 becomes "1
    /// 234 567".
    /// </summary>
    public static string countString(int count){
        if (count == 0)
            return "0";

        string convertedString = string.Empty;

        int digitsInBlock = 0;
        while (count != 0)
        {
            digitsInBlock++;
            if (digitsInBlock >= 4)
            {
                digitsInBlock = 1;
                convertedString = " " + convertedString;
            }
            convertedString = count % 10 + convertedString;
            count /= 10;
        }

        return convertedString;
    }

    /// <summary>
    /// Once whole_content reads true, it is kept in the static flag and in plugin settings, and
    /// later payloads no longer change it.
    /// </summary>
    public static void processProgress(System.IntPtr content)
    {
        if(content != System.IntPtr.Zero)
        {
            LORRONEXJson progress = new LORRONEXJson(content);
            if(progressWholeContent == false){
                progressWholeContent = progress["whole_content"].asBool;
                if(progressWholeContent){
                    UPJPlugin.upjSettingsSetBool("whole_content", true);
                }
            }
        }
    }

    public static void setSliceProgress(tk2dSlicedSprite slicedSprite, float progress, float maxDimension){
        // The minimum width is both side borders scaled by the picture size and fixed factors, so
        // progress 0 still shows both caps; progress 1 reaches maxDimension, and Mathf.Lerp clamps
        // progress outside 0-1.
        float border = (slicedSprite.borderLeft + slicedSprite.borderRight) *  GSUtils.pictureSize(slicedSprite).x * 100.0f * 1.25f;

        slicedSprite.dimensions = new Vector2(
            Mathf.Lerp(border, maxDimension, progress),
            slicedSprite.dimensions.y);        
    }

    /// <summary>
    /// Takes box0 as the low corner and box1 as the high corner. Returns where the ray from the
    /// center through p meets an edge, relative to the center. lerp gets how far p lies along that
    /// ray, from 0 at the center to 1 at the edge. For example, box (0,0)-(4,4) and p (3,2.5) give
    /// center (2,2), p offset (1,0.5), the right edge, the hit (2,1) and lerp 0.5.
    /// </summary>
    public static Vector2 intersectBox(Vector2 box0, Vector2 box1, Vector2 p, out float lerp){
        Vector2 c = Vector2.Lerp(box0, box1, 0.5f);

        // The axis with the larger offset from the center picks the edge; low edges come from box0
        // and high edges from box1.
        if(p.x > c.x){
            if(p.y > c.y){
                if(p.y - c.y < p.x - c.x){
                    p -= c;
                    box1 -= c;
                    lerp = p.x/box1.x;
                    return new Vector2(box1.x, p.y/p.x*box1.x);
                }else{
                    p -= c;
                    box1 -= c;
                    lerp = p.y/box1.y;
                    return new Vector2(p.x/p.y*box1.y, box1.y);
                }
            }else{
                if(c.y - p.y < p.x - c.x){
                    p -= c;
                    box1 -= c;
                    lerp = p.x/box1.x;
                    return new Vector2(box1.x, p.y/p.x*box1.x);
                }else{
                    p -= c;
                    box0 -= c;
                    lerp = p.y/box0.y;
                    return new Vector2(p.x/p.y*box0.y, box0.y);
                }
            }
        }else{
            if(p.y > c.y){
                if(p.y - c.y < c.x - p.x){
                    p -= c;
                    box0 -= c;
                    lerp = p.x/box0.x;
                    return new Vector2(box0.x, p.y/p.x*box0.x);
                }else{
                    p -= c;
                    box1 -= c;
                    lerp = p.y/box1.y;
                    return new Vector2(p.x/p.y*box1.y, box1.y);
                }
            }else{
                if(c.y - p.y < c.x - p.x){
                    p -= c;
                    box0 -= c;
                    lerp = p.x/box0.x;
                    return new Vector2(box0.x, p.y/p.x*box0.x);
                }else{
                    p -= c;
                    box0 -= c;
                    lerp = p.y/box0.y;
                    return new Vector2(p.x/p.y*box0.y, box0.y);
                }
            }
        }
    }

    /// <summary>
    /// Counts newlines in the formatted text. At the limitLines-th newline, it cuts four characters
    /// before it and appends "...". For example, limit 1 and "Hello world\nnext" give "Hello w...".
    /// Text with fewer breaks comes back formatted but uncut.
    /// </summary>
    public static string getTextLimitLines(tk2dTextMesh textMesh, string text, int limitLines)
    {
        text = textMesh.FormatText(text);

        int ctr = 0;

        for(int i=0; i<text.Length; ++i)
        {
            if(text[i] == '\n'){
                ++ctr;
                if(ctr >= limitLines){
                    if(i >= 4)
                    {
                        text = text.Substring(0, i - 4) + "...";
                    }else{
                        text = "...";
                    }
                    break;
                }
            }
        }
        return text;
    }

    /// <summary>
    /// Checks a link pack first, then a push pack, each queried with false and then read with true.
    /// A pending entry returns true even when its id is 0, and then no scene loads.
    /// </summary>
    public static bool processPackLins()
    {
        if(UPJPlugin.upjLinkGet("link_pack", false) != 0)
        {
            int pack_id = UPJPlugin.upjLinkGet("link_pack", true);
            if(pack_id != 0) {
                loadingStorePackId = pack_id;
                GSSceneLoader.sceneLoad(sceneStore, "load", null);
            }
            return true;
        }

        if(UPJPlugin.upjLinkGet("push_pack", false) != 0)
        {
            int pack_id = UPJPlugin.upjLinkGet("push_pack", true);
            if(pack_id != 0) {
                loadingStorePackId = pack_id;
                GSSceneLoader.sceneLoad(sceneStore, "load", null);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Each call raises the per-version counter. Calls 1-2 return false and call 3 returns true.
    /// Calls 4-6 return true for a roll of 200 or less out of 1-999, about 20%; later calls use
    /// 350, about 35%. Once the rated flag is set, it returns false without counting.
    /// </summary>
    public static bool checkNeedRate(){
        if(UPJPlugin.upjSettingsGetBool(string.Format("rated_{0}", UPJPlugin.upjAppVersion()), false))
            return false;

        string rated_counter = string.Format("rate_counter_{0}", UPJPlugin.upjAppVersion());

        uint counter = UPJPlugin.upjSettingsGetInt(rated_counter, 0) + 1;
        UPJPlugin.upjSettingsSetInt(rated_counter, counter);

        if(counter < 3)
            return false;
        if(counter == 3)
            return true;

        //! With probability
        if(counter < 7)
        {
            return UnityEngine.Random.Range(1, 1000) <= 200 ? true : false;
        }else{
            return UnityEngine.Random.Range(1, 1000) <= 350 ? true : false;
        }
    }

    public static void appRate()
    {
        // Stored before the rate request, so checkNeedRate stops asking for this version.
        UPJPlugin.upjSettingsSetBool(string.Format("rated_{0}", UPJPlugin.upjAppVersion()), true);

        UPJPlugin.upjRateApplication();
    }
}
