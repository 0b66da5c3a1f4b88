/*
 * A SharedData subclass that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainData : SharedData
{
}
