/*
 * Holds two path strings and an integer id as plain public fields, with no behavior.
 */
using UnityEngine;

public class DailyInfo  {

    public string pathPreview;
    public string pathFull;
    public int id;
}
