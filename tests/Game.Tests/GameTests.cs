/*
 * Drives the Game scene end to end through HostRun command scripts and checks the text scenes it
 * prints. The command arrays build on one another: ToPicture reaches the start-game popup for one
 * picture, NewGame plays it and closes the help, and ResumeGame comes back through Select's
 * in-progress list. ListOrder, Cell, Place and Solve turn a saved game's shuffled list into drags
 * that fill the frame. Tests that resume first call NewSavedGame on the same host, so that a save
 * exists to resume.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.HostRun;

namespace Game.Tests
{
    /// <summary>
    /// The Game scene: a 3x4 classic puzzle of a built-in picture, started from the Select scene's
    /// start-game popup and resumed from its in-progress list. On the phone layout (a banner on the
    /// right) the side list's top slot is at (866, 1723), the preview button at (896, 522), and the
    /// board shows the 898 x 745 picture at scale 0.905 centred on (414.6, 960).
    /// </summary>
    public class GameTests
    {
        static readonly string[] ToPicture = InSelect.Concat(new[] { "call SelectPackMenu.OnPackClick 0", "wait 1",
            "call SelectPackMenu.OnPackPreviewClick 2", "wait 1", "call StartGamePopup.OnSizeClick _3x4" }).ToArray();
        /// <summary>
        /// The "_3x4" token is the one that NewSavedGame and the size test replace to start other
        /// puzzle sizes; every other command stays the same.
        /// </summary>
        static readonly string[] NewGame = ToPicture.Concat(new[] { "call SelectPackMenu.OnPlayClick", "wait 6", "call GameScreen.OnHelpCloseClick", "wait 1" }).ToArray();
        /// <summary>A later start: Main's Play (declining the rating it asks for every third time), the save in progress.</summary>
        static readonly string[] ResumeGame = BackToSelect.Concat(new[] {
            "call SelectPackMenu.OnProgressClick true", "wait 1", "call SelectPackMenu.OnPregressPlayClick 1", "wait 6" }).ToArray();

        static string[] Run(HostRun host, params IEnumerable<string>[] parts)
        {
            // The parts are flattened in order into a single script for the host. The tests read
            // the returned entries from the end, taking the last as the latest "show".
            return Shows(host.Run(parts.SelectMany(p => p).ToArray()));
        }

        /// <summary>The pieces in the side list, top first ("1x2": row 1, column 2).</summary>
        static List<string> ListOrder(string show)
        {
            // IndexOf returns -1 when the scroll list or its "buffer" marker is absent, and
            // Substring then throws, so this only works on a show of the Game scene.
            string list = show.Substring(show.IndexOf("GSScrollCtrl.mover"));
            // Only the text between the mover and the buffer is matched, so pieces already on the
            // board are not counted as list entries.
            return Regex.Matches(list.Substring(0, list.IndexOf("buffer")), @"Puzzle_(\d+x\d+)").Select(m => m.Groups[1].Value).ToList();
        }

        /// <summary>Where a piece ("row x column") lies in the frame of a puzzle of rows x columns.</summary>
        static string Cell(string piece, int rows = 3, int columns = 4)
        {
            string[] at = piece.Split('x');
            // The frame spans -449..449 by 372.5..-372.5 (half of 898 x 745), and rows count
            // downward. Example: "1x2" gives x = 414.57 + 0.905044 * (-449 + 2.5 * 224.5) = 516.2
            // and y = 960 + 0.905044 * (372.5 - 1.5 * 248.33) = 960.0. The invariant culture keeps
            // the decimal point a dot.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0} {1:0.0}",
                414.57 + 0.905044 * (-449 + (int.Parse(at[1]) + 0.5) * 898 / columns), 960 + 0.905044 * (372.5 - (int.Parse(at[0]) + 0.5) * 745 / rows));
        }

        /// <summary>Drags each piece from the list's top slot onto its cell of the frame.</summary>
        static IEnumerable<string> Place(IEnumerable<string> pieces, int rows = 3, int columns = 4)
        {
            foreach (string piece in pieces)
            {
                // Every drag starts at the top slot, so pieces must come in list order: each drag
                // removes the top entry and brings up the next.
                yield return "drag 866 1723 " + Cell(piece, rows, columns);
                yield return "wait 0.5";
            }
        }

        /// <summary>All pieces placed, then a tap on one: pieces that joined a loose one before any was framed drop into the frame.</summary>
        static IEnumerable<string> Solve(List<string> order, int rows = 3, int columns = 4)
        {
            // The extra tap is on the last piece's cell, which holds a piece once all have been
            // placed.
            return Place(order, rows, columns).Concat(new[] { "tap " + Cell(order.Last(), rows, columns) });
        }

        /// <summary>Starts a new game and leaves it: the save keeps the shuffled list, whose order is returned.</summary>
        static List<string> NewSavedGame(HostRun host, string size = "_3x4")
        {
            // The trailing "show" makes the last entry the fresh board, and its list is the
            // shuffled order that the save keeps.
            return ListOrder(Run(host, NewGame.Select(c => c.Replace("_3x4", size)), new[] { "show" }).Last());
        }

        static string[] Pieces(string show)
        {
            // Sorting makes the comparison independent of the order in which the scene lists its
            // objects.
            return show.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Puzzle_")).OrderBy(l => l).ToArray();
        }

        [Fact]
        public void PlayingDragsPiecesOutOfTheListAndShowsPreviewAndTimer()
        {
            string[] scenes = Run(new HostRun(), NewGame, new[] { "show", "drag 866 1723 300 900", "wait 1", "tap 300 900", "tap 300 900",
                "tap 896 522", "call Gameboard.OnOnlyBordersClick true", "wait 1", "show" });
            string before = scenes[scenes.Length - 2], after = scenes.Last();
            // A 3x4 puzzle has 12 pieces, and all of them start in the side list.
            Assert.Equal(12, Regex.Matches(before, "PuzzleElement in list").Count);
            Assert.Single(Regex.Matches(after, "PuzzleElement on board"));
            Assert.Contains("no rotate", before);
            Assert.Contains("Preview [Popup open", after);
            Assert.Contains("btnBordersUI [Toggle on]", after);
            Assert.Matches(@"minOne \[tk2dSprite sprite 10\]\s+minTwo \[tk2dSprite sprite 1[1-9]\]", after);
        }

        [Fact]
        public void DoubleTapTurnsAPieceWhenRotationIsOn()
        {
            string[] scenes = Run(new HostRun(), ToPicture, new[] { "call StartGamePopup.OnRotationChange true", "call SelectPackMenu.OnPlayClick", "wait 6",
                "drag 866 1723 300 900", "wait 1", "show", "tap 300 900", "tap 300 900", "wait 1", "show" });
            // Group 2 is empty for an unturned piece, which matches the "" key of the cycle.
            string turned(string show) => Regex.Match(show, @"PuzzleElement on board(, turned (\w+))?").Groups[2].Value;
            // One double tap should advance the turn one step around this cycle, wrapping from
            // Left back to unturned.
            var cycle = new Dictionary<string, string> { { "", "Right" }, { "Right", "Down" }, { "Down", "Left" }, { "Left", "" } };
            Assert.Equal(cycle[turned(scenes[scenes.Length - 2])], turned(scenes.Last()));
        }

        [Fact]
        public void LeavingAndResumingGivesBackTheSameBoard()
        {
            var host = new HostRun();
            List<string> order = NewSavedGame(host);
            // A new host is not made here: the save from NewSavedGame must persist for ResumeGame
            // to find it.
            string[] played = Run(host, ResumeGame, Place(order.Take(6)), new[] { "wait 1", "show", "key escape", "call GameScreen.OnTryExitClick",
                "call GameScreen.OnConfirmExitClick", "wait 3", "show" });
            string[] resumed = Run(host, ResumeGame, new[] { "show" });
            Assert.StartsWith("scene Select", played.Last());
            Assert.Contains("1 [GSInstantiatePoolItem, ProgressItem]", played.Last());
            Assert.Matches("framed|group of", played[played.Length - 2]);
            Assert.Equal(Pieces(played[played.Length - 2]), Pieces(resumed.Last()));
            // The six placed pieces came off the top, so the resumed list should be the rest in
            // the saved order.
            Assert.Equal(order.Skip(6), ListOrder(resumed.Last()));
        }

        [Fact]
        public void PauseMenuMovesPiecesAndRestartsTheBoard()
        {
            string[] scenes = Run(new HostRun(), NewGame, new[] { "tap 896 165", "call PauseMenu.OnSoundcValueChanged true", "call PauseMenu.OnColorValueChanged 3",
                "call Gameboard.OnMovePzlsToGameboardClick", "call GameScreen.OnHelpClick", "wait 1", "show", "call GameScreen.OnHelpCloseClick", "wait 1",
                "call AudioUtils.get_SoundEnabled", "call GameboardSettings.get_ThemeColorIndex",
                "key escape", "call GameScreen.OnTryRestartClick", "call GameScreen.OnConfirmRestartClick", "wait 6", "show" });
            string moved = scenes[scenes.Length - 2], restarted = scenes.Last();
            Assert.Equal(12, Regex.Matches(moved, "PuzzleElement on board").Count);
            Assert.Contains("PauseMenu [Popup, ", moved);
            Assert.Contains("Help [Popup open", moved);
            // Removing "\r" lets the check hold whatever line endings the output uses.
            Assert.Contains("=> False\n=> 3\n", moved.Replace("\r", ""));
            Assert.StartsWith("scene Game", restarted);
            Assert.Equal(12, Regex.Matches(restarted, "PuzzleElement in list").Count);
        }

        [Fact]
        public void CompletingThePuzzleFramesItReportsItOnceAndOpensTheResult()
        {
            var host = new HostRun();
            List<string> order = NewSavedGame(host);
            string[] scenes = Run(host, ResumeGame, Solve(order), new[] { "wait 1", "show", "wait 9", "show", "key escape", "wait 3", "show" });
            string framed = scenes[scenes.Length - 3], result = scenes[scenes.Length - 2];
            Assert.Equal(12, Regex.Matches(framed, "PuzzleElement framed, group of 12").Count);
            Assert.Contains("ResultPopup [Popup open", result);
            Assert.Contains("packName [Text \"Pets\"]", result);
            Assert.DoesNotContain("PuzzleElement", result);
            // The completion must be reported exactly once, even though the board is framed before
            // the result popup opens.
            Assert.Single(Regex.Matches(host.Reports(), "action=puzzle_completed"));
            Assert.True(File.Exists(Path.Combine(host.DataPath, "pictures", "share.jpg")));
            // The result popup leaves the finished game's config alone: back from a resumed game goes to Select.
            Assert.StartsWith("scene Select", scenes.Last());
        }

        [Fact]
        public void NextPictureAfterCompletionStartsThePacksNextPicture()
        {
            var host = new HostRun();
            List<string> order = NewSavedGame(host);
            string output = string.Join("", Run(host, ResumeGame, Solve(order), new[] { "wait 10", "call ResultPopupNextImage.PlayNextImage", "wait 6", "show" }));
            // (?s) lets the match cross lines. The backreference inside (?!\1) demands that the
            // second opened game has a different Image_ID from the first.
            Assert.Matches(@"Screen_Game_Opened .*Image_ID: (0-\w+)(?s).*Screen_Game_Opened .*Image_ID: (?!\1)0-\w+", output);
        }

        [Fact]
        public void DeepLinkDuringPlayCommitsTheSaveAndOpensTheStore()
        {
            var host = new HostRun();
            List<string> order = NewSavedGame(host);
            string[] scenes = Run(host, ResumeGame, Place(order.Take(3)), new[] { "call WELLATRODeepLink.onDeeplinkOpened jigsaw://open?p=2", "wait 3", "show" });
            Assert.StartsWith("scene Store", scenes.Last());
            Assert.Contains("\"active\": true", host.Data("library.json"));
        }
    
        [Fact]
        public void SolvingALargePuzzleWithoutPeekingEarnsSuperMemory()
        {
            var host = new HostRun();
            List<string> order = NewSavedGame(host, "_10x12");
            // Ten rows by twelve columns gives 120 pieces; the long wait leaves time for
            // completion to finish before the profile is read.
            Run(host, ResumeGame, Solve(order, 10, 12), new[] { "wait 20" });
            Assert.Contains("AchivementSuperMemory", host.Data("profile.json"));
        }

        [Fact]
        public void AFastFinishEarnsSmartFrom63TilesNotFrom42()
        {
            foreach (string size in new[] { "_6x7", "_7x9" })
            {
                var host = new HostRun();
                // Completion is called directly, without placing any pieces. Each size gets a
                // fresh host so that an achievement from the first run cannot carry over.
                Run(host, NewGame.Select(c => c.Replace("_3x4", size)), new[] { "call GameScreen.OnPuzzleCompleted", "wait 1" });
                // 6x7 is 42 tiles and 7x9 is 63, so only the second run should record
                // AchivementSmart.
                Assert.Equal(size == "_7x9", host.Data("profile.json").Contains("AchivementSmart"));
            }
        }
    }
}
