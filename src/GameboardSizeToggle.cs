/*
 * Inspector data holding a board size and a flag for whether it is active.
 */
using UnityEngine;

public class GameboardSizeToggle : MonoBehaviour {

    public GameboardSettings.GameSize gameSize;

    public bool isActive;
}
