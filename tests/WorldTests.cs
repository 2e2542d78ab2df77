/*
 * Plays levels of the World through its update loop to check setup, pickups, exits, damage, falls,
 * movement, gravity flips, shooting, the boss, battle mode and the intro. The helpers move the
 * player by writing x and y directly, then let one w.update handle whatever that position touches.
 * Game.Play and Game.Until run frames with scripted gamepad lines. As the tests show, -1 is the
 * hub, -2 the intro, -3 battle and 1 to 8 the worlds, and progress for world n is kept in
 * levelData row n − 1. The exit writes slot 5's save, so tests that leave a world delete
 * /Documents/save5.txt at the end.
 */
using System.IO;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using TiledMax;
using Xunit;

namespace PlatformerPrototype.Tests
{
	public class WorldTests
	{
		static int Doors (World w)
		{
			// Counts the doors: the inert entities whose behaviours include loading a level.
			return w.inert.Count (e => e.mind.Any (b => b is LoadsLevelBehaviour));
		}

		static void Touch (World w, Entity e)
		{
			// Puts the player on the entity's position and runs one update, in which the overlap
			// is handled.
			w.player.x = e.x;
			w.player.y = e.y;
			w.update ();
		}

		[Fact]
		public void LevelSetUpPlacesThePlayerAndCountsWhatItHolds ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);

			// World 1 starts the player at (32, 224), with two cards, two balloons and three
			// entries in guys.
			Assert.Equal (32, w.player.x);
			Assert.Equal (224, w.player.y);
			Assert.Equal (2, w.sdCount);
			Assert.Equal (2, w.balloonCount);
			Assert.Equal (new[] { 3, 4, 4, 5, 5 }, w.collectables.Select (e => e.collectValue).OrderBy (v => v));
			Assert.Equal (3, w.guys.Count);

