using System;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using TiledMax;
using Xunit;

// AppMain's state is static: one test at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace PlatformerPrototype.Tests
{
	/// <summary>
	/// Sets the game up as AppMain.Main does, past the title and the slot menu.
	/// </summary>
	public static class Game
	{
		public static StringWriter Screen;

		public static World Start (GameState state)
		{
			Director.Initialize (500, 400, null);
			AppMain.offscreenWidth = 480;
			AppMain.offscreenHeight = 272;
			AppMain.tile_w = AppMain.offscreenWidth / AppMain.tile_s;
			AppMain.tile_h = AppMain.offscreenHeight / AppMain.tile_s;
			AppMain.th = new TextHandler ("/Application/resources/pixel.ttf", 18);
			AppMain.thc = new TextHandler ("/Application/resources/code.ttf", 12);
			AppMain.scene = new Scene ();
			AppMain.tiles = new TextureInfo (new Texture2D ("/Application/resources/spritesb.png", false), new Vector2i (32, 32));
			AppMain.sprites = new TextureInfo (new Texture2D ("/Application/resources/spritesb.png", false), new Vector2i (16, 16));
			Director.Instance.RunWithScene (AppMain.scene, true);
			AppMain.loadSounds ();
			AppMain.bgm = new Bgm ("/Application/resources/sounds/track1.mp3");
			AppMain.bgmPlayer = AppMain.bgm.CreatePlayer ();
			AppMain.m = Map.Open ("/Application/resources/background.tmx");
			AppMain.text = "";

			World world = new World ();
			world.sprites = AppMain.sprites;
			world.spriteList = new RawSpriteTileList (AppMain.sprites);
			world.tiles = new RawSpriteTileList (AppMain.tiles);
			world.level = Map.Open ("/Application/resources/stageselect.tmx");
			world.gameState = state;

			Entity player = new Entity (AppMain.tile_s, AppMain.tile_s);
			player.addBehaviour (new PlatformerBehaviour ());
			player.addBehaviour (new CollectsBehaviour ());
			player.addBehaviour (new IsHurtByGuysBehaviour ());
			player.addRenderer (new PlayerRenderer ());
			AppMain.player = player;
			world.guys.Add (player);
			world.player = player;

			// No button is held when the game starts.
			Input ("");
			Director.Instance.Update ();
			return world;
		}

		/// <summary>
		/// A level as a door loads it, its first frame run.
		/// </summary>
		public static World InLevel (int level, GameState state)
		{
			World world = Start (state);
			Input ("");
			world.loadLevel (level);
			world.update ();
			return world;
		}

		/// <summary>
		/// Gives the gamepad these lines and catches what the screen writes.
		/// </summary>
		public static void Input (params string[] lines)
		{
			Console.SetIn (new StringReader (string.Join ("\n", lines) + "\n"));
			Screen = new StringWriter ();
			Console.SetOut (Screen);
		}

		/// <summary>
		/// Plays one frame per line as the main loop does: the world updates, then the frame ends.
		/// </summary>
		public static void Play (World world, params string[] lines)
		{
			Input (lines.Concat (new[] { "" }).ToArray ());
			Director.Instance.Update ();
			foreach (string line in lines) {
				world.update ();
				Director.Instance.Update ();
			}
		}

		/// <summary>
		/// Plays frames, the lines given in turn, until done holds or 3000 frames have passed;
		/// spare lines serve the loading screens of a level change.
		/// </summary>
		public static void Until (World world, Func<World, bool> done, params string[] lines)
		{
			Input (Enumerable.Range (0, 3004).Select (i => lines [i % lines.Length]).ToArray ());
			Director.Instance.Update ();
			for (int i = 0; i < 3000 && !done (world); i++) {
				world.update ();
				Director.Instance.Update ();
			}
		}

		public static string[] Lines (int count, string line = "")
		{
			return Enumerable.Repeat (line, count).ToArray ();
		}
	}
}
