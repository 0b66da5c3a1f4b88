/*
 * Computes the screen layout at startup in world units. From the view corners UL and LR, it takes
 * room for an ad banner when the user is not premium and splits the rest into a left game area and
 * a right side menu. It then places the timer, piece list, shadows, button group and masks inside
 * that menu. It also writes the board size and centre into GbParams and sets the static move-in
 * and move-out bounds. Awake refreshes the camera anchors before CalculateAnchors reads the
 * corners. Inside CalculateAnchors, the width ratio is chosen first and the game area built next,
 * because every later position is derived from them.
 */
using UnityEngine;

public class GameboardAnchors : MonoBehaviour {

    public Transform UL;
    public Transform LR;

    public Transform bannerUL;
    public Transform bannerLR;
    public GameObject banner;

    public Transform gb_gameArea_UL;
    public Transform gb_gameArea_LR;
    public Transform gb_LR;
    public Transform gb_UL;

    public Transform menuUL;
    public Transform menuLR;

    public Transform list_LR;
    public Transform list_UL;
    public tk2dUIMask slUpperMask;
    public tk2dUIMask slLowerMask;

    public Transform gbUMaskLR;
    public Transform gbUMaskUL;
    public Transform gbLMaskLR;
    public Transform gbLMaskUL;
    public Transform sltbUL;
    public Transform sltbLR;
    public Transform slltbUL;
    public Transform slltbLR;

    public Transform timerAnchor;

    public Transform buttonGroupUL;
    public Transform buttonGroupLR;

    /// <summary>
    /// These are static, so they are shared by all instances and replaced on each CalculateAnchors
    /// call.
    /// </summary>
    public static EvbeLio.MoveToBounds.TargetBounds moveInBounds;
    public static EvbeLio.MoveToBounds.TargetBounds moveOutBounds;

    public Transform slShadowTop;
    public Transform slShadowBottom;

     
    /// <summary>
    /// Top and bottom banner heights in world units; they stay 0 unless a top or bottom banner sets
    /// them. They shrink the board height and shift its centre.
    /// </summary>
    public float TabletBannerBottomHeight;
    public float TabletBannerTopHeight;
    public bool bannerLeft = true;
    

    private Vector2 gbULration;
    private Vector2 gbLRration;
    /// <summary>
    /// The share of the board width given to the game area; the rest becomes the side menu.
    /// </summary>
    private float gsDivededByGb_current;

    private readonly int bannerSpriteIdHorizontal = 22;
    /// <summary>
    /// Fractions of the board width trimmed from the left and right ends of a top or bottom banner:
    /// a width of 1000 trims 8 and 9 units.
    /// </summary>
    private readonly float bannerHorizontalStart = .008f;
    private readonly float bannerHorizontalEnd = 0.009f;


    /// <summary>
    /// Fractions of the menu's width and height that place the list corners; a 140 x 640 menu puts
    /// list_UL 33.2 units right of and 52.8 units below the menu's top-left corner.
    /// </summary>
    private readonly Vector2 listULpos = new Vector2(0.237097f, 0.0825f);
    private readonly Vector2 listLRpos = new Vector2(0.879032f, 0.649f);

    


    private float gameScreenWidth;
    private float gameScreenHeight;

    

    public static int GetSideMenuWidth()
    {
        // A constant; the layout below takes the menu width from ratios instead.
        return 140;

    }

