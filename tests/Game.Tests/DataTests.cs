/*
 * Tests that drive the data classes as the game does. Most run in process: each calls
 * InProcess.Begin, adds a component with Make, and steps the native library's queued work with
 * Pump until a condition holds. The settings test instead starts the host as a separate process
 * twice through HostRun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalteVio;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The data layer over the native library, called as the game calls it.</summary>
    public class DataTests
    {
        /// <summary>
        /// Each call makes a new GameObject named after the type and returns the component added to
        /// it.
        /// </summary>
        static T Make<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        /// <summary>
        /// Gives up silently after 200 calls of upjUpdate, so a load that never finishes shows up
        /// as a failing assertion after the pump rather than as a hang.
        /// </summary>
        static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                UPJPlugin.upjUpdate();
        }

        [Fact]
        public void SettingsSurviveAReloadOfTheLibrary()
        {
            // Each Run starts a new host process on the same data folder, so the second Run reads
            // the values written by the first.
            var host = new HostRun();
            host.Run("call SharedData.SettingsSetInt test_int 42", "call SharedData.SettingsSetBool test_bool true");
            string output = host.Run("call SharedData.SettingsGetInt test_int 7", "call SharedData.SettingsGetBool test_bool false",
                "call SharedData.SettingsGetInt test_missing 7");
            // Expects the results in order: 42, True, then the default 7 for a key that was never
            // set; Windows carriage returns are removed first.
            Assert.Contains("=> 42\n=> True\n=> 7", output.Replace("\r", ""));
        }

        [Fact]
        public void DownloadedPackEnumeratesWithItsPictures()
        {
            InProcess.Begin();
            Processor.initializeShared();
            var data = Make<SharedData>();
            data.DownloadPack(1);
            // The download completes through the update pump, so the test waits until pack 1 is
            // listed with state 1 or more.
            Pump(() => data.SelectPackList().Any(p => p.pack_id == 1 && p.state >= 1));
            PackItem.PackInfo pack = data.SelectPackList().Single(p => p.pack_id == 1);
            Assert.Equal(1f, pack.state);
            List<PackPreviewItem.PictureInfo> pictures = data.SelectPackInfo(1);
            Assert.NotEmpty(pictures);
            // Every picture of the pack must exist as a file at the path upjPictureKey gives for
            // its id.
            Assert.All(pictures, picture => Assert.True(System.IO.File.Exists(UPJPlugin.upjPictureKey(picture.pictureId))));
        }

        [Fact]
        public void SaveWrittenPieceByPieceLoadsBack()
        {
            InProcess.Begin();
            var data = Make<GameData>();
            PackPreviewItem.PictureInfo picture = data.SelectPackInfo(0)[0];
            GameboardSettings.SetPackItemConfig(0, picture.pictureId, picture.pictureType, UPJPlugin.upjPictureKey(picture.pictureId));
            int save = data.SaveCreate(GameboardSettings.Config);
            var pieces = new PuzzleElement[2, 1];
            for (int x = 0; x < 2; x++)
            {
                pieces[x, 0] = Make<PuzzleElement>();
                // The grid coordinates are private fields, so reflection sets them: piece x sits
                // at grid (x, 0).
                typeof(PuzzleElement).GetField("_xGrid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pieces[x, 0], x);
                typeof(PuzzleElement).GetField("_yGrid", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(pieces[x, 0], 0);
            }
            // Piece 0 waits in list slot 3, while piece 1 lies on the board in group 2 with a
            // position, a rotation and a border.
            pieces[0, 0].inList = true;
            pieces[0, 0].ListId = 3;
            pieces[1, 0].group_id = 2;
            pieces[1, 0].positioned = new Vector2(1.5f, -2f);
            pieces[1, 0].rotation = PuzzleElement.Rotation.Down;
            pieces[1, 0].isBordered = true;
            // Time 12.5, previews 1 and borders 2 come back through the ref arguments, as the next
            // asserts check.
            data.SaveCurrentState(save, 12.5f, 1, 2, pieces);

            float time = 0; int previews = 0, borders = 0;
            List<Gameboard.Save> loaded = data.SaveLoad(save, ref time, ref previews, ref borders);
            Assert.Equal(12.5f, time);
            Assert.Equal(1, previews);
            Assert.Equal(2, borders);
            Assert.Equal(2, loaded.Count);
            Gameboard.Save listed = loaded.Single(s => s.xgrid == 0), placed = loaded.Single(s => s.xgrid == 1);
            // The list slot comes back as a negative group: ListId 3 is saved as group -3.
            Assert.Equal(-3, listed.group);
            Assert.Equal(2, placed.group);
            Assert.Equal(new Vector2(1.5f, -2f), new Vector2(placed.xpos, placed.ypos));
            Assert.Equal((int)PuzzleElement.Rotation.Down, placed.rotation);
            // isBordered true on piece 1 loads as flags 1.
            Assert.Equal(1, placed.flags);
        }

        [Fact]
        public void NewsContentParsesIntoNewsAndTheDailyPicture()
        {
            InProcess.Begin();
            var data = Make<SharedData>();
            IntPtr load = data.ContentLoadNews();
            IntPtr content = IntPtr.Zero;
            int stamp = 0;
            // ContentState is polled until it returns true, which fills in the content pointer and
            // the stamp.
            Pump(() => data.ContentState(load, ref content, ref stamp));
            Assert.NotEqual(IntPtr.Zero, content);
            // A single parsed JSON object feeds both the news parser and the daily-picture parser.
            var json = new LORRONEXJson(content);
            NewsItem.NewsInfo[] news = RequestData.ParseNews(json);
            Assert.NotEmpty(news);
            Assert.All(news, item => Assert.False(string.IsNullOrEmpty(item.title)));
            DailyInfo daily = RequestData.ParseDaily(json);
            Assert.NotNull(daily);
            Assert.False(string.IsNullOrEmpty(daily.pathFull));
        }

        [Fact]
        public void TextureRequestComesBackFromTheUpdatePumpWithThePictureSize()
        {
            InProcess.Begin();
            Processor.initializeShared();
            var data = Make<SharedData>();
            var scene = new Host.SceneSetup();
            var sprite = scene.Root<LORRONEXThreadedSprite>();
            sprite.showIndicator = false;
            // The scene is activated before the load so that the sprite takes part in the frame
            // updates.
            scene.Activate();
            Processor.shared.loadSpriteFile(sprite, UPJPlugin.upjPictureKey(data.SelectPackInfo(0)[0].pictureId));
            // Right after the request the width is still 0, so the size can only arrive through
            // the update pump.
            Assert.Equal(0, sprite.textureWidth);
            Pump(() => sprite.textureWidth > 0);
            // The first picture of pack 0 is 128 by 96 in the test data.
            Assert.Equal(128, sprite.textureWidth);
            Assert.Equal(96, sprite.textureHeight);
        }
    }
}
