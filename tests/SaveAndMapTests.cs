/*
 * Checks that a slot saved by AppMain.saveState reads back through AppMain.loadState, and that a
 * cut-short file, a changed first line or a missing file each give a new state instead. It then
 * checks TiledMax's Map on the intro map: its size, tile lookups, reads outside the grid, and the
 * sprites that rawdraw and rawdraw_para add to a list. The save test works on slot 5's file in
 * /Documents and deletes it at the end, so no slot 5 save is left behind. The drawing tests call
 * Game.Start first, and the background test reads its map through AppMain.m.
 */
using System.IO;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using TiledMax;
using Xunit;

namespace PlatformerPrototype.Tests
{
	public class SaveAndMapTests
	{
		const string Slot5 = "/Documents/save5.txt";

		[Fact]
		public void SavedStateLoadsBackAndABrokenFileGivesAFreshState ()
		{
			GameState saved = new GameState (5);
			saved.maxHearts = 5;
			saved.score = 1234;
			saved.intro = true;
			saved.hasShift = true;
			saved.hasGun = true;
			saved.highBattleScore = 99;
			saved.levelData [5, 1] = true;
			saved.levelData [2, 0] = true;
			saved.levelData [7, 2] = true;
			AppMain.saveState (saved);

			GameState loaded = AppMain.loadState (5);
			Assert.Equal (5, loaded.maxHearts);
			// Hearts were never set before saving, yet the loaded state has them equal to
			// maxHearts, 5 here.
			Assert.Equal (5, loaded.hearts);
			Assert.Equal (1234, loaded.score);
			Assert.Equal (99, loaded.highBattleScore);
			Assert.Equal (new[] { true, true, false, true, false }, new[] { loaded.intro, loaded.hasShift, loaded.hasGravity, loaded.hasGun, loaded.hasWallJump });
			Assert.Equal (saved.levelData.Cast<bool> (), loaded.levelData.Cast<bool> ());

			string[] lines = File.ReadAllLines (Slot5);
			// Keeping only the first 40 lines must count as a broken file, so the score falls back
			// to 0.
			File.WriteAllLines (Slot5, lines.Take (40));
			Assert.Equal (0, AppMain.loadState (5).score);

			lines [0] = "SAVE";
			File.WriteAllLines (Slot5, lines);
			Assert.Equal (0, AppMain.loadState (5).score);

			File.Delete (Slot5);
			GameState fresh = AppMain.loadState (5);
			Assert.Equal (5, fresh.stateNumber);
			Assert.Equal (3, fresh.maxHearts);
			Assert.False (fresh.intro);
		}

		[Fact]
		public void MapReadsItsLayersAndReadsZeroOutside ()
		{
			Map m = Map.Open ("/Application/resources/intro.tmx");

			Assert.Equal (32, m.Width);
			Assert.Equal (10, m.Height);
			// The start (object id 8) on layer 5, the floor under it on the collision layer 3.
			Assert.Equal (9, m.getTileId (3, 8, 5));
			Assert.Equal (0, m.getTileId (3, 8, 3));
			Assert.NotEqual (0, m.getTileId (3, 9, 3));
			// Column -1, column 32 (the Width) and row 10 (the Height) all read 0 instead of
			// throwing.
			Assert.Equal (0, m.getTileId (-1, 9, 3));
			Assert.Equal (0, m.getTileId (32, 9, 3));
			Assert.Equal (0, m.getTileId (3, 10, 3));

			m.setTileId (3, 8, 5, 0);
			// Writing outside the grid must not throw.
			m.setTileId (40, 40, 5, 7);
			Assert.Equal (0, m.getTileId (3, 8, 5));
		}

		[Fact]
		public void MapDrawsEachCellAtItsPixelWithItsSpriteCell ()
		{
			Game.Start (new GameState (5));
			Map m = Map.Open ("/Application/resources/intro.tmx");

			RawSpriteTileList drawn = new RawSpriteTileList (null);
			m.rawdraw (-8, 4, 1, drawn, 0, 8, 2, 12);
			RawSpriteTileList expected = new RawSpriteTileList (null);
			// The expected list holds only cells (0,8), (0,9) and (1,9) of layer 1. Each is a
			// 16×16 tile at the offset plus 16 px per column and row, with id − 1 split over a
			// 32-wide sheet. For example, cell (1, 9) lands at (-8 + 16, 4 + 144) = (8, 148).
			foreach (var (cx, cy) in new[] { (0, 8), (0, 9), (1, 9) }) {
				int id = m.getTileId (cx, cy, 1) - 1;
				AppMain.drawTile16 (-8 + cx * 16, 4 + cy * 16, 16, 16, id % 32, id / 32, expected);
			}
			Assert.Equal (expected.Sprites, drawn.Sprites);

			RawSpriteTileList whole = new RawSpriteTileList (null);
			m.rawdraw (0, 0, 1, whole);
			Assert.Equal (2 * 10 + 30, whole.Sprites.Count);
		}

		[Fact]
		public void BackgroundStripRepeatsAcrossTheViewAndMovesWithThePhase ()
		{
			Game.Start (new GameState (5));
			Map m = AppMain.m;

			RawSpriteTileList still = new RawSpriteTileList (null);
			m.rawdraw_para (0, 0, 2, 26, 16, 0f, still, 480, 272);
			RawSpriteTileList moved = new RawSpriteTileList (null);
			m.rawdraw_para (0, 0, 2, 26, 16, 8f, moved, 480, 272);

			float[] left = still.Sprites.Select (s => s.Quad.Bounds.Min.X).ToArray ();
			// The strip is 26 cells of 16 px, 416 px wide. Its copies start at 16 and 432, and the
			// next one, at 848, lies past the 480-px view. A phase of 8 moves every copy 8 px
			// left.
			Assert.Contains (16f, left);
			Assert.Contains (16 + 26 * 16f, left);
			Assert.DoesNotContain (16 + 2 * 26 * 16f, left);
			Assert.Contains (8f, moved.Sprites.Select (s => s.Quad.Bounds.Min.X));
			Assert.Contains (8 + 26 * 16f, moved.Sprites.Select (s => s.Quad.Bounds.Min.X));
		}
	}
}