    public void CalculateAnchors()
    {
        // World y grows upward, so the height is top minus bottom.
        gameScreenWidth = LR.position.x - UL.position.x;
        gameScreenHeight = UL.position.y - LR.position.y;

        Debug.Log("two screen size " + Screen.width + "x" + Screen.height);

        Debug.Log("tk2d cam res: " + gameScreenWidth + "x" + gameScreenHeight);

        


      
        // Must run before either Compose method, because ComposeGameArea reads
        // gsDivededByGb_current.
        DetermineSideMenuWidth();
        if (!GeneralSettings.IsPremium)
        {
            ComposeNonPremiumAnchors();
        }
        else
        {
            ComposePremiumAnchors();
        }



        float gb_ScrHeight = gb_gameArea_UL.position.y - gb_gameArea_LR.position.y;
        float gb_ScrWidth= gb_gameArea_LR.position.x - gb_gameArea_UL.position.x;
        
        float border_sum = TabletBannerTopHeight + TabletBannerBottomHeight;
        // Scales the game area to the board size: a 900 x 640 area with a 50-unit top banner gives
        // 882.18 x 571.5625 ((640 - 50) x 0.96875).
        GbParams.GameBoard = new Vector2(gb_ScrWidth * gbDividedByGba, (gb_ScrHeight - border_sum) * gbaHeieghDivByGbh);
        // The centre is the midpoint of the game area, shifted by half of the bottom height minus
        // the top height; a 50-unit top banner moves it down 25 units.
        GbParams.rootElementInitialOffset = new Vector2((gb_gameArea_LR.position.x + gb_gameArea_UL.position.x) / 2, (gb_gameArea_UL.position.y + gb_gameArea_LR.position.y + TabletBannerBottomHeight - TabletBannerTopHeight) / 2);

        

        // The menu fills the strip between the game area's right edge and the board's right edge,
        // over the board's full height.
        menuUL.position = new Vector3( gb_gameArea_LR.position.x, gb_UL.position.y, menuUL.position.z);

        menuLR.position =  new Vector3(gb_LR.position.x, gb_LR.position.y, menuLR.position.z);

        




        float menuWidth = menuLR.position.x - menuUL.position.x;
        float menuHeight = menuUL.position.y - menuLR.position.y;

        // Puts the timer about 56% of the way across the menu (1/1.77) and 5% of the way down from
        // its top.
        timerAnchor.position = new Vector3(menuUL.position.x + menuWidth / 1.77f, menuUL.position.y - menuHeight * 0.05f);


        // Converts the menu width from world units to pixels with the ratio Screen.width /
        // gameScreenWidth, then passes it to the ad as a negative offset.
        float width_px = menuWidth * Screen.width / gameScreenWidth;
        Debug.Log("menu width " + menuWidth + " offset px " + width_px);
        Advt.Intance.UpdateShowParamWithOffset(-(int)width_px);        

        list_UL.position =  new Vector3(menuUL.position.x + menuWidth * listULpos.x, menuUL.position.y - menuHeight * listULpos.y,0);

        list_LR.position = new Vector3(menuUL.position.x+menuWidth*listLRpos.x, menuUL.position.y - menuHeight *listLRpos.y,0);


        //shadows top & bottom
        float x_shadows = (list_LR.position.x + list_UL.position.x) / 2;
        slShadowTop.position = new Vector3(x_shadows, list_UL.position.y,
            slShadowTop.position.z);
        slShadowBottom.position = new Vector3(x_shadows, list_LR.position.y,
            slShadowBottom.position.z);
        //end shadow top & bottom


        //Pause button anchors
        buttonGroupUL.position = new Vector3(list_UL.position.x, list_LR.position.y-8);
        // The button group runs from 8 units below the list's bottom down to 21 units above the
        // menu's bottom.
        buttonGroupLR.position = new Vector3(list_LR.position.x, menuLR.position.y + 21);
        //end PB


        //gb slideMeter & gbMask!!!

        gbUMaskUL.position = gb_UL.position;
        gbUMaskLR.position = new Vector3(gb_gameArea_LR.position.x, gb_gameArea_UL.position.y);

        gbLMaskUL.position = new Vector3(gb_gameArea_UL.position.x, gb_gameArea_LR.position.y);
        gbLMaskLR.position = new Vector3(gb_gameArea_LR.position.x,gb_gameArea_LR.position.y, gb_gameArea_LR.position.z);

        // The upper side-list strip runs from the menu's left edge at the top of the screen down
        // to the list's top; the lower strip runs from the list's bottom to the board's
        // bottom-right corner.
        sltbUL.position = new Vector3(gb_gameArea_LR.position.x, UL.position.y);
        sltbLR.position = new Vector3(list_LR.position.x, list_UL.position.y);

        slltbUL.position = new Vector3(gb_gameArea_LR.position.x, list_LR.position.y);
        slltbLR.position = gb_LR.position;

        // A rectangle centred on the origin, the size of GbParams.LayerMaskDimension.
        moveInBounds = new EvbeLio.MoveToBounds.TargetBounds
            (new Vector2(-GbParams.LayerMaskDimension.x/2, GbParams.LayerMaskDimension.y/2), 
            new Vector2(GbParams.LayerMaskDimension.x/2, -GbParams.LayerMaskDimension.y/2));


        // A vertical segment 1400 units right of the layer mask's right edge, as tall as the list,
        // so it lies off the right side of the screen.
        moveOutBounds = new EvbeLio.MoveToBounds.TargetBounds
            (new Vector2(GbParams.LayerMaskDimension.x / 2 + 1400, list_UL.position.y),
            new Vector2(GbParams.LayerMaskDimension.x / 2 + 1400, list_LR.position.y));


        Vector3 mask_position;

        mask_position = list_UL.position;
        mask_position.z = GbParams.SideListLocalDepth;
        mask_position += GbParams.SideListMoverLocalDepth;

        // Only x and y of the computed vectors reach the masks; each mask keeps its own z.
        slUpperMask.transform.position = new Vector3(mask_position.x
            ,mask_position.y
            ,slUpperMask.transform.position.z);


        Vector3 lower_mask_position = list_LR.position;
        lower_mask_position.z = mask_position.z;
        slLowerMask.transform.position = new Vector3(lower_mask_position.x
            , lower_mask_position.y, slLowerMask.transform.position.z);

        // Both masks take the list's width; their heights come from the upper and lower strips set
        // above.
        slUpperMask.size.x = slLowerMask.size.x =  list_LR.position.x - list_UL.position.x;
        slUpperMask.size.y = sltbUL.position.y - sltbLR.position.y;

        slLowerMask.size.y = slltbUL.position.y - slltbLR.position.y;

        // Build is called after the sizes change so the masks take the new dimensions.
        slUpperMask.Build();
        slLowerMask.Build();



    }

