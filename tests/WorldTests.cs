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
			return w.inert.Count (e => e.mind.Any (b => b is LoadsLevelBehaviour));
		}

		static void Touch (World w, Entity e)
		{
			w.player.x = e.x;
			w.player.y = e.y;
			w.update ();
		}

		[Fact]
		public void LevelSetUpPlacesThePlayerAndCountsWhatItHolds ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);

			Assert.Equal (32, w.player.x);
			Assert.Equal (224, w.player.y);
			Assert.Equal (2, w.sdCount);
			Assert.Equal (2, w.baloonCount);
			Assert.Equal (new[] { 1, 3, 4, 4, 5, 5 }, w.collectables.Select (e => e.collectValue).OrderBy (v => v));
			Assert.Equal (3, w.guys.Count);

			// Once the gun is owned its pickups show; a taken orb does not come back.
			state.hasGun = true;
			state.levelData [0, GameState.HAS_ALL_ORB] = true;
			w.clearAndSpawn = true;
			w.update ();
			Assert.Equal (new[] { 1, 4, 4, 5, 5, 6 }, w.collectables.Select (e => e.collectValue).OrderBy (v => v));
		}

		[Fact]
		public void HubDoorsOpenAsLevelsAreCompleted ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (-1, state);
			Assert.Equal (1, Doors (w));

			state.levelData [0, GameState.HAS_ALL_COMPLETED] = true;
			w.clearAndSpawn = true;
			w.update ();
			// Door 2 and the battle door open.
			Assert.Equal (3, Doors (w));
		}

		[Fact]
		public void CollectingCardsOpensTheExitAndPickupsDoWhatTheyGive ()
		{
			World w = Game.InLevel (1, new GameState (5));

			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_HEART));
			Assert.Equal (20, w.gameState.score);

			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_ORB));
			Assert.True (w.gameState.hasGun);
			Assert.True (w.gameState.levelData [0, GameState.HAS_ALL_ORB]);

			Entity[] cards = w.collectables.Where (e => e.collectValue == CollectsBehaviour.COLLECT_SD).ToArray ();
			Touch (w, cards [0]);
			Assert.Equal (1, w.sdCollected);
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
			Touch (w, w.collectables.First (e => e.collectValue == CollectsBehaviour.COLLECT_BALLOON));
			w.player.x = w.endx;
			w.player.y = w.endy;

			// One frame with Triangle held, then the loading screen's frame.
			Game.Input ("triangle", "");
			Director.Instance.Update ();
			w.update ();

			Assert.Equal (-1, w.currentLevelNumber);
			Assert.Equal (44, w.level.Width);
			Assert.True (w.gameState.levelData [0, GameState.HAS_ALL_COMPLETED]);
			Assert.False (w.gameState.levelData [0, GameState.HAS_ALL_BALOONS]);
			Assert.True (AppMain.loadState (5).levelData [0, GameState.HAS_ALL_COMPLETED]);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void ATouchCostsBrokenHeartsFirstAndAFallReturnsToTheStart ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (1, state);
			Entity guy = w.guys.First (g => g != w.player);
			state.brokenHearts = 1;

			Touch (w, guy);
			Assert.Equal ((0, 3), (state.brokenHearts, state.hearts));
			Assert.True (w.player.invunerable > 0);

			w.player.invunerable = 0;
			Touch (w, guy);
			Assert.Equal (2, state.hearts);
			Assert.Contains (w.collectables, e => e.collectValue == CollectsBehaviour.COLLECT_CRACKED_HEART);

			w.player.invunerable = 0;
			w.player.x = 100;
			w.player.y = (w.level.Height + 9) * 16;
			w.update ();
			Assert.Equal (1, state.hearts);
			Assert.Equal ((w.startx, w.starty), ((int)w.player.x, (int)w.player.y));

			// With no heart left a fall is death, and the hub loads with the hearts refilled.
			state.hearts = 0;
			w.player.y = (w.level.Height + 9) * 16;
			Game.Input ("");
			for (int i = 0; i < 102 && w.currentLevelNumber == 1; i++) {
				w.update ();
			}
			Assert.Equal (-1, w.currentLevelNumber);
			Assert.Equal (3, state.hearts);
			File.Delete ("/Documents/save5.txt");
		}

		[Fact]
		public void PlayerIsStoppedByWallsAndJumpsOverThem ()
		{
			World w = Game.InLevel (1, new GameState (5));

			Game.Play (w, Game.Lines (60, "right"));
			// The step at column 20 stops the walk.
			Assert.InRange (w.player.x, 280, 312);

			Game.Play (w, new[] { "right cross" }.Concat (Game.Lines (30, "right")).ToArray ());
			Assert.True (w.player.x > 340);
			Assert.Equal (224, w.player.y);
		}

		[Fact]
		public void GravityFlipsOnlyOnceItIsOwned ()
		{
			GameState state = new GameState (5);
			World w = Game.InLevel (4, state);
			Entity flip = w.inert.Single (e => e.mind.Any (b => b is FlipPlayerBehaviour));
			w.player.x = flip.x;
			w.player.y = flip.y + 16;

			Game.Play (w, "triangle", "");
			Assert.False (w.player.yflip);

			state.hasGravity = true;
			Game.Play (w, "triangle", "");
			Assert.True (w.player.yflip);
		}

		[Fact]
		public void ShotsHurtMonstersAndAKillScores ()
		{
			GameState state = new GameState (5);
			state.hasGun = true;
			World w = Game.InLevel (1, state);
			Entity guy = w.guys.First (g => g != w.player);

			Game.Play (w, "square", "");
			Assert.Single (w.bullets);

			w.bullets [0].x = guy.x;
			w.bullets [0].y = guy.y;
			w.update ();
			Assert.Equal (40, guy.health);
			Assert.Empty (w.bullets);

			guy.health = 20;
			w.shoot (w.player);
			w.update ();
			w.bullets [0].x = guy.x;
			w.bullets [0].y = guy.y;
			w.update ();
			Assert.DoesNotContain (guy, w.guys);
			Assert.Equal (18, state.score);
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
			Assert.Equal (40000L, w.time);
			for (int i = 0; i < 40; i++) {
				w.update ();
			}
			Assert.True (w.guys.Count > 1);

			state.battleScore = 70;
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
			for (int i = 0; i < 2000 && w.player.freeze; i++) {
				w.update ();
				if (AppMain.text != "" && (spoken.Count == 0 || spoken [spoken.Count - 1] != AppMain.text)) spoken.Add (AppMain.text);
			}

			Assert.Equal (I18N.getString (I18N.GAME_INTRO).ToUpper ().Split ('\n'), spoken);
			Assert.False (w.player.freeze);
			Assert.DoesNotContain (w.inert, e => e.mind.Any (b => b is PortalBehaviour));
		}
	}
}
