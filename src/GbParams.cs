/*
 * Holds static tuning values shared across the puzzle gameboard: depths, timings, camera layer
 * indices and sizes read by other classes.
 */
using UnityEngine;

public class GbParams
{
    public static float SideListLocalDepth = 70;
    public static Vector3 SideListMoverLocalDepth = new Vector3(0, 0, 1);

    public static float PuzzleFlushTime = 0.3f;
    public static float SideListOffsetTime = 0.3f;

    static string puzzleStaticCamView = "puzzleGameboardView";
    static string puzzleActiveCamView = "puzzleSideListView";

    /// <summary>
    /// NameToLayer runs once, when the class is first used, and yields -1 if no layer has that
    /// name.
    /// </summary>
    public static int ActiveViewLayer = LayerMask.NameToLayer(puzzleActiveCamView);
    public static int StaticViewLayer = LayerMask.NameToLayer(puzzleStaticCamView);

    public static readonly Vector2 LayerMaskDimension = new Vector2(898, 745);
    /// <summary>
    /// Fields without initializers read as zero until something assigns them.
    /// </summary>
    public static float SideListScaleFactor;

    public static float DefScreenRatio = 1.6f;
    public static Vector2 GameBoard;

    public static Vector2 rootElementInitialOffset;

    public static string PuzzleNamePrefix = "Puzzle_";
}