    private void DetermineSideMenuWidth()
    {
        // Tablets get the larger ratio, which means a narrower side menu.
        if (GeneralSettings.IsTablet)
        {
            gsDivededByGb_current = gsDivededByGb_tablet;
        }
        else
        {
            gsDivededByGb_current = gsDivededByGb_phone;
        }

    }

    private void ComposeGameArea()
    {
        float gbWidth = gb_LR.position.x - gb_UL.position.x;
        gb_gameArea_UL.position = new Vector3(gb_UL.position.x, gb_UL.position.y, gb_gameArea_UL.position.z);
        // The game area is the left part of the board: on a phone, a 1000-wide board gives 874.06
        // units, leaving about 125.9 units for the menu.
        gb_gameArea_LR.position = new Vector3(gb_UL.position.x + gbWidth * gsDivededByGb_current, gb_LR.position.y, gb_gameArea_LR.position.z);

    }

    private void ComposeNonPremiumAnchors()
    {

        // Converts the banner's pixel size to world units: the longer side is scaled by the
        // screen's width ratio and the shorter side by its height ratio.
        float adSizeWorld = Mathf.Max(Advt.Intance.BannerSizePx.x, Advt.Intance.BannerSizePx.y) / Screen.width * gameScreenWidth;
        float adHeightWorld = Mathf.Min(Advt.Intance.BannerSizePx.x, Advt.Intance.BannerSizePx.y) / Screen.height * gameScreenHeight;
        float gbWidth = 0;

        


        Debug.Log("banner cam "+ adSizeWorld + "x" + adHeightWorld);


        switch (Advt.Intance.Position)
        {
            case Advt.BannerPosition.Left:
                adSizeWorld = (int)adSizeWorld;
                // A left banner pushes the board right by the banner's short side, and the banner
                // fills that strip over the full height.
                gb_UL.position = new Vector3(UL.position.x + adHeightWorld, UL.position.y, UL.position.z);
                gb_LR.position = LR.position;
                ComposeGameArea();
                bannerUL.position = (UL.position);
                bannerLR.position = new Vector3(UL.position.x + adHeightWorld, LR.position.y, LR.position.z);

                break;

            case Advt.BannerPosition.Right:
                adSizeWorld = (int)adSizeWorld;
                gb_UL.position = UL.position;
                // A right banner ends the board that far before the right edge, and the banner
                // fills the strip from the board's right edge to the screen's edge.
                gb_LR.position = new Vector3(LR.position.x - adHeightWorld, LR.position.y, LR.position.z);
                ComposeGameArea();
                bannerUL.position =  new Vector3(gb_LR.transform.position.x, gb_UL.transform.position.y, gb_UL.transform.position.z);
                bannerLR.position = (LR.position);
               

                break;

            case Advt.BannerPosition.Top:
                // Stores the banner height in world units. CalculateAnchors subtracts
                // it straight from world-space heights.
                TabletBannerTopHeight = adHeightWorld;
                // A top banner leaves the board at full screen size; the stored height is
                // subtracted later instead. The banner sits at the top of the game area, inset by
                // the margin fractions, using the horizontal sprite turned 180 degrees.
                gb_UL.position = UL.position;
                gb_LR.position = LR.position;
                gbWidth = gb_LR.position.x - gb_UL.position.x;
                ComposeGameArea();

                banner.GetComponent<tk2dSprite>().SetSprite(bannerSpriteIdHorizontal);
                banner.transform.Rotate(new Vector3(0, 0, 180));

                bannerUL.position = new Vector3(gb_gameArea_UL.position.x + gbWidth * bannerHorizontalStart, gb_gameArea_UL.position.y);

                bannerLR.position = new Vector3(gb_gameArea_LR.position.x - gbWidth * bannerHorizontalEnd, gb_gameArea_UL.position.y - adHeightWorld);


                break;

                case Advt.BannerPosition.Bottom:

                TabletBannerBottomHeight = adHeightWorld;

                // The same as the top case without the turn: the banner runs from the game area's
                // bottom up by adHeightWorld.
                gb_UL.position = UL.position;
                gb_LR.position = LR.position;
                gbWidth = gb_LR.position.x - gb_UL.position.x;
                ComposeGameArea();
                banner.GetComponent<tk2dSprite>().SetSprite(bannerSpriteIdHorizontal);
                bannerUL.position = new Vector3(gb_gameArea_UL.position.x + gbWidth * bannerHorizontalStart, gb_gameArea_LR.position.y + adHeightWorld);

                bannerLR.position = new Vector3(gb_gameArea_LR.position.x - gbWidth * bannerHorizontalEnd, gb_gameArea_LR.position.y);

                break;



        }
    }

    private void ComposePremiumAnchors()
    {
        // Premium users have no banner, so the whole view becomes the board.
        gb_UL.position = UL.position;
        gb_LR.position = LR.position;
        ComposeGameArea();

       
    }

   
    void Awake()
    {
        tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();

        // Passing true includes inactive anchors, so every anchor is updated before its position
        // is read.
        tk2dCameraAnchor[] anchors = cam.GetComponentsInChildren<tk2dCameraAnchor>(true);

        foreach (var item in anchors)
        {
            item.ForceUpdateTransform();
        }

        CalculateAnchors();
       
    }



    
    /// <summary>
    /// Game area width as a share of the board width, by device type.
    /// </summary>
    float gsDivededByGb_tablet = 0.903125f;
    float gsDivededByGb_phone = 0.8740625f;

    /// <summary>
    /// Scale factors from the game area to the board size stored in GbParams.GameBoard.
    /// </summary>
    float gbDividedByGba = 0.9802f;
    float gbaHeieghDivByGbh = 0.96875f;
    
}
