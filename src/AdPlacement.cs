/*
 * Holds named placement strings, each equal to its field name, grouped by the screen or event they
 * label; the fields are static and not readonly, so assigning one changes what every later reader
 * sees.
 */
using UnityEngine;

public class AdPlacement {
    public static string game_from_daily = "game_from_daily";
    public static string game_from_selectpack = "game_from_selectpack";
    public static string game_from_own = "game_from_own";
    public static string game_from_inprogress = "game_from_inprogress";

    public static string pause = "pause";
    public static string level_completed = "level_completed";
    public static string alttab = "alttab";

    public static string own_puzzle = "own_puzzle";
    public static string in_progress = "in_progress";
    public static string store = "store";

    public static string return_to_main = "return_to_main";
    public static string select_pack_from_store = "select_pack_from_store";
    public static string select_pack = "select_pack";


}
