/*
 * Runs a background intro in which puzzle pieces start at random points in three regions and fly
 * one at a time, in random order, to 40 fixed target slots. Start places each piece, then launches
 * a coroutine that waits up to a second between moves. Piece i is always sent to coordinates[i],
 * so the serialized puzzles list must line up with the coordinate table.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BackgroundPuzzleAnimation : MonoBehaviour
{
    [SerializeField]
    private List<AnimObject> puzzles = new List<AnimObject>();
    private List<Vector2> coordinates;



    public BackgroundPuzzleAnimation() {
        coordinates = new List<Vector2> {
            new Vector2( 20, -15),
            new Vector2(113, -15),
            new Vector2(220,  -1),
            new Vector2(350, -22),
            new Vector2(462, -21),
            new Vector2(555,   0),
            new Vector2(687, -16),
            new Vector2(772,  -1),
            new Vector2( 24,-114),
            new Vector2(143,-117),
            new Vector2(247,-115),
            new Vector2(352, -97),
            new Vector2(468,-119),
            new Vector2(560, -93),
            new Vector2(687, -94),
            new Vector2(787,-100),
            new Vector2(  4,-188),
            new Vector2(118,-187),
            new Vector2(225,-205),
            new Vector2(360,-187),
            new Vector2(449,-206),
            new Vector2(576,-206),
            new Vector2(689,-188),
            new Vector2(761,-206),
            new Vector2( 20,-284),
            new Vector2(110,-302),
            new Vector2(225,-285),
            new Vector2(353,-285),
            new Vector2(455,-311),
            new Vector2(552,-306),
            new Vector2(688,-290),
            new Vector2(784,-305),
            new Vector2(  0,-395),
            new Vector2(121,-382),
            new Vector2(241,-403),
            new Vector2(354,-375),
            new Vector2(453,-384),
            new Vector2(554,-409),
            new Vector2(679,-385),
            new Vector2(774,-400),
        };
    }

	// Use this for initialization
	void Start ()
    {
        // The loop runs over coordinates rather than puzzles, so puzzles needs at least 40 entries
        // or this throws ArgumentOutOfRangeException.
        for (int i = 0; i < coordinates.Count; i++)
        {
            puzzles[i].SetInitialPosition(GenerateInitialPosition());
        }
        StartCoroutine(AnimationFlowController());
    }

    private IEnumerator AnimationFlowController()
    {
        List<int> indexes = new List<int>();
        for (int i = 0; i < puzzles.Count; i ++)
        {
            indexes.Add(i);
        }
        while (indexes.Count > 0)
        {
            yield return new WaitForSeconds(Random.Range(0, 1f));
            // Integer Random.Range excludes its upper bound, so this picks from all but the last
            // remaining entry; with one entry left, Range(0, 0) returns 0.
            int index = Random.Range(0, indexes.Count - 1);
            puzzles[indexes[index]].MoveToPosition(coordinates[indexes[index]]);
            // Removing the used index ends the loop once every piece has been sent.
            indexes.RemoveAt(index);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    Vector2 GenerateInitialPosition()
    {
        // Picks one of three regions with equal odds: 0 is a strip at x -251..-130, 1 is a band at
        // y 150..360, and 2 is a strip at x 1050..1080.
        int position = Random.Range(0, 3);
        if (position == 0)
            return new Vector2(Random.Range(-251, -130),Random.Range(-710, 270));
        else if (position == 1)
            return new Vector2(Random.Range(-130, 818), Random.Range(150, 360));
        return new Vector2(Random.Range(1050, 1080), Random.Range(-710, 270));
    }
}