			// Once the gun is owned its pickups show; a taken orb does not come back.
			state.hasGun = true;
			state.levelData [0, GameState.HAS_ALL_ORB] = true;
			// Setting clearAndSpawn makes the next update rebuild the level from the changed
			// state: the 3 is gone and a 6 appears.
			w.clearAndSpawn = true;
			w.update ();
			Assert.Equal (new[] { 4, 4, 5, 5, 6 }, w.collectables.Select (e => e.collectValue).OrderBy (v => v));
		}

		[Fact]
		public void HubDoorsOpenAsLevelsAreCompleted ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (-1, state);
			// With nothing completed, the hub has one door.
			Assert.Equal (1, Doors (w));

			state.levelData [0, GameState.HAS_ALL_COMPLETED] = true;
			w.clearAndSpawn = true;
			w.update ();
			// Door 2 and the battle door open.
			Assert.Equal (3, Doors (w));
			// The hub has no radar map even after a completion.
			Assert.DoesNotContain (w.inert, e => e.mind.Any (b => b is OpensMapBehaviour));
		}

		[Fact]
		public void EveryLevelHasMonstersOnItsPathAndARadarByTheStart ()
		{
			for (int level = 1; level <= 8; level++) {
				World w = Game.InLevel (level, new GameState (5));
				// Every world from 1 to 8 must have three things. The first is a crawler at the
				// start's height. The second is a guy narrower than 100 that drifts or shoots. The
				// third is a radar map less than 64 px right of the start; anything to its left
				// also passes. A 100-wide guy appears only from world 4 on.
				Assert.Contains (w.guys, g => g.y == w.starty && g.mind.Any (b => b is PlatformCrawlerBehaviour));
				Assert.Contains (w.guys, g => g.w < 100 && g.mind.Any (b => b is DriftBehaviour || b is ShootAtPlayerBehaviour));
				Assert.Contains (w.inert, e => e.mind.Any (b => b is OpensMapBehaviour) && e.x - w.startx < 64);
				Assert.Equal (level >= 4, w.guys.Any (g => g.w == 100));
			}
		}

		[Fact]
		public void CollectingCardsOpensTheExitAndPickupsDoWhatTheyGive ()
		{
			World w = Game.InLevel (2, new GameState (5));

			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_HEART));
			// A heart pickup here adds 20 to the score, starting from 0.
			Assert.Equal (20, w.gameState.score);

			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_ORB));
			Assert.True (w.gameState.hasWallJump);
			// World 2's orb grants wall jump and is recorded in levelData row 1.
			Assert.True (w.gameState.levelData [1, GameState.HAS_ALL_ORB]);

			Entity[] cards = w.collectables.Where (e => e.collectValue == CollectsBehaviour.COLLECT_SD).ToArray ();
			Touch (w, cards [0]);
			Assert.Equal (1, w.sdCollected);
			// One card of two leaves the exit closed; the second creates exactly one door, at
			// (endx, endy).
			Assert.Equal (0, Doors (w));
			Touch (w, cards [1]);
			Entity exit = w.inert.Single (e => e.mind.Any (b => b is LoadsLevelBehaviour));
			Assert.Equal ((w.endx, w.endy), ((int)exit.x, (int)exit.y));
		}

		[Fact]
		public void TheExitRecordsTheLevelAndLoadsTheHub ()
		{
			World w = Game.InLevel (1, new GameState (5));
			foreach (Entity card in w.collectables.Where (e => e.collectValue == CollectsBehaviour.COLLECT_SD).ToList ()) {
				Touch (w, card);
			}
			// Both cards but only one balloon of two are taken, so the balloon flag checked below
			// stays false.
			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_BALLOON));
			w.player.x = w.endx;
			w.player.y = w.endy;

			// One frame with Triangle held, then the loading screen's frame.
			Game.Input ("triangle", "");
			Director.Instance.Update ();
			w.update ();

			Assert.Equal (-1, w.currentLevelNumber);
			// The hub's map is 44 tiles wide.
			Assert.Equal (44, w.level.Width);
			Assert.True (w.gameState.levelData [0, GameState.HAS_ALL_COMPLETED]);
			Assert.False (w.gameState.levelData [0, GameState.HAS_ALL_BALLOONS]);
			// The completion is in slot 5's save as well as in memory.
			Assert.True (AppMain.loadState (5).levelData [0, GameState.HAS_ALL_COMPLETED]);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void ATouchCostsBrokenHeartsFirstAndAFallReturnsToTheStart ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);
			Entity guy = w.guys.First (g => g != w.player);
			// A broken heart is spent before a whole one, so the first touch leaves hearts at 3.
			state.brokenHearts = 1;

			Touch (w, guy);
			Assert.Equal ((0, 3), (state.brokenHearts, state.hearts));
			Assert.True (w.player.invulnerable > 0);

			// The first touch made the player invulnerable; zeroing it lets this next touch count.
			w.player.invulnerable = 0;
			Touch (w, guy);
			Assert.Equal (2, state.hearts);
			// Losing a whole heart drops a cracked-heart pickup.
			Assert.Contains (w.collectables, e => e.collectValue == CollectsBehaviour.COLLECT_CRACKED_HEART);

			// Two guys touching at once cost one heart, as one does.
			Entity other = w.guys.Last (g => g != w.player);
			other.x = guy.x;
			other.y = guy.y;
			w.player.invulnerable = 0;
			Touch (w, guy);
			Assert.Equal (1, state.hearts);
		}

		[Fact]
		public void StandingWhereTheCrawlerWalksEndsInDeathAndTheHubsHint ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);
			// At x = 200 the player stands on the crawler's path and, with no input, dies there.
			w.player.x = 200;

			Game.Until (w, x => x.currentLevelNumber != 1, "");
			Assert.Equal (-1, w.currentLevelNumber);
			// Dying sends the player to the hub with hearts back at 3.
			Assert.Equal (3, state.hearts);
			Game.Until (w, x => AppMain.text != "", "");
			// AppMain.text holds one line at a time in capitals, so the hub's first text is the
			// first line of string 40.
			Assert.Equal (I18N.getString (40).ToUpper ().Split ('\n') [0], AppMain.text);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void AFallIntoTheGapGoesBackToTheStartAndTheFourthKills ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);
			// A card is taken first to show that falls do not reset the level: sdCollected stays
			// 1.
			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_SD));
			w.player.x = w.startx;

			for (int fall = 1; fall <= 3; fall++) {
				Game.Until (w, x => x.player.y > 300, "right");
				Game.Until (w, x => x.player.y <= x.starty, "");
				// Each fall returns the player to startx and costs one whole heart, 3 − fall,
				// giving 2, 1 and then 0. The fourth fall ends the world.
				Assert.Equal ((w.startx, 3 - fall, 0, 1), ((int)w.player.x, state.hearts, state.brokenHearts, w.sdCollected));
			}
			Game.Until (w, x => x.currentLevelNumber != 1, "right");
			Assert.Equal (-1, w.currentLevelNumber);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void PlayerIsStoppedByWallsAndJumpsOverThem ()
		{
			World w = Game.InLevel (1, new GameState (5));

			// Under the low ceiling at the start a jump goes nowhere; a few steps on, one clears the gap.
			Game.Play (w, "cross");
			Assert.Equal (224, w.player.y);
			Game.Play (w, Game.Lines (8, "right").Concat (new[] { "right cross" }).Concat (Game.Lines (60, "right")).ToArray ());
			// The step at column 20 stops the walk.
			Assert.InRange (w.player.x, 280, 312);
			Assert.Equal (224, w.player.y);

			Game.Play (w, new[] { "right cross" }.Concat (Game.Lines (30, "right")).ToArray ());
			// Jumping while walking right clears the step and lands back at y 224.
			Assert.True (w.player.x > 340);
			Assert.Equal (224, w.player.y);
		}

		[Fact]
		public void GravityFlipsOnlyOnceItIsOwned ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (4, state);
			// The flip stone with the largest y; the player is put 16 px below it.
			Entity flip = w.inert.Where (e => e.mind.Any (b => b is FlipPlayerBehaviour)).OrderBy (e => e.y).Last ();
			w.player.x = flip.x;
			w.player.y = flip.y + 16;

			Game.Play (w, "triangle", "");
			// Without hasGravity, Triangle at the stone does nothing.
			Assert.False (w.player.yflip);

			// Flipped, the player falls to the ceiling, where a stone above flips them back.
			state.hasGravity = true;
			Game.Play (w, "triangle", "");
			Assert.True (w.player.yflip);
			Game.Play (w, Game.Lines (40));
			// Flipped, forty idle frames take the player to y 31. Triangle there flips them back,
			// and forty more frames land them at 224.
			Assert.Equal (31, w.player.y);
			Game.Play (w, new[] { "triangle" }.Concat (Game.Lines (40)).ToArray ());
			Assert.False (w.player.yflip);
			Assert.Equal (224, w.player.y);
		}

		[Fact]
		public void ShootingThePathsMonstersScoresEachKillInTheSave ()
		{
			GameState state = new GameState (5);
			state.hasGun = true;
			World w = Game.InLevel (1, state);
			// Three shots a press, as with two gun pickups: still one kill's score a monster.
			state.guns = 2;

			foreach (Entity guy in w.guys.Where (g => g != w.player).ToList ()) {
				// Kept in the air 40 pixels to the monster's left, facing it.
				Game.Until (w, x => {
					// Each time the predicate runs, it puts the player back 40 px left of the guy
					// at its height, with vertical speed zeroed so they do not fall. Square
					// alternates with an empty frame so each Square is a new press.
					x.player.x = guy.x - 40;
					x.player.y = guy.y;
					x.player.yv = 0;
					return !x.guys.Contains (guy);
				}, "square", "");
			}
			// The path's guys are worth 36 together, however many shots hit each one.
			Assert.Equal (36, state.score);

			foreach (Entity card in w.collectables.Where (e => e.collectValue == CollectsBehaviour.COLLECT_SD).ToList ()) {
				Touch (w, card);
			}
			w.player.x = w.endx;
			w.player.y = w.endy;
			Game.Until (w, x => x.currentLevelNumber != 1, "triangle", "");
			// The score from the kills is in the save written at the exit.
			Assert.Equal (36, AppMain.loadState (5).score);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void TheBossKillsWhoStandsUnderItAndIsWalkedPastToTheExit ()
		{
			World w = Game.InLevel (4, new GameState (5));
			// The boss is the only 100-wide guy. Standing at its x with no input kills the player
			// and sends them to the hub.
			w.player.x = w.guys.Single (g => g.w == 100).x;
			Game.Until (w, x => x.currentLevelNumber != 4, "");
			Assert.Equal (-1, w.currentLevelNumber);

			// loadLevel followed by one update sets world 4 up again.
			w.loadLevel (4);
			w.update ();
			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_SD));
			// From the foot of the step, past the boss room, to the exit.
			w.player.x = 360;
			w.player.y = 224;
			Game.Until (w, x => x.player.x >= x.endx - 4, "right");
			Game.Until (w, x => x.currentLevelNumber != 4, "triangle", "");
			// World 4's completion is stored in row 3 of levelData.
			Assert.True (AppMain.loadState (5).levelData [3, GameState.HAS_ALL_COMPLETED]);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void BattleKeepsTheBestOnlyWhenItIsBeaten ()
		{
			GameState state = new GameState (5);
			state.highBattleScore = 50;
			World w = Game.Start (state);
			// Loading, a blank frame, the splash skipped with Start, a blank frame.
			Game.Input ("", "", "start", "");
			w.loadLevel (-3);
			// A battle starts with time 40000.
			Assert.Equal (40000L, w.time);
			for (int i = 0; i < 40; i++) {
				w.update ();
			}
			// Forty updates are enough for more than one guy to be present.
			Assert.True (w.guys.Count > 1);

			state.battleScore = 70;
			// With time at 0, the next update ends the battle with 70, above the best of 50. The
			// results screen then reports a new best, and that best is saved.
			w.time = 0;
			Game.Input (Game.Lines (120).Concat (new[] { "start", "" }).ToArray ());
			w.update ();
			Assert.Contains ("SCORE: 70\\nBEST: 70\\nAND... A NEW BEST!", Game.Screen.ToString ());
			Assert.Equal (-1, w.currentLevelNumber);
			Assert.Equal (70, AppMain.loadState (5).highBattleScore);

			Game.Input ("", "", "start", "");
			w.loadLevel (-3);
			w.update ();
			state.battleScore = 70;
			w.time = 0;
			Game.Input ("", "start", "");
			w.update ();
			// A score equal to the best, 70, is not a new best: the best changes only when it is
			// beaten.
			Assert.False (w.newHigh);
			Assert.Equal (70, state.highBattleScore);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void IntroPortalCollapsesAndTheFaceSpeaksLineByLine ()
		{
			// As Main starts a slot that has not seen the intro.
			World w = Game.Start (new GameState (5));
			w.currentLevelNumber = -2;
			w.level = Map.Open ("/Application/resources/intro.tmx");
			w.gameState.intro = true;
			w.player.freeze = true;

			var spoken = new System.Collections.Generic.List<string> ();
			// Frames run until the player is unfrozen or 2000 frames have passed, and each new
			// non-empty text is recorded once.
			for (int i = 0; i < 2000 && w.player.freeze; i++) {
				w.update ();
				if (AppMain.text != "" && (spoken.Count == 0 || spoken [spoken.Count - 1] != AppMain.text)) spoken.Add (AppMain.text);
			}

			// The face speaks the intro string line by line in capitals, and the portal is gone at
			// the end.
			Assert.Equal (I18N.getString (I18N.GAME_INTRO).ToUpper ().Split ('\n'), spoken);
			Assert.False (w.player.freeze);
			Assert.DoesNotContain (w.inert, e => e.mind.Any (b => b is PortalBehaviour));
		}
	}
}
