/*
 * Opens each of the game's full-screen modes by scripting gamepad frames with Game.Input: the
 * book, paddle ball, the radar map, credits, the pause menu and the save-slot menu. It then checks
 * the label lines the engine printed, read back from Game.Screen. Each script plays out within a
 * single call, either w.update or the AppMain menu method, because the mode runs its own frames
 * until it closes. A last printed line that is only a frame number means no labels were left on
 * screen, which is how the tests see that the mode closed. The last test checks every I18N string
 * against strings.txt and the font.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace PlatformerPrototype.Tests
{
	public class ScreenTests
	{
		/// <summary>
		/// Triangle on the level's thing that holds a T: one frame with Triangle, the loading
		/// screen's frame, then a blank frame and a frame for each character of the text typed first.
		/// </summary>
		static World Open<T> (int level, int typed, params string[] then)
		{
			GameState state = new GameState (5);
			state.levelData [0, GameState.HAS_ALL_COMPLETED] = true;
			World w = Game.InLevel (level, state);
			// Takes the first inert entity with a behaviour of type T and puts the player on it,
			// so that Triangle uses it.
			Entity thing = w.inert.First (e => e.mind.Any (b => b is T));
			w.player.x = thing.x;
			w.player.y = thing.y;

			Game.Input (new[] { "triangle", "", "" }.Concat (Game.Lines (typed)).Concat (then).ToArray ());
			// The first frame is read here, before w.update, so Triangle is held during that
			// update and the remaining frames are left for the opened screen.
			Director.Instance.Update ();
			w.update ();
			return w;
		}

		/// <summary>
		/// Start is released between the two presses, because a press counts only on a frame where
		/// the button was not held the frame before.
		/// </summary>
		static string[] StartPressed = { "start", "", "start", "" };

		static string Shown (int text)
		{
			// Render writes newlines as "\n", so expected text is escaped the same way.
			return I18N.getString (text).Replace ("\n", "\\n");
		}

		[Fact]
		public void BookTurnsPagesAndClosesOnStart ()
		{
			Open<OpensBookBehaviour> (-1, I18N.getString (I18N.BOOK_SPLASH).Length, new[] { "", "right", "" }.Concat (StartPressed).ToArray ());

			string screen = Game.Screen.ToString ();
			// Page 1 shows only a forward arrow; after Right, page 2 shows both arrows.
			Assert.Contains ("THE BOOK OF WORLDS | PAGE 1 > | " + Shown (I18N.CLOSE_BOOK) + " | " + Shown (I18N.LESSON_0), screen);
			Assert.Contains ("< PAGE 2 > | " + Shown (I18N.CLOSE_BOOK) + " | " + Shown (I18N.LESSON_1), screen);
			Assert.Matches ("[0-9]+\n$", screen);
		}

		[Fact]
		public void PaddleBallServesOnCrossAndClosesOnStart ()
		{
			Open<OpensPaddleBallBehaviour> (-1, I18N.getString (I18N.BOUNCE_INTRO).Length, new[] { "", "cross", "", "" }.Concat (StartPressed).ToArray ());

			string screen = Game.Screen.ToString ();
			// Before the serve the help line is shown; after Cross it is gone and only the score
			// and best remain.
			Assert.Contains ("| SCORE: 0 | BEST: 0 | CROSS: serve the ball | START: quit\n", screen);
			Assert.Contains ("| SCORE: 0 | BEST: 0\n", screen);
			Assert.Matches ("[0-9]+\n$", screen);
		}

		[Fact]
		public void RadarMapShowsItsKeyAndReturnsToTheLevelOnStart ()
		{
			World w = Open<OpensMapBehaviour> (1, I18N.getString (I18N.MAP_INTRO).Length, new[] { "" }.Concat (StartPressed).ToArray ());

			string screen = Game.Screen.ToString ();
			Assert.Contains ("| ORB | EXIT | MEMORY CARD | YOU | PRESS START\n", screen);
			Assert.Matches ("[0-9]+\n$", screen);

			float x = w.player.x;
			// Once the map closes, the level carries on: ten frames of Left move the player left
			// and the level stays 1.
			Game.Play (w, Game.Lines (10, "left"));
			Assert.Equal (1, w.currentLevelNumber);
			Assert.True (w.player.x < x);
		}

		[Fact]
		public void CreditsTypeBothTextsAndCloseOnStart ()
		{
			string credits = I18N.getString (I18N.CREDITS);
			// One blank frame per character, plus one more, lets the credits text finish typing
			// before Start is pressed.
			Open<OpensCreditsBehaviour> (-1, I18N.getString (I18N.CREDITS_SPLASH).Length, Game.Lines (credits.Length + 1).Concat (StartPressed).ToArray ());

			string screen = Game.Screen.ToString ();
			Assert.Contains ("| CREDITS\n", screen);
			Assert.Contains ("| " + Shown (I18N.CREDITS) + " | PRESS START\n", screen);
			Assert.Matches ("[0-9]+\n$", screen);
		}

		[Fact]
		public void PauseMenuContinuesOrLeavesForTheHub ()
		{
			World w = Game.InLevel (1, new GameState (5));

			Game.Input ("", "", "start", "");
			// Two blank frames, then Start on the first choice, Continue, so the level is
			// unchanged.
			AppMain.pauseMenu (w, AppMain.m);
			Assert.Contains ("| PAUSED | CONTINUE | LEAVE THIS WORLD\n", Game.Screen.ToString ());
			Assert.Equal (1, w.currentLevelNumber);

			// Down moves to Leave. Choosing it from world 1 goes to the hub (-1) and asks for the
			// level to be spawned anew.
			Game.Input ("", "down", "", "start", "", "");
			AppMain.pauseMenu (w, AppMain.m);
			Assert.Equal (-1, w.currentLevelNumber);
			Assert.True (w.clearAndSpawn);
			// Removes any slot 5 save file so it does not carry over into later steps or tests.
			File.Delete ("/Documents/save5.txt");

			// From the hub, leaving goes back to the title and the slot menu; slot 0, reset, starts the intro.
			Game.Input ("", "down", "", "start", "", "", "start", "", "", "start", "", "down", "", "down", "", "start", "", "up", "", "up", "", "start", "", "", "");
			AppMain.pauseMenu (w, AppMain.m);
			Assert.Equal ((-2, true), (w.currentLevelNumber, w.gameState.intro));
		}

		[Fact]
		public void SlotMenuLoadsCancelsAndDeletes ()
		{
			string path = "/Documents/save0.txt";
			// Slot 0's file is kept and put back in the finally block, so an existing save there
			// survives; if there was none, the file is deleted.
			byte[] kept = File.Exists (path) ? File.ReadAllBytes (path) : null;
			try {
				World w = Game.Start (new GameState (5));
				GameState saved = new GameState (0);
				saved.score = 77;
				AppMain.saveState (saved);

				Game.Input ("", "start", "", "start");
				AppMain.loadGameDraw (w, AppMain.m);
				// Each of the three slots shows Load, Cancel and Delete. Start on the first slot
				// and then on Load loads slot 0 with its score of 77.
				Assert.Contains ("| LOAD | CANCEL | DELETE | LOAD | CANCEL | DELETE | LOAD | CANCEL | DELETE\n", Game.Screen.ToString ());
				Assert.Equal ((0, 77L), (w.gameState.stateNumber, w.gameState.score));

				Game.Input ("", "start", "", "down", "", "start", "", "down", "", "start", "", "start");
				AppMain.loadGameDraw (w, AppMain.m);
				// This script ends by loading the second slot.
				Assert.Equal (1, w.gameState.stateNumber);

				Game.Input ("", "start", "", "down", "", "down", "", "start", "", "up", "", "up", "", "start");
				AppMain.loadGameDraw (w, AppMain.m);
				// Deleting slot 0 and loading it again gives a new state with score 0.
				Assert.Equal ((0, 0L), (w.gameState.stateNumber, w.gameState.score));
			} finally {
				if (kept == null) File.Delete (path);
				else File.WriteAllBytes (path, kept);
			}
		}

		[Fact]
		public void EveryStringHasItsLineAndFitsTheFont ()
		{
			FieldInfo[] constants = typeof (I18N).GetFields ().Where (f => f.IsLiteral).ToArray ();
			// strings.txt must have exactly one line for each constant of I18N.
			Assert.Equal (File.ReadAllLines ("/Application/resources/strings.txt").Length, constants.Length);

			Game.Start (new GameState (5));
			foreach (FieldInfo constant in constants) {
				foreach (string line in I18N.getString ((int)constant.GetValue (null)).Split ('\n')) {
					// Each line is drawn as written and in capitals, and the test passes only if
					// neither throws; the FontMap throws on a character it was not given.
					AppMain.th.drawCenter (line, 0, 0, Vector4.One, AppMain.scene);
					AppMain.th.drawCenter (line.ToUpper (), 0, 0, Vector4.One, AppMain.scene);
				}
			}
		}
	}
}
