/*
 * Runs a tile-based platformer on GameEngine2D. Main sets up a 480x272 offscreen scene scaled to
 * the viewport, loads textures, sounds and Tiled maps, and steps through the splash and save-slot
 * screens. It then loops: update the World, redraw the background, level layers and entities into
 * fresh RawSpriteTileLists, and cap each frame at 35 ms. All state lives in static fields shared
 * by every method, so loadSounds must run before anything plays a sound, and scene, th and the
 * texture fields must be set before any draw helper runs. makeCollectables and makeMonsters turn
 * marker tiles in map layers 5 and 6 into entities, and spawn turns layer 4 tiles near the view
 * into falling shards. The side screens (book, paddle ball, radar, credits, battle, pause, save
 * select) each run their own blocking render loop on the shared scene until a Start-driven choice
 * returns.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using TiledMax;
using System.Threading;

namespace PlatformerPrototype
{
	public class AppMain
	{
		// Size of a single tile
		public const int tile_s = 16;

		// The stated resolution of the app
		public static int width;
		public static int height;

		// View size in tiles
		public static int tile_w = 30;
		/// <summary>
		/// Main replaces both with offscreenWidth / tile_s and offscreenHeight / tile_s, giving 30
		/// columns by 17 rows for 480x272.
		/// </summary>
		public static int tile_h = 20;

		// Texture info for base tiles (as loaded from tmx files)
		public static TextureInfo tiles;

		// Texture info for sprites
		public static TextureInfo sprites;

		// Common eye catching stuff
		public static TextureInfo jalsanex_logo;
		public static TextureInfo title_logo;

		// Text handler to handle in game text
		public static TextHandler th;
		/// <summary>
		/// A second, smaller text handler; drawBook uses it for pages whose level flag is not yet
		/// set.
		/// </summary>
		public static TextHandler thc;

		// Scene
		public static Scene scene;

		// Main player entity
		public static Entity player;

		// Background map
		public static TiledMax.Map m;

		/// <summary>
		/// Main creates these and starts playback once the first splash frame is up; Loop keeps the
		/// track repeating.
		/// </summary>
		public static BgmPlayer bgmPlayer = null;
		public static Bgm bgm = null;

		/// <summary>
		/// One player per effect, all assigned by loadSounds; each stays null until then, so a Play
		/// call before loadSounds throws.
		/// </summary>
		public static SoundPlayer appear;
		public static SoundPlayer death_1;
		public static SoundPlayer death_2;
		public static SoundPlayer delete;
		public static SoundPlayer door;
		public static SoundPlayer dropheart;
		public static SoundPlayer face;
		public static SoundPlayer gulp;
		public static SoundPlayer hardland;
		public static SoundPlayer softland;
		public static SoundPlayer jump;
		public static SoundPlayer licky;
		public static SoundPlayer missile;
		public static SoundPlayer orbget;
		public static SoundPlayer pop;
		public static SoundPlayer selects;
		public static SoundPlayer shift;
		public static SoundPlayer shoot;
		public static SoundPlayer grow;
		public static SoundPlayer explosion;
		public static SoundPlayer hit;
		public static SoundPlayer talk;
		/// <summary>
		/// The logical drawing area in pixels, 480x272 once Main sets it. All layout uses this
		/// space, and scene.Scale stretches it to the real viewport.
		/// </summary>
		public static int offscreenWidth;
		public static int offscreenHeight;

		private static bool running = true;
		/// <summary>
		/// Animation phase, advanced by 0.2 each main-loop frame and passed to the parallax
		/// background draws.
		/// </summary>
		private static float mf = 0f;

		/// <summary>
		/// Typewriter state for showText: text holds the characters not yet shown and displayText
		/// those already shown; drawUI moves one character across per call.
		/// </summary>
		public static string text = "";
		public static string displayText = "";

		/// <summary>
		/// Shared random source for shard velocities, enemy timer starts and the paddle ball.
		/// </summary>
		private static Random r = new Random ();

		/// <summary>
		/// The save path is PREFIX + slot number + SUFFIX, so slot 1 is /Documents/save1.txt.
		/// </summary>
		private static string PREFIX = "/Documents/save";

		private static string SUFFIX = ".txt";

		/// <summary>
		/// One header line, eight scalar fields and 32 level flags; loadState rejects any file with
		/// a different line count.
		/// </summary>
		private static int lineCount = 41;

		/// <summary>
		/// Restarts the typewriter with a new message, dropping anything still pending or shown,
		/// and plays the talk sound, so loadSounds must already have run.
		/// </summary>
		public static void showText(string message){
			text = message;
			displayText = "";

			talk.Play();
		}

		public static void Main (string[] args)
		{
			Director.Initialize (500, 400, null);

			Director.Instance.GL.Context.SetClearColor(Colors.Black);

			// This is the real viewport size; it is used later to scale the offscreen layout onto
			// the screen.
			width = Director.Instance.GL.Context.GetViewport ().Width;
			height = Director.Instance.GL.Context.GetViewport ().Height;

			offscreenWidth = 480;
			offscreenHeight = 272;


			// With 480x272 and 16-pixel tiles this gives 30 columns and 17 rows.
			tile_w = offscreenWidth/tile_s;
			tile_h = offscreenHeight/tile_s;

			th = new TextHandler("/Application/resources/pixel.ttf", 18);
			thc = new TextHandler("/Application/resources/code.ttf", 12);

			scene = new Scene ();
			scene.Camera.SetViewFromViewport ();

			// Both TextureInfos wrap the same image but cut it into different grids: 32x32 cells
			// for tiles and tile_s cells for sprites. The same cell coordinates therefore select
			// different regions in each.
			tiles = new TextureInfo (new Texture2D ("/Application/resources/spritesb.png", false), new Vector2i(32, 32));
			tiles.Texture.SetFilter(TextureFilterMode.Nearest);

			sprites = new TextureInfo (new Texture2D ("/Application/resources/spritesb.png", false), new Vector2i (tile_s, tile_s));
			sprites.Texture.SetFilter (TextureFilterMode.Nearest);

			Director.Instance.RunWithScene (scene, true);

			// Stretches the offscreen layout to the viewport; a 960x544 viewport, for example,
			// gives a scale of 2 on both axes.
			scene.Scale = new Vector2 ((float)width/offscreenWidth, (float)height/offscreenHeight); 
				
			World world = new World ();
			world.sprites = sprites;
			world.spriteList = new RawSpriteTileList(sprites);
			world.tiles = new RawSpriteTileList(tiles);

			// Puts a loading frame on screen before the slower map and sound loads.
			drawLoadingComplete (world, scene, th);

			bgm = new Bgm ("/Application/resources/sounds/track1.mp3");
			bgmPlayer = bgm.CreatePlayer ();
			bgmPlayer.Volume = 1f;
			bgmPlayer.Loop = true;

			// m is the shared decorative map behind backgrounds and menus; world.level is the
			// playable map and starts as the stage select map.
			m = Map.Open ("/Application/resources/background.tmx");

			world.level = Map.Open ("/Application/resources/stageselect.tmx");

			// Sounds must be loaded before the splash screens, which play orbget.
			loadSounds ();

			drawJalsanexSplash (scene, th);
			bgmPlayer.Play ();

			drawGameSplash (scene, m, th);

			// Blocks until a save slot is loaded into world.gameState; the intro check below reads
			// that state.
			loadGameDraw (world, m);

			blankFrame ();

			// The player is a tile_s square starting three tiles in from the top-left, animated
			// over two frames of sprite row 4.
			player = new Entity (tile_s, tile_s);
			player.addBehaviour (new PlatformerBehaviour ());
			player.addBehaviour (new CollectsBehaviour ());
			player.addBehaviour (new IsHurtByGuysBehaviour ());
			player.addRenderer (new PlayerRenderer ());
			player.x = tile_s * 3;
			player.y = tile_s * 3;
			player.frameMax = 2;
			player.tiley = 4;
			world.guys.Add (player);
			world.player = player;

			// A save that has not seen the intro starts in intro level -2 with the player frozen.
			// The flag is set right away, so the next save records the intro as seen.
			if (!world.gameState.intro) {

				world.currentLevelNumber = -2;
				world.level = Map.Open ("/Application/resources/intro.tmx");
				world.gameState.intro = true;
				world.player.freeze = true;
			}

			Console.WriteLine ("A");

			Stopwatch logical = new Stopwatch ();

			while (running) {

				// Pause is not offered during intro level -2. pauseMenu runs its own loop and
				// returns before this frame carries on.
				if (Input2.GamePad0.Start.Press && world.currentLevelNumber != -2) {
					pauseMenu (world, m);
				}

				// The stopwatch times this frame's work so the cap at the end can pad the frame to
				// 35 ms.
				logical.Reset ();
				logical.Start ();

				SystemEvents.CheckEvents ();

				// Everything from the last frame is removed; each frame rebuilds the scene from
				// scratch.
				scene.RemoveAllChildren (true);

				mf += 0.2f;

				// When update returns true the whole frame is skipped: nothing is drawn and the
				// frame cap is not applied.
				if (world.update ()) {
					continue;
				}

				// New lists every frame. Storing them on world lets Entity.drawAll and drawUI add
				// to the same lists in this frame.
				RawSpriteTileList rs_tiles = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sprites = new RawSpriteTileList (sprites);
				world.spriteList = rs_sprites;
				world.tiles = rs_tiles;

				int yoffset = 6;
				// First visible tile column: the player's column minus half the view width,
				// clamped to 0 through level.Width - tile_w. Example: player.x 800 gives 50 - 15 =
				// 35, and a level 40 tiles wide clamps that to 10.
				int xstart = (int)Math.Min (Math.Max ((player.x / tile_s) - (tile_w / 2), 0), world.level.Width - tile_w);
				// First visible row: the player's row minus 8 minus 2, shifted 6 rows while Up or
				// Down is held, and never below 0. Example: player.y 320 gives 20 - 8 - 2 = 10, or
				// 4 with Up held.
				int ystart = (int)Math.Max ((player.y / tile_s) - (tile_h / 2) - 2 - (Input2.GamePad0.Up.Down ? yoffset : 0) + (Input2.GamePad0.Down.Down ? yoffset : 0), 0);

				// Pixel scroll that centres the player horizontally and places them 32 px below
				// the vertical centre. Unlike xstart, this is not clamped to the level edges.
				world.xoffset = (int)player.x - (offscreenWidth / 2);
				world.yoffset = (int)player.y - (offscreenHeight / 2) - 32; // Assuming we aren't scrolling vertically always

				// Holding Up or Down looks 96 px (6 tiles) away, matching the row shift applied to
				// ystart.
				if (Input2.GamePad0.Up.Down) {
					world.yoffset -= yoffset * tile_s;
				} else if (Input2.GamePad0.Down.Down) {
					world.yoffset += yoffset * tile_s;
				}

				// Parallax: the player's fraction of the way across the level (0 to 1) scales an
				// offset of up to half the screen. Halfway across gives 0.5 * 240 = 120 px.
				float offsetb = player.x / (world.level.Width * tile_s);
				int smallxoffset = (int)((offscreenWidth / 2) * offsetb);

				offsetb = player.y / (world.level.Height * tile_s);
				int smallyoffset = (int)((offscreenHeight / 2) * offsetb);

				// The background style depends on the level number. Levels -1 and 9 use
				// rawdraw_para. Other even numbers draw layers 0 and 1 with rawdraw_para2; this
				// includes -2, since -2 % 2 is 0 in C#. Odd numbers draw static layer 7; this
				// includes -3, whose remainder is -1.
				if (world.currentLevelNumber == -1 || world.currentLevelNumber == 9) {
					m.rawdraw_para (-32 - smallxoffset, smallyoffset, 2, 26, tile_s, mf, rs_tiles, offscreenWidth, offscreenHeight);
				} else if (world.currentLevelNumber % 2 == 0) {
					m.rawdraw_para2 (-32 - smallxoffset,  64 + smallyoffset, 0, 20, mf, rs_tiles, offscreenWidth, offscreenHeight);
					m.rawdraw_para2 (-32 - smallxoffset,  64 + smallyoffset, 1, 20, mf, rs_tiles, offscreenWidth, offscreenHeight);
				} else {
					m.rawdraw (0, 0, 7, rs_tiles);
				}

				// Level layers 1 and 2 are drawn only over the visible window plus one tile on
				// each side, shifted by the scroll.
				world.level.rawdraw (-world.xoffset, -world.yoffset, 1, rs_tiles, xstart - 1, ystart - 1, xstart + tile_w + 1, ystart + tile_h + 1);
				world.level.rawdraw (-world.xoffset, -world.yoffset, 2, rs_tiles, xstart - 1, ystart - 1, xstart + tile_w + 1, ystart + tile_h + 1);

				// Turns layer 4 tiles inside the visible window into shards.
				spawn (xstart, ystart, xstart + tile_w + 1, ystart + tile_h + 1, world);

				// Entity groups are added in this order, so guys, including the player, go into
				// the lists last.
				Entity.drawAll (world.inert, world);
				Entity.drawAll (world.bullets, world);
				Entity.drawAll (world.collectables, world);
				Entity.drawAll (world.guys, world);

				scene.AddChild (rs_tiles);
				scene.AddChild (rs_sprites);

				// The HUD goes in after the world so hearts, score and text are added on top.
				drawUI (world, scene, th);

				// Every screen in this class presents a frame with the same sequence: update,
				// render, swap, post-swap.
				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();

				// Cap
				long elapsed = logical.ElapsedMilliseconds;

				// Sleeps in 1 ms steps until 35 ms have passed, capping the loop at about 28
				// frames per second; a frame that already took longer gets no extra wait.
				while(elapsed < 35) {
					Thread.Sleep (1);
					elapsed = logical.ElapsedMilliseconds;
				}

				logical.Stop ();
			}

			Director.Terminate ();
			Console.WriteLine ("PROTO OUT!");
		}

		/// <summary>
		/// Adds one viewport-sized sprite of tex. The quad spans downward from (0, height), so the
		/// image is flipped vertically. It uses the real viewport size, not the offscreen size.
		/// </summary>
		static void drawFrame(Scene scene, TextureInfo tex, SpriteRenderer.ISpriteShader shader) {
			SpriteUV frame = new SpriteUV();
			frame.TextureInfo = tex;
			frame.Quad = new TRS(new Bounds2(new Vector2(0, 0), new Vector2(width, -height)));
			frame.Position = new Vector2(0, height);
			scene.AddChild(frame);
		}

		/// <summary>
		/// Turns layer 4 tiles inside a window into shard entities. Layer 4 stores a tile index
		/// plus 1, with 0 meaning empty. Each tile is cleared once used, so it spawns only one
		/// shard.
		/// </summary>
		public static void spawn(int xstart, int ystart, int xend, int yend, World w) {

			// Scanned rows end 15 rows before yend. With Main's window of tile_h + 1 = 18 rows,
			// only rows ystart to ystart + 2 are scanned.
			yend -= 15;

			for(int y = ystart; y < yend; y++) {
				for(int x = xstart; x < xend; x++) {
					int truex = x * tile_s;
					int truey = y * tile_s;

					int tile_id = w.level.getTileId (x, y, 4);

					if (tile_id > 0) {
						tile_id--;

						w.level.setTileId (x, y, 4, 0);

						Entity shard = new Entity (tile_s, tile_s);
						shard.x = truex;
						shard.y = truey;
						// Horizontal speed is the difference of two values in [0, 6), so it lies
						// between -6 and 6 and tends toward 0. Vertical speed lies between -9 and
						// -3, so it is always upward.
						shard.xv = ((float) r.NextDouble () * 6) - ((float) r.NextDouble () * 6);
						shard.yv = -(float) r.NextDouble () * 6 - 3;

						// The sprite cell comes from the 0-based index on a 32-column sheet.
						// Example: stored value 71 becomes index 70, which is row 2, column 6.
						shard.tiley = tile_id / 32;
						shard.tilex = tile_id % 32;

						shard.addBehaviour (new BounceBehaviour (4));
						shard.addRenderer (new SmallSpriteRenderer ());
						shard.addBehaviour (new TimeOutBehaviour (100));

						// Shards are queued in toBeAddedToInert rather than added straight to
						// inert.
						w.toBeAddedToInert.Add (shard);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds collectables and markers from object layer 5 of the current level. The memory card
		/// and balloon counters are reset first, so this must run once per level load.
		/// </summary>
		public static void makeCollectables(World w) {

			w.sdCount = 0;
			w.sdCollected = 0;

			w.balloonCount = 0;
			w.balloonCollected = 0;

			// Scans the whole map, not just the view. Entities whose case ends in break join
			// collectables. Every other case either adds the entity to inert itself or skips the
			// tile with continue, and unknown ids are dropped.
			for(int y = 0; y < w.level.Height; y++) {
				for(int x = 0; x < w.level.Width; x++) {
					int truex = x * tile_s;
					int truey = y * tile_s;

					int tile_id = w.level.getTileId (x, y, 5);

					if(tile_id > 0) {
						tile_id--;

						// Each marker is a 32x32 single-frame entity unless its case changes that.
						Entity c = new Entity (32, 32);
						c.x = truex;
						c.y = truey;
						c.addRenderer (new AnimatedSpriteRenderer ());
						c.frameMax = 1;

						switch (tile_id) {
						// Memory cards and balloons are counted here so drawUI can show how many
						// remain.
						case 10:
							w.sdCount++;
							c.tiley = 5;
							c.tilex = 0;
							c.collectValue = CollectsBehaviour.COLLECT_SD;
							c.addBehaviour (new BobBehaviour());
							break;
						case 11:
							w.balloonCount++;
							c.tiley = 5;
							c.tilex = 8;
							c.collectValue = CollectsBehaviour.COLLECT_BALLOON;
							c.addBehaviour(new BobBehaviour());
							break;
						// A mirrored marker carrying FlipPlayerBehaviour. It goes into inert, not
						// collectables, even though it has a collectValue.
						case 12:
							c.tiley = 5;
							c.tilex = 1;
							c.faceLeft = !c.faceLeft;
							c.collectValue = 5;
							c.addBehaviour (new FlipPlayerBehaviour ());
							w.inert.Add (c);
							continue;
						// Cases 13, 14, 44 and 45 share one sprite cell and differ only in the
						// screen behaviour they attach.
						case 13:
							c.tiley = 8;
							c.tilex = 5;
							c.addBehaviour (new OpensBookBehaviour ());
							w.inert.Add (c);
							continue;
						case 14:
							c.tiley = 8;
							c.tilex = 5;
							c.addBehaviour (new OpensPaddleBallBehaviour ());
							w.inert.Add (c);
							continue;
						case 44:
							c.tiley = 8;
							c.tilex = 5;
							c.addBehaviour (new OpensMapBehaviour ());
							w.inert.Add (c);
							continue;
						case 45:
							c.tiley = 8;
							c.tilex = 5;
							c.addBehaviour (new OpensCreditsBehaviour ());
							w.inert.Add (c);
							continue;
						// A 128x128 four-frame portal using PortalBehaviour(10, 0, false); the
						// start marker builds the same portal with true on the intro level.
						case 46:
							c.addBehaviour(new PortalBehaviour(10, 0, false));
							c.addBehaviour(new BobBehaviour());

							c.w = 128;
							c.h = 128;

							c.tiley = 9;
							c.tilex = 0;
							c.frameMax = 4;

							w.inert.Add(c);

							continue;
						// Skips the orb when the current level already has HAS_ALL_ORB. The row
						// read is currentLevelNumber - 1, so this tile needs a level numbered 1 to
						// 8; level 3, for example, reads levelData[2, ...].
						case 40:
							if (w.gameState.levelData [w.currentLevelNumber - 1, GameState.HAS_ALL_ORB]) continue;

							c.tiley = 9;
							c.tilex = 0;
							c.frameMax = 4;
							c.collectValue = CollectsBehaviour.COLLECT_ORB;
							break;
						case 105:
							c.tiley = 2;
							c.tilex = 7;
							c.frameMax = 2;
							c.collectValue = CollectsBehaviour.COLLECT_HEART;
							c.addBehaviour(new BobBehaviour());
							break;
						case 106:
							// The gun pickup is placed only when gameState.hasGun is already true.
							if (!w.gameState.hasGun) continue;

							c.tiley = 2;
							c.tilex = 6;
							c.frameMax = 1;
							c.collectValue = CollectsBehaviour.COLLECT_GUN;
							c.addBehaviour(new BobBehaviour());
							break;
						// Start marker: moves the player here and records startx/starty. On intro
						// level -2 it becomes a portal; on other levels it is a two-frame marker
						// with PeaceOutBehaviour.
						case 8:
							w.player.x = truex;
							w.player.y = truey;
							w.startx = truex;
							w.starty = truey;

							if (w.currentLevelNumber == -2) {

								c.addBehaviour(new PortalBehaviour(10, 0, true));
								c.addBehaviour(new BobBehaviour());

								c.w = 128;
								c.h = 128;

								c.tiley = 9;
								c.tilex = 0;
								c.frameMax = 4;
							} else {
								
								c.addBehaviour(new PeaceOutBehaviour());

								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
							}

							w.inert.Add(c);

							continue;

						// End marker: its position goes into endx/endy, which drawRadar uses for
						// the exit icon.
						case 9:
							c.tiley = 3;
							c.tilex = 6;
							w.endx = truex;
							w.endy = truey;

							c.frameMax = 1;
							w.inert.Add(c);
							continue;

						// Level doors. The door for level n opens only once levelData[n - 2,
						// HAS_ALL_COMPLETED] is set, so each level unlocks the next; door 41, for
						// level 1, is always open. Example: tile 73 loads level 5 once
						// levelData[3, ...] is set. A locked door is a plain one-frame marker with
						// no behaviour.
						case 41:
							c.tiley = 3;
							c.tilex = 4;
							c.frameMax = 2;
							c.addBehaviour (new LoadsLevelBehaviour (1));
							w.inert.Add (c);

							// A door whose level has all balloons is passed to balloonCompleted as
							// well.
							if (w.gameState.levelData [0, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);

							continue;
						case 42:
							if (w.gameState.levelData [0, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (2));
								w.inert.Add (c);

								if (w.gameState.levelData [1, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 43:
							if (w.gameState.levelData [1, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (3));
								w.inert.Add (c);

								if (w.gameState.levelData [2, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 72:
							if (w.gameState.levelData [2, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (4));
								w.inert.Add (c);

								if (w.gameState.levelData [3, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 73:
							if (w.gameState.levelData [3, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (5));
								w.inert.Add (c);

								if (w.gameState.levelData [4, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								// Of the locked doors, only 73 is drawn with yflip.
								c.yflip = true;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 74:
							if (w.gameState.levelData [4, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (6));
								w.inert.Add (c);

								if (w.gameState.levelData [5, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 75:
							if (w.gameState.levelData [5, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (7));
								w.inert.Add (c);

								if (w.gameState.levelData [6, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						case 104:
							if (w.gameState.levelData [6, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (8));
								w.inert.Add (c);

								if (w.gameState.levelData [7, GameState.HAS_ALL_BALLOONS]) w.balloonCompleted (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						// Loads level -3, which drawUI treats as battle mode. It unlocks on the
						// same level 1 completion flag as door 42.
						case 48:
							if (w.gameState.levelData [0, GameState.HAS_ALL_COMPLETED]) {
								c.tiley = 3;
								c.tilex = 4;
								c.frameMax = 2;
								c.addBehaviour (new LoadsLevelBehaviour (-3));
								w.inert.Add (c);
							} else {
								c.tiley = 3;
								c.tilex = 6;
								c.frameMax = 1;
								w.inert.Add (c);
								continue;
							}
							continue;
						default:
							continue;
						}

						// Only pickups whose case ended in break reach this point.
						w.collectables.Add (c);
					}
				}
			}
		}

		/// <summary>
		/// Creates enemies from layer 6 markers across the whole map and adds every marked tile to
		/// guys. Each enemy has an 8x8 hitbox but is drawn 32x32 through render_w and render_h.
		/// There is no default case, so an unknown id still produces an entity with one frame and
		/// no behaviours.
		/// </summary>
		public static void makeMonsters(World w) {

			for(int y = 0; y < w.level.Height; y++) {
				for(int x = 0; x < w.level.Width; x++) {
					int truex = x * tile_s;
					int truey = y * tile_s;

					int tile_id = w.level.getTileId (x, y, 6);

					if(tile_id > 0) {
						tile_id--;

						w.level.setTileId(x, y, 4, 0);
						
						Entity ed = new Entity(tile_s / 2, tile_s / 2);
						ed.x = truex;
						ed.y = truey;
						AnimatedSpriteRenderer enrender = new AnimatedSpriteRenderer();
						enrender.useRenderWidth = true;
						enrender.render_h = tile_s * 2;
						enrender.render_w = tile_s * 2;
						ed.addRenderer (enrender);
						ed.frameMax = 1;

						switch (tile_id) {
						// Crawlers use PlatformCrawlerBehaviour. Id 41 has 60 health, 42 has 30,
						// and 43 passes true and uses a four-frame sprite.
						case 41:
							ed.tiley = 8;
							ed.tilex = 0;
							ed.frameMax = 2;
							ed.addBehaviour (new PlatformCrawlerBehaviour (false));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							ed.health = 60;
							break;
						case 42:
							ed.tiley = 12;
							ed.tilex = 0;
							ed.frameMax = 2;
							ed.health = 30;
							ed.addBehaviour (new PlatformCrawlerBehaviour (false));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						case 43:
							ed.tiley = 6;
							ed.tilex = 0;
							ed.frameMax = 4;
							ed.health = 30;
							ed.addBehaviour (new PlatformCrawlerBehaviour (true));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						case 72:
							ed.tiley = 6;
							ed.tilex = 0;
							ed.frameMax = 4;
							ed.health = 30;
							ed.addBehaviour (new DriftBehaviour (false));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						case 73:
							ed.tiley = 11;
							ed.tilex = 0;
							ed.frameMax = 2;
							ed.health = 30;
							ed.addBehaviour (new DriftBehaviour (true));
							// The second ShootAtPlayerBehaviour argument is a random value from 0
							// up to, but not including, the first. Each shooter therefore gets its
							// own starting value.
							ed.addBehaviour (new ShootAtPlayerBehaviour (80, r.Next(80), true));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						// Ids 74 and 75 are the same 200-health shooter facing left and right,
						// with no movement behaviour.
						case 74:
							ed.tiley = 10;
							ed.tilex = 0;
							ed.frameMax = 1;
							ed.health = 200;
							ed.faceLeft = true;
							ed.addBehaviour (new ShootAtPlayerBehaviour (80, r.Next(80), false));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						case 75:
							ed.tiley = 10;
							ed.tilex = 0;
							ed.frameMax = 1;
							ed.health = 200;
							ed.faceLeft = false;
							ed.addBehaviour (new ShootAtPlayerBehaviour (80, r.Next(80), false));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						case 104:
							ed.tiley = 6;
							ed.tilex = 0;
							ed.frameMax = 4;
							ed.health = 30;
							ed.addBehaviour (new DriftBehaviour (false));
							ed.addBehaviour (new ShootAtPlayerBehaviour (30, r.Next(30), true));
							ed.addBehaviour (new IsHurtByBulletsBehaviour ());
							break;
						// Boss marker: its form depends on currentLevelNumber 4 to 8, each form
						// having a 100x100 hitbox drawn at 128x128. On any other level it stays
						// the default 8x8 entity with no behaviours.
						case 105:
							if (w.currentLevelNumber == 4) {
								ed.tiley = 6;
								ed.tilex = 0;
								ed.frameMax = 4;
								ed.health = 1000;
								enrender.render_w = 128;
								enrender.render_h = 128;
								ed.w = 100;
								ed.h = 100;
								ed.addBehaviour (new DriftBehaviour (false));
								ed.addBehaviour (new BombDropperBehaviour (10, r.Next(10), true));
								ed.addBehaviour (new IsHurtByBulletsBehaviour (true));
								ed.addBehaviour (new PulseBehaviour (enrender, 120, tile_s / 2, false, true));
							}

							if (w.currentLevelNumber == 5) {
								ed.tiley = 7;
								ed.tilex = 0;
								ed.frameMax = 4;
								ed.health = 1000;
								enrender.render_w = 128;
								enrender.render_h = 128;
								ed.w = 100;
								ed.h = 100;
								ed.addBehaviour (new DriftBehaviour (false));
								ed.addBehaviour (new ShootAtPlayerBehaviour(10, r.Next(10), true));
								ed.addBehaviour (new IsHurtByBulletsBehaviour (true));
							}

							if (w.currentLevelNumber == 6) {
								ed.tiley = 8;
								ed.tilex = 0;
								ed.frameMax = 2;
								ed.health = 1000;
								enrender.render_w = 128;
								enrender.render_h = 128;
								ed.w = 100;
								ed.h = 100;
								ed.addBehaviour (new PlatformCrawlerBehaviour (true));
								ed.addBehaviour (new ShootAtPlayerBehaviour(30, r.Next(30), true));
								ed.addBehaviour (new BombDropperBehaviour (30, r.Next(30), true));
								ed.addBehaviour (new IsHurtByBulletsBehaviour (true));
								ed.addBehaviour (new BobBehaviour());
								ed.addBehaviour (new PulseBehaviour (enrender, 120, tile_s / 2, true, true));
							}

							if (w.currentLevelNumber == 7) {
								ed.tiley = 10;
								ed.tilex = 0;
								ed.frameMax = 1;
								ed.faceLeft = true;
								ed.health = 1000;
								enrender.render_w = 128;
								enrender.render_h = 128;
								ed.w = 100;
								ed.h = 100;
								ed.addBehaviour(new ShootAtPlayerBehaviour(20, r.Next(20), true));
								ed.addBehaviour (new BombDropperBehaviour (30, r.Next(30), true));
								ed.addBehaviour (new IsHurtByBulletsBehaviour (true));
								ed.addBehaviour (new PulseBehaviour (enrender, 120, tile_s / 2, true, false));
							}

							if (w.currentLevelNumber == 8) {
								ed.tiley = 4;
								ed.tilex = 8;
								ed.frameMax = 4;
								ed.health = 2000;
								enrender.render_w = 128;
								enrender.render_h = 128;
								ed.w = 100;
								ed.h = 100;
								ed.addBehaviour (new ShootFacesAtPlayerBehaviour(90, r.Next(10), true));
								ed.addBehaviour (new IsHurtByBulletsBehaviour (true));
								ed.addBehaviour (new PulseBehaviour (enrender, 120, tile_s / 2, true, true));
								ed.addBehaviour (new PlatformCrawlerBehaviour (true));
								ed.addBehaviour (new BobBehaviour());
							}

							break;
						// Id 106 gets 100 health but no behaviours, so it neither moves nor takes
						// bullet damage.
						case 106:
							ed.tiley = 8;
							ed.tilex = 2;
							ed.frameMax = 1;
							ed.health = 100;
							break;
						}
						w.guys.Add (ed);
					}
				}
			}
		}

		/// <summary>
		/// Adds one sprite whose top-left is (x, y) in a y-down layout, with size w by h, converted
		/// to the scene's y-up axis. Example: y 0 with h 32 spans 240 to 272 on a 272-high screen.
		/// The cell row is flipped as 15 - tiley, so tiley counts rows from the top of a 16-row
		/// grid.
		/// </summary>
		public static void drawTile32(int x, int y, int w, int h, int tilex, int tiley, RawSpriteTileList l) {
			RawSpriteTile rs_tile = new RawSpriteTile(
				new TRS(new Bounds2(
					new Vector2(x, (offscreenHeight - y - h)),
					new Vector2(x + w, offscreenHeight - y)
				)),
				new Vector2i(tilex, 15 - tiley)
			);
			l.Sprites.Add(rs_tile);
		}

		/// <summary>
		/// Places the sprite exactly as drawTile32 does but flips the row as 31 - tiley, counting
		/// from the top of a 32-row grid. Callers pass lists built on the tiles texture.
		/// </summary>
		public static void drawTile16(int x, int y, int w, int h, int tilex, int tiley, RawSpriteTileList l) {
			RawSpriteTile rs_tile = new RawSpriteTile(
				new TRS(new Bounds2(
					new Vector2(x, (offscreenHeight - y - h)),
					new Vector2(x + w, offscreenHeight - y)
				)),
				new Vector2i(tilex, 31 - tiley)
			);
			l.Sprites.Add(rs_tile);
		}

		/// <summary>
		/// Draws the HUD into the world's current lists and the scene, and advances the showText
		/// typewriter by one character per call. It must run once per frame, after the lists have
		/// been replaced.
		/// </summary>
		public static void drawUI(World w, Scene s, TextHandler th) {

			// Shows up to eight heart slots: the first `hearts` are full and the rest, up to
			// hearts + brokenHearts, use the broken cell. Example: 3 hearts and 2 broken show 3
			// full then 2 broken. Icons are 32 px wide but step 16 px, so they overlap.
			for (int i = 0; i < Math.Min (8, w.gameState.hearts + w.gameState.brokenHearts); ++i) {

				if (i < w.gameState.hearts) {
					drawTile32 (i * tile_s, 0, 32, 32, 7, 2, w.spriteList);
				} else {
					drawTile32 (i * tile_s, 0, 32, 32, 8, 2, w.spriteList);
				}
			}

			if (w.currentLevelNumber == -3) { // Battle mode, score is time left, battlescore
				// Remaining time in ms: w.time minus the elapsed milliseconds of w.st.
				int timeLeft = (int)(w.time - w.st.ElapsedMilliseconds);

				// Draw timer
				int secondsLeft = timeLeft / 1000;
				// Hundredths of a second: 12345 ms gives 12 s and (12345 - 12000) / 10 = 34, shown
				// as 12:34. Values under 10 get a leading 0, so 5 shows as 05.
				int secondsLeft10 = (timeLeft - secondsLeft * 1000) / 10;

				th.drawStringTopLeft(secondsLeft + ":" + (secondsLeft10 < 10 ? "0" : "") + secondsLeft10, 8, 32, Vector4.One, s);

				// Draw score
				long score = w.gameState.battleScore;


				// Digits are drawn right to left from the right screen edge, one tile each. The i
				// == 0 test still draws a single 0 for a zero score. Example: 407 puts 7 at x 464,
				// 0 at 448 and 4 at 432. Digit tiles are columns 19 to 28 of row 2.
				for (int i = 0; score > 0 || i == 0; ++i) {
					int digit = (int)(score % 10);
					drawTile16 ((offscreenWidth - (1 + i) * tile_s), 0, tile_s, tile_s, 19 + digit, 2, w.tiles);
					score /= 10;
				}

				// Draw best
				score = w.gameState.highBattleScore;

				// The best score uses the same layout, one row lower.
				for (int i = 0; score > 0 || i == 0; ++i) {
					int digit = (int)(score % 10);
					drawTile16 ((offscreenWidth - (1 + i) * tile_s), 1 * tile_s + 1, tile_s, tile_s, 19 + digit, 2, w.tiles);
					score /= 10;
				}

			} else {
				// Draw score

				long score = w.gameState.score;

				for (int i = 0; score > 0 || i == 0; ++i) {
					int digit = (int)(score % 10);
					drawTile16 ((offscreenWidth - (1 + i) * tile_s), 0, tile_s, tile_s, 19 + digit, 2, w.tiles);
					score /= 10;
				}
			}
			// Moves one pending character into displayText per call.
			if (text.Length > 0) {
				displayText += text.Substring (0, 1);
				text = text.Substring (1, text.Length - 1);
			}
			th.drawCenter (displayText, offscreenWidth / 2, offscreenHeight - 64, Vector4.One, s);

			// Draw the memory card and balloon counts
			if (w.currentLevelNumber != -1) {
				drawTile32 (0, offscreenHeight - 32, 32, 32, 0, 5, w.spriteList);
				th.drawStringTopLeft ("X" + (w.sdCount - w.sdCollected), 32, offscreenHeight - 19, Vector4.One, s);

				drawTile32 (offscreenWidth - 32, offscreenHeight - 32, 32, 32, 8, 5, w.spriteList);
				th.drawStringTopRight ((w.balloonCount - w.balloonCollected) + "X", offscreenWidth - 32, offscreenHeight - 19, Vector4.One, s);
			}
		}

		public static void drawLoadingComplete(World w, Scene s, TextHandler th) {
			SystemEvents.CheckEvents ();

			s.RemoveAllChildren (true);

			th.drawCenter (I18N.getString(I18N.LOADING), offscreenWidth / 2, offscreenHeight / 2, Vector4.One, s);

			Director.Instance.Update ();
			Director.Instance.Render ();

			Director.Instance.GL.Context.SwapBuffers ();
			Director.Instance.PostSwap ();
		}

		/// <summary>
		/// Presents a single centred message frame, then blocks the thread for two seconds with
		/// nothing updated in between.
		/// </summary>
		public static void drawJalsanexSplash(Scene s, TextHandler th) {
			SystemEvents.CheckEvents ();

			s.RemoveAllChildren (true);

			th.drawCenter (I18N.getString(I18N.JALSANEX_PRESENTS), offscreenWidth / 2, offscreenHeight / 2, Vector4.One, s);

			Director.Instance.Update ();
			Director.Instance.Render ();

			Director.Instance.GL.Context.SwapBuffers ();
			Director.Instance.PostSwap ();

			Thread.Sleep (2000);
		}

		/// <summary>
		/// Title loop that runs until Start is pressed, playing orbget on entry and on exit. A
		/// throwaway World with clearAndSpawn off drops a leaf from an entity at the top centre
		/// every third frame. The leaves live in tempWorld.inert and are drawn between map layers 4
		/// and 6.
		/// </summary>
		public static void drawGameSplash(Scene s, TiledMax.Map m, TextHandler th) {
			int frame = 0;

			World tempWorld = new World ();
			tempWorld.clearAndSpawn = false;

			Entity e = new Entity (1, 1);
			e.faceLeft = false;
			e.x = offscreenWidth / 2;
			e.y = 0;

			orbget.Play ();

			// A local phase, separate from the static mf that Main advances.
			float mf = 0f;

			while(!Input2.GamePad0.Start.Press) {
				SystemEvents.CheckEvents ();

				mf += 0.2f;

				if (frame % 3 == 0) {
					tempWorld.fallLeaf (e);
				}

				frame++;

				s.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);

				tempWorld.tiles = rs_bg;

				// Layer order: two parallax layers; layer 5 swaying up to 16 px sideways by
				// sin(frame / 100); layer 4; the leaves; then layer 6 in front.
				m.rawdraw_para2 (-32,  80, 0, 20, mf, rs_bg, offscreenWidth, offscreenHeight);
				m.rawdraw_para2 (-32,  80, 1, 20, mf, rs_bg, offscreenWidth, offscreenHeight);

				m.rawdraw ((int)(Math.Sin (frame / 100f) * 16), 0, 5, rs_bg);
				m.rawdraw (0, 0, 4, rs_bg);
				Entity.drawAll (tempWorld.inert, tempWorld);
				m.rawdraw (0, 0, 6, rs_bg);

				s.AddChild (rs_bg);
				e.draw (tempWorld);

				th.drawCenter (I18N.getString(I18N.PRESS_START), offscreenWidth / 2, offscreenHeight / 3 * 2, Vector4.One, s);

				// A fixed 25 ms pause per frame; there is no stopwatch cap here.
				Thread.Sleep (25);

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();

				// The world advances after presenting, so the first frame shows the state before
				// any update.
				tempWorld.update ();
			}

			orbget.Play ();
		}

		/// <summary>
		/// Adds tex scaled to three quarters of the offscreen height, keeping its aspect ratio, and
		/// centred horizontally. Example: at 272 high the logo is 204 high at y 34, and a 2:1
		/// texture is 408 wide at x 36.
		/// </summary>
		static void drawLogo(Scene scene, TextureInfo tex) {
			
			float w = ((float)tex.Texture.Width / tex.Texture.Height) * ((offscreenHeight / 4) * 3);
			float x = (offscreenWidth - w) / 2f;
			float y = offscreenHeight / 8;

			float w2 = w;
			float h2 = (offscreenHeight / 4) * 3;

			SpriteUV logo = new SpriteUV();
			logo.TextureInfo = tex;
			logo.Quad = new TRS(new Bounds2(new Vector2(0, 0), new Vector2(w2, h2)));
			logo.Position = new Vector2(x, y);
			scene.AddChild(logo);
		}

		/// <summary>
		/// Adds tex covering the whole offscreen area; n is an edge margin held at 0.
		/// </summary>
		static void drawFullScreen(Scene scene, TextureInfo tex) {

			int n = 0;

			SpriteUV logo = new SpriteUV();
			logo.TextureInfo = tex;
			logo.Quad = new TRS(new Bounds2(new Vector2(0, 0), new Vector2(AppMain.offscreenWidth - n * 2, AppMain.offscreenHeight - n * 2)));
			logo.Position = new Vector2(n, n);
			scene.AddChild(logo);
		}

		/// <summary>
		/// Writes the slot file as 41 lines: a MAGIC header, maxHearts, score, five flags,
		/// highBattleScore, then the 32 levelData flags. hearts and battleScore are not written,
		/// which is why loadState resets hearts to maxHearts.
		/// </summary>
		public static void saveState(GameState state) {

			string[] lines = new string[lineCount];

			lines [0] = "MAGIC";
			lines [1] = "" + state.maxHearts;
			lines [2] = "" + state.score;
			lines [3] = "" + state.intro;
			lines [4] = "" + state.hasShift;
			lines [5] = "" + state.hasGravity;
			lines [6] = "" + state.hasGun;
			lines [7] = "" + state.hasWallJump;
			lines [8] = "" + state.highBattleScore;

			for (int i = 0; i < 32; ++i) {
				lines [9 + i] = "" + state.levelData [i % 8, i / 8];
			}

			// File.WriteAllLines replaces any existing file for this slot.
			File.WriteAllLines (PREFIX + state.stateNumber + SUFFIX, lines);
		}

		/// <summary>
		/// Returns a fresh GameState for the slot when the file is missing, has a line count other
		/// than 41, or lacks the MAGIC header. A line that fails to parse throws from the Parse
		/// call; there is no fallback.
		/// </summary>
		public static GameState loadState(int save) {
			GameState state = new GameState (save);

			if (!File.Exists (PREFIX + save + SUFFIX)) {
				return state;
			}

			string[] lines = File.ReadAllLines (PREFIX + save + SUFFIX);

			if (lines.Length != lineCount) return state;

			if (!lines [0].Equals ("MAGIC")) return state;

			state.maxHearts = int.Parse (lines [1]);
			// Hearts are not stored, so a loaded game starts at full health.
			state.hearts = state.maxHearts;

			state.score = long.Parse (lines [2]);

			state.intro = bool.Parse (lines [3]);
			state.hasShift = bool.Parse (lines [4]);
			state.hasGravity = bool.Parse (lines [5]);
			state.hasGun = bool.Parse (lines [6]);
			state.hasWallJump = bool.Parse (lines [7]);

			state.highBattleScore = long.Parse (lines [8]);

			for (int i = 0; i < 32; ++i) {
				state.levelData [i % 8, i / 8] = bool.Parse (lines [9 + i]);
			}

			return state;
		}

		/// <summary>
		/// Reads slots 0, 1 and 2; any missing slot comes back as a fresh state.
		/// </summary>
		public static GameState[] loadGameStates() {
			GameState[] states = new GameState[3];

			states [0] = loadState (0);
			states [1] = loadState (1);
			states [2] = loadState (2);

			return states;
		}

		/// <summary>
		/// Save-slot menu in two stages. First, Up/Down picks slot 0 to 2 and Start selects it.
		/// Then Up/Down picks Load, Cancel or Delete (0 to 2). Load puts that state in
		/// world.gameState and returns; Cancel goes back to choosing a slot; Delete swaps in a
		/// fresh GameState in memory only, leaving the file as it is. quit is never set, so Load is
		/// the only way out.
		/// </summary>
		public static void loadGameDraw(World world, TiledMax.Map m) {
			drawLoadingComplete (world, scene, th);

			GameState[] states = loadGameStates ();

			bool quit = false;

			bool selected = false;

			int stateNumber = 0;

			int state = 0;

			while (!quit) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				// The backdrop is layer 3 of the shared map m.
				m.rawdraw (0, 0, 3, rs_bg);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				if (!selected) {
					if (Input2.GamePad0.Up.Press) {
						if (stateNumber > 0) {
							softland.Play ();
							--stateNumber;
						}
					}

					if (Input2.GamePad0.Down.Press) {
						if (stateNumber < 2) {
							softland.Play ();
							++stateNumber;
						}
					}

					if (Input2.GamePad0.Start.Press) {
						selects.Play ();
						selected = true;
					}

				} else {
					if (Input2.GamePad0.Up.Press) {
						if (state > 0) {
							softland.Play ();
							--state;
						}
					}

					if (Input2.GamePad0.Down.Press) {
						if (state < 2) {
							softland.Play ();
							++state;
						}
					}

					if (Input2.GamePad0.Start.Press) {
						if (state == 0) {
							selects.Play ();

							world.gameState = states [stateNumber];
							return;
						}
						if (state == 1) {
							hardland.Play ();

							selected = false;
							state = 0;
						}
						else if (state == 2) {
							delete.Play ();

							states [stateNumber] = new GameState (stateNumber);
						}
					}
				}

				// All three slots are drawn every frame; only the highlighted one shows cursors.
				drawGameState (stateNumber == 0, selected, state, states [0], 0, rs_bg, rs_sp, scene);
				drawGameState (stateNumber == 1, selected, state, states [1], 1, rs_bg, rs_sp, scene);
				drawGameState (stateNumber == 2, selected, state, states [2], 2, rs_bg, rs_sp, scene);

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Presents one empty frame. The side screens call it on entry and exit so the previous
		/// screen's sprites are cleared from view.
		/// </summary>
		public static void blankFrame() {
			scene.RemoveAllChildren (true);

			Director.Instance.Update ();
			Director.Instance.Render ();

			Director.Instance.GL.Context.SwapBuffers ();
			Director.Instance.PostSwap ();
		}

		/// <summary>
		/// Types BOOK_SPLASH one character per frame, then shows a 16-page book browsed with
		/// Left/Right and closed with Start. Input is ignored until the splash has finished typing.
		/// </summary>
		public static void drawBook(World world, TiledMax.Map m) {
			int pos = 0;
			Vector4 eyeCatching = new Vector4 (0.3f, 1f, 0.3f, 0.5f);

			blankFrame ();

			string current = "";
			string target = I18N.getString (I18N.BOOK_SPLASH);

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				// Typing is complete once current equals target; until then the else branch adds
				// one character per frame.
				if (current.Equals (target)) {
					if (Input2.GamePad0.Left.Press) {
						if (pos > 0) {
							--pos;
							softland.Play ();
						}
					}

					if (Input2.GamePad0.Right.Press) {
						if (pos < 15) {
							++pos;
							softland.Play ();
						}
					}

					if (Input2.GamePad0.Start.Press) {
						blankFrame ();	
						return;
					}

					// Pages 0 to 7 use picture column 4 and pages 8 to 15 use column 7.
					drawTile32 (48, 20, 64, 64, (pos < 8 ? 4 : 7), 8, rs_sp);
					drawTile32 (offscreenWidth - 32 - tile_s - 64, 20, 64, 64, (pos < 8 ? 4 : 7), 8, rs_sp);
					th.drawCenter(I18N.getString(I18N.BOOK_TITLE), offscreenWidth / 2, 40, eyeCatching, scene);
					th.drawCenter((pos != 0 ? "< " : "") + I18N.getString(I18N.PAGE) + (1 + pos) + (pos != 15 ? " >" : ""), offscreenWidth / 2, 56, eyeCatching, scene);
					// The font shows whether a page is unlocked. Page p below 8 checks
					// levelData[p, HAS_ALL_COMPLETED]; page p from 8 up checks levelData[p - 8,
					// HAS_ALL_BALLOONS]. Unlocked pages use th and the rest thc. Example: page 10,
					// shown as page 11, checks level index 2's balloon flag.
					TextHandler pageFont = world.gameState.levelData[pos % 8, (pos > 7 ? GameState.HAS_ALL_BALLOONS : GameState.HAS_ALL_COMPLETED)] ? th : thc;

					int lx = 48;
					int ly = 80;

					th.drawStringTopLeft (I18N.getString(I18N.CLOSE_BOOK), lx, offscreenHeight - 8 - 32 - 8, eyeCatching, scene);

					// Pages 0 to 7 show the LESSON strings and pages 8 to 15 the STORY strings.
					switch (pos) {
						case 8:
							pageFont.drawStringTopLeft (I18N.getString(I18N.STORY_0), lx, ly, eyeCatching, scene);
							break;
						case 9:
							pageFont.drawStringTopLeft (I18N.getString(I18N.STORY_1), lx, ly, eyeCatching, scene);
							break;
						case 10:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_2), lx, ly, eyeCatching, scene);
							break;
						case 11:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_3), lx, ly, eyeCatching, scene);
							break;
						case 12:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_4), lx, ly, eyeCatching, scene);
							break;
						case 13:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_5), lx, ly, eyeCatching, scene);
							break;
						case 14:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_6), lx, ly, eyeCatching, scene);
							break;
						case 15:
							pageFont.drawStringTopLeft(I18N.getString(I18N.STORY_7), lx, ly, eyeCatching, scene);
							break;
						case 0:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_0), lx, ly, eyeCatching, scene);
							break;
						case 1:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_1), lx, ly, eyeCatching, scene);
							break;
						case 2:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_2), lx, ly, eyeCatching, scene);
							break;
						case 3:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_3), lx, ly, eyeCatching, scene);
							break;
						case 4:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_4), lx, ly, eyeCatching, scene);
							break;
						case 5:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_5), lx, ly, eyeCatching, scene);
							break;
						case 6:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_6), lx, ly, eyeCatching, scene);
							break;
						case 7:
							pageFont.drawStringTopLeft(I18N.getString(I18N.LESSON_7), lx, ly, eyeCatching, scene);
							break;
						default:
							break;
					}
				} else {
					int offsetx = 48;
					int offsety = 40;

					th.drawStringTopLeft (current, offsetx, offsety, eyeCatching, scene);

					// Takes the next character by position, so current must remain a prefix of
					// target.
					string next = target.Substring (current.Length, 1);

					current += next;

					// The tick plays for every non-space character unless it is already playing. A
					// newline also plays hardland and blocks until it ends.
					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}
				}
					
				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Block-breaker mini game shown after a typed intro. The field is 352x208 starting at (64,
		/// 32). Six 58 px columns by four 8 px rows of blocks fill its top 32 px. pos holds the
		/// best score of this visit and is discarded on return.
		/// </summary>
		public static void drawPaddleBall(World world, TiledMax.Map m) {
			int pos = 0;
			int score = 0;

			int paddlex = 64;
			int starty = 32;

			int bw = 8;

			int by = 32;

			int w = offscreenWidth - paddlex * 2;
			int h = offscreenHeight - starty * 2;

			int slots = 6;

			// blocks[column, row] true means broken; a new array restores every block.
			bool[,] blocks = new bool[slots, by / 8];

			int swidth = w / slots;

			int boardWidth = 3;

			int px = w/2;
			float bx = w/2;
			int by2 = h/2;

			Vector4 eyeCatching = new Vector4 (0.3f, 1f, 0.3f, 0.5f);

			blankFrame ();

			string current = "";
			string target = I18N.getString (I18N.BOUNCE_INTRO);
			bool nextScreen = false;

			float tx = 0;
			int ty = 0;

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				if (nextScreen) {

					// Paddle

					if (Input2.GamePad0.Left.Down && px > 0) {
						// px is the paddle centre. It moves 3 px a frame, or 6 with Cross held,
						// and can overshoot 0 or w by up to one step.
						px -= boardWidth;
						if (Input2.GamePad0.Cross.Down) px -= boardWidth;
					}
					if (Input2.GamePad0.Right.Down && px < w) {
						px += boardWidth;
						if (Input2.GamePad0.Cross.Down) px += boardWidth;
					}
					if (Input2.GamePad0.Start.Press) {
						blankFrame ();
						return;
					}

					// Ball

					if (tx == 0 && ty == 0 && Input2.GamePad0.Cross.Press) {
						// Serve is only possible while the ball is stopped: tx is in [0, 3),
						// moving right, and ty is 3, moving down.
						tx = (float)r.NextDouble () * 3;
						ty = 3;
					}

					bx += tx;
					by2 += ty;
			
					// The side walls clamp the ball one pixel inside and reverse its horizontal
					// speed.
					if (bx > w || bx < 0) {
						if (bx > w) bx = w - 1;
						if (bx < 0) bx = 1;
						tx *= -1;
						pop.Play();
					}

					// The paddle line is at by2 > 200 (h - 8). A miss means the ball is more than
					// half a column (29 px) from the paddle centre: the board, speed, position and
					// score reset, the best score updates, and continue skips drawing and
					// presenting this frame. A hit reverses ty and picks a new horizontal speed in
					// [0, 3) in the same direction.
					if (by2 > h - bw) {
						if (Math.Abs (bx - px) > (swidth / 2)) {
							// Dead
							blocks = new bool[slots, by / 8];
							tx = 0;
							ty = 0;
							if (score > pos) pos = score;
							bx = w / 2;
							by2 = h / 2;
							score = 0;
							continue;
						}
						ty *= -1;
						pop.Play();
						if (tx > 0) tx = (float)r.NextDouble () * 3;
						else tx = -(float)r.NextDouble () * 3;
					}

					// The top and bottom edges also clamp the ball and bounce it.
					if (by2 > h || by2 < 0) {
						if (by2 > h) by2 = h - 1;
						if (by2 < 0) by2 = 1;
						ty *= -1;
						pop.Play();
					}

					// Inside the block rows, the cell is column bx / 58 and row by2 / 8; bx 130
					// with by2 20 hits blocks[2, 2]. A hit breaks the block for 3 points and
					// bounces the ball. Clearing all 24 adds 100 and restores the board. From bx
					// 348 the column is 6, outside the array, and the empty catch absorbs that
					// throw.
					if (by2 < 8 * 4) {
						try {
						if(!blocks[(int)bx/swidth, by2/8]) {
						blocks[(int)bx/swidth, by2/8] = true;
						score += 3;

						bool all = true;
						foreach (bool b in blocks)
							all = all && b;

						if (all) {
							score += 100;
							blocks = new bool[slots, by / 8];
						}

						ty *= -1;
						pop.Play();
						}
						} catch {}
					}

					// Render

					drawTile32 (paddlex + px - (swidth / 2), starty + h - bw, swidth, bw, 5, 9, rs_sp);

					drawTile32 (paddlex + (int)bx, starty + by2, 8, 8, 5, 9, rs_sp);

					for (int i = 0; i < slots; ++i) {
						for (int ii = 0; ii < by / 8; ++ii) {
							if (!blocks [i, ii])
								drawTile32 (paddlex + i * swidth, starty + ii * 8, swidth, 8, 5, 9, rs_sp);
						}
					}

					th.drawCenter(I18N.getString(I18N.SCORE) + score, paddlex + w/2, starty + h/2, eyeCatching, scene);
					th.drawCenter(I18N.getString(I18N.HIGH_SCORE) + pos, paddlex + w/2, starty + h/2 + 16, eyeCatching, scene);


					if (tx == 0 && ty == 0) {
						th.drawCenter (I18N.getString(I18N.BOUNCE_PLAY), paddlex + w / 2, starty + h / 2 + 32 + 8, eyeCatching, scene);
						th.drawCenter (I18N.getString(I18N.BOUNCE_QUIT), paddlex + w / 2, starty + h / 2 + 32 + 16 + 8, eyeCatching, scene);
					}
				} else {
					int offsetx = 48;
					int offsety = 40;

					th.drawStringTopLeft (current, offsetx, offsety, eyeCatching, scene);

					string next = target.Substring (current.Length, 1);

					current += next;

					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}



					if (target.Equals (current)) nextScreen = true;
				}
					
				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Map screen shown after a typed intro. Each level tile becomes a swidth-pixel square in a
		/// 192 px wide area starting at x 144, with swidth = 192 / level.Width but at least 1. A
		/// 96-tile-wide level, for example, gets 2 px per tile.
		/// </summary>
		public static void drawRadar(World world, TiledMax.Map m) {

			blankFrame ();

			string current = "";
			string target = I18N.getString(I18N.MAP_INTRO);

			int w = 144;
			int starty = 32;

			int ww = offscreenWidth - w * 2;

			int swidth = ww / world.level.Width;

			if (swidth == 0) swidth = 1;

			// t counts frames on the map screen and drives both the sweep and the blinking.
			int t = 0;

			bool nextScreen = false;

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				if (nextScreen) {
					if (Input2.GamePad0.Start.Press) {
						blankFrame ();	
						return;
					}
					++t;

					drawTile32 (48, starty, 64, 64, 3, 8, rs_sp);

					int rx = w + ww + 32;
					int ly = 8;
					// The legend sits at x 368 (144 + 192 + 32), with entries 18 px apart and
					// icons swidth * 3 square.
					drawTile32 (rx, starty + ly, swidth * 3, swidth * 3, 7, 9, rs_sp);
					th.drawStringTopLeft (I18N.getString(I18N.ORB), rx + 8, starty + ly - 4, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);
					ly += 18;
					drawTile32 (rx, starty + ly, swidth * 3, swidth * 3,  8, 9, rs_sp);
					th.drawStringTopLeft (I18N.getString(I18N.EXIT), rx + 8, starty + ly - 4, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);
					ly += 18;
					drawTile32 (rx, starty + ly, swidth * 3, swidth * 3, 6, 9, rs_sp);
					th.drawStringTopLeft (I18N.getString(I18N.MEMORY_CARD), rx + 8, starty + ly - 4, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);
					ly += 18;
					drawTile32 (rx, starty + ly, swidth * 3, swidth * 3, 5 + (t % 3), 9, rs_sp);
					th.drawStringTopLeft (I18N.getString(I18N.FOOL), rx + 8, starty + ly - 4, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

					// Reveal sweep: each frame draws the layer 3 tiles of five columns, t, t + 2
					// and so on up to t + 8, wrapping by level width. The scene is cleared every
					// frame, so only the moving band shows.
					for(int yb = t; yb < t + 10; yb += 2) {
						for(int y = 0; y < world.level.Height - 1; y++) {
							if (world.level.getTileId (yb % world.level.Width, y, 3) != 0) drawTile32 (w + (yb % world.level.Width) * swidth, starty + (y * swidth), swidth, swidth, 5, 9, rs_sp);
						}
					}

					// A block of 16 tiles on each side of the player is always drawn.
					for(int yb = (int)world.player.x / tile_s - tile_s; yb < (int)world.player.x / tile_s + tile_s; yb++) {
						for(int y = (int)world.player.y / tile_s - tile_s; y < (int)world.player.y / tile_s + tile_s; y++) {
							if (world.level.getTileId (yb, y, 3) != 0) drawTile32 (w + (yb * swidth), starty + (y * swidth), swidth, swidth, 5, 9, rs_sp);
						}
					}
						
					foreach(Entity e in world.collectables) {
						// Only orbs and memory cards are marked on the radar.
						if (e.collectValue == CollectsBehaviour.COLLECT_ORB) drawTile32 (w + ((int)e.x / tile_s) * swidth, starty + (int)e.y / tile_s * swidth, swidth * 3, swidth * 3, 7, 9, rs_sp);
						if (e.collectValue == CollectsBehaviour.COLLECT_SD) drawTile32 (w + ((int)e.x / tile_s) * swidth, starty + (int)e.y / tile_s * swidth, swidth * 3, swidth * 3, 6, 9, rs_sp);
					}

					// The player marker cycles columns 5 to 7 with t % 3, matching the legend's
					// last entry.
					drawTile32 (w + ((int)world.player.x / tile_s) * swidth, starty + (int)world.player.y / tile_s * swidth, swidth * 3, swidth * 3, 5 + (t % 3), 9, rs_sp);

					// The exit marker uses the endx/endy set by the end marker in
					// makeCollectables.
					drawTile32 (w + world.endx/tile_s * swidth, starty + world.endy/tile_s * swidth, swidth * 3, swidth * 3, 8, 9, rs_sp);


					th.drawCenter(I18N.getString(I18N.PRESS_START) , w + ww/2, offscreenHeight - 19, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);
				} else {
					int offsetx = 48;
					int offsety = 40;

					th.drawStringTopLeft (current, offsetx, offsety, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

					string next = target.Substring (current.Length, 1);

					current += next;

					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}

					if (target.Equals (current)) nextScreen = true;
				}

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}
			
		/// <summary>
		/// Typed results screen for battle mode, showing the score, the high score and whether
		/// newHigh is set. Start returns at any time, even mid-typing, and without a blankFrame.
		/// Once typing finishes, the full text keeps being redrawn.
		/// </summary>
		public static void battleHighScore(World world) {

			blankFrame ();

			string current = "";
			string target = 
			I18N.getString(I18N.BATTLE_OVER) + 
			I18N.getString(I18N.SCORE) + 
			world.gameState.battleScore + 
			"\n" + 
			I18N.getString(I18N.HIGH_SCORE) + 
			world.gameState.highBattleScore + 
			"\n" + 
			I18N.getString(I18N.ALSO) + 
			(world.newHigh ? I18N.getString(I18N.NEW_HIGH) : I18N.getString(I18N.NO_NEW_HIGH))
			+ "\n\n" +
				I18N.getString(I18N.PRESS_START);

			bool nextScreen = false;

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				int offsetx = 48;
				int offsety = 40;

				th.drawStringTopLeft (current, offsetx, offsety, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

				if (!nextScreen) {
					// Guarded by nextScreen, so Substring is never asked for a character past the
					// end of target.
					string next = target.Substring (current.Length, 1);

					current += next;

					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}

					if (target.Equals (current)) nextScreen = true;
				}

				if (Input2.GamePad0.Start.Press) return;

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Follows the same typed-screen flow as battleHighScore, showing the battle intro text and
		/// the current high score.
		/// </summary>
		public static void battleModeBegin(World world) {

			blankFrame ();

			string current = "";
			string target = 
				I18N.getString(I18N.BATTLE_SPLASH) + 
				I18N.getString(I18N.HIGH_SCORE_IS) + 
				world.gameState.highBattleScore + 
				"    \n" + 
				I18N.getString(I18N.PRESS_START);

			bool nextScreen = false;

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				int offsetx = 48;
				int offsety = 40;

				th.drawStringTopLeft (current, offsetx, offsety, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

				if (!nextScreen) {
					string next = target.Substring (current.Length, 1);

					current += next;

					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}

					if (target.Equals (current)) nextScreen = true;
				}

				if (Input2.GamePad0.Start.Press) return;

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Two typed stages: CREDITS_SPLASH first, then current is cleared and CREDITS is typed 16
		/// px higher. Start is read only in the second stage, where it can cut typing short.
		/// </summary>
		public static void drawCredits(World world, TiledMax.Map m) {

			blankFrame ();

			string current = "";
			string target = I18N.getString(I18N.CREDITS_SPLASH);

			string target2 = I18N.getString(I18N.CREDITS);

			bool nextScreen = false;

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				drawTile32 (0, 0, offscreenWidth, offscreenHeight, 6, 8, rs_sp);

				if (nextScreen) {
					int offsetx = 48;
					int offsety = 40;

					th.drawStringTopLeft (current, offsetx, offsety - tile_s, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

					// Typing stops, by length, once all of target2 is shown.
					if (current.Length != target2.Length) {
						string next = target2.Substring (current.Length, 1);

						current += next;

						if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

						if (next.Equals ("\n")) {
							hardland.Play ();
							while (hardland.Status == SoundStatus.Playing) {
								Thread.Sleep (10);
							}
						}
					}

					if (Input2.GamePad0.Start.Press) {
						blankFrame ();	
						return;
					}

					th.drawCenter(I18N.getString(I18N.PRESS_START), offscreenWidth / 2, offscreenHeight -19, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);
				} else {
					int offsetx = 48;
					int offsety = 40;

					th.drawStringTopLeft (current, offsetx, offsety, new Vector4(0.3f, 1f, 0.3f, 0.5f), scene);

					string next = target.Substring (current.Length, 1);

					current += next;

					if (!next.Equals (" ") && softland.Status != SoundStatus.Playing) softland.Play ();

					if (next.Equals ("\n")) {
						hardland.Play ();
						while (hardland.Status == SoundStatus.Playing) {
							Thread.Sleep (10);
						}
					}

					// Clearing current lets the second stage type target2 from its first
					// character.
					if (target.Equals (current)) {
						current = "";
						nextScreen = true;
					}
				}

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Pause loop with two choices, Continue (0) and Escape or Abandon (1), picked with Up/Down
		/// and confirmed with Start. Continue just returns. On level -1, choice 1 re-runs the
		/// splash screens and save selection, then enters the intro if the new save has not seen it
		/// or reloads level -1. On any other level, choice 1 calls loadLevel(-1).
		/// </summary>
		public static void pauseMenu(World world, TiledMax.Map m) {

			int state = 0;

			blankFrame ();

			while (true) {
				SystemEvents.CheckEvents ();

				scene.RemoveAllChildren (true);

				RawSpriteTileList rs_bg = new RawSpriteTileList (tiles);
				RawSpriteTileList rs_sp = new RawSpriteTileList (sprites);

				scene.AddChild (rs_bg);
				scene.AddChild (rs_sp);

				if (Input2.GamePad0.Up.Press) {
					if (state > 0) {
						softland.Play ();
						--state;
					}
				}

				if (Input2.GamePad0.Down.Press) {
					if (state < 1) {
						softland.Play ();
						++state;
					}
				}

				if (Input2.GamePad0.Start.Press) {
					if (state == 1) {
						if (world.currentLevelNumber == -1) {
							drawJalsanexSplash (scene, th);
							drawGameSplash (scene, m, th);

							loadGameDraw (world, m);

							blankFrame ();

							// Mirrors Main's intro check, but also sets clearAndSpawn for the
							// already running world.
							if (!world.gameState.intro) {

								world.currentLevelNumber = -2;
								world.level = Map.Open ("/Application/resources/intro.tmx");
								world.gameState.intro = true;
								world.clearAndSpawn = true;
								world.player.freeze = true;

							} else {
								world.loadLevel (-1);	
							}
						} else {
							world.loadLevel (-1);	
						}
					}
					blankFrame ();
					return;
				}

				th.drawCenter (I18N.getString(I18N.PAUSED), offscreenWidth / 2, offscreenHeight / 3, Vector4.One, scene);
				th.drawCenter (I18N.getString(I18N.CONTINUE), offscreenWidth / 2, offscreenHeight / 2, Vector4.One, scene);
				th.drawCenter (world.currentLevelNumber == -1 ? I18N.getString(I18N.ESCAPE) : I18N.getString(I18N.ABANDON), offscreenWidth / 2, offscreenHeight / 2 + tile_s, Vector4.One, scene);
				// The cursor sits beside the options, 16 px lower per choice: y 121 for Continue
				// and 137 for the second line.
				drawTile16 (offscreenWidth / 4 + 64, (offscreenHeight / 2) - 15 + state * tile_s, tile_s, tile_s, 18, 2, rs_bg);

				Director.Instance.Update ();
				Director.Instance.Render ();

				Director.Instance.GL.Context.SwapBuffers ();
				Director.Instance.PostSwap ();
			}
		}

		/// <summary>
		/// Draws one save slot, 64 px below the one before it: the slot number as digit pos + 1,
		/// the score right-aligned ending at x 208, one heart per maxHearts, and the
		/// Load/Cancel/Delete labels at x 272. A cursor appears at x 32 on the highlighted slot,
		/// and a second one at x 248 beside the chosen action once a slot is selected.
		/// </summary>
		public static void drawGameState(bool highlighted, bool selected, int state, GameState gs, int pos, RawSpriteTileList loadlist, RawSpriteTileList loadlistbig, Scene s) {

			long score = gs.score;

			int pox = pos * 64;
			int sx = 0;

			drawTile16 (48, 32 + pox, tile_s, tile_s, 19 + pos + 1, 2, loadlist);

			if (highlighted) {
				drawTile16 (32, 32 + pox, tile_s, tile_s, 18, 2, loadlist);

				if (selected) {
					drawTile16 (248, 32 + pox + state * tile_s - 8, tile_s, tile_s, 18, 2, loadlist);
				}
			}

			// sx counts digits drawn; starting at 0 guarantees a 0 for a zero score. Example: 52
			// puts 2 at x 208 and 5 at 192.
			for (; score > 0 || sx == 0; ) {
				int digit = (int)(score % 10);
				drawTile16 ((208 - sx++ * tile_s), 32 + pox, tile_s, tile_s, 19 + digit, 2, loadlist);
				score /= 10;
			}

			for (int i = 0; i < gs.maxHearts; ++i) {
				drawTile32 (24 + i * tile_s, 40 + pox, 32, 32, 7, 2, loadlistbig);
			}

			th.drawStringTopLeft (I18N.getString(I18N.LOAD), tile_s * 17, 32 + pox - 12, Vector4.One, s);
			th.drawStringTopLeft (I18N.getString(I18N.CANCEL), tile_s * 17, 48 + pox - 12, Vector4.One, s);
			th.drawStringTopLeft (I18N.getString(I18N.DELETE), tile_s * 17, 64 + pox - 12, Vector4.One, s);

		}

		/// <summary>
		/// Creates one player per effect from the sounds folder. Every sound field stays null until
		/// this runs. The selects field loads select.wav.
		/// </summary>
		public static void loadSounds() {
			appear = new Sound ("/Application/resources/sounds/appear.wav").CreatePlayer();
			death_1 = new Sound ("/Application/resources/sounds/death_1.wav").CreatePlayer();
			death_2 = new Sound ("/Application/resources/sounds/death_2.wav").CreatePlayer();
			delete = new Sound ("/Application/resources/sounds/delete.wav").CreatePlayer();
			door = new Sound ("/Application/resources/sounds/door.wav").CreatePlayer();
			dropheart = new Sound ("/Application/resources/sounds/dropheart.wav").CreatePlayer();
			face = new Sound ("/Application/resources/sounds/face.wav").CreatePlayer();
			gulp = new Sound ("/Application/resources/sounds/gulp.wav").CreatePlayer();
			hardland = new Sound ("/Application/resources/sounds/hardland.wav").CreatePlayer();
			softland = new Sound ("/Application/resources/sounds/softland.wav").CreatePlayer();
			jump = new Sound ("/Application/resources/sounds/jump.wav").CreatePlayer();
			licky = new Sound ("/Application/resources/sounds/licky.wav").CreatePlayer();
			missile = new Sound ("/Application/resources/sounds/missile.wav").CreatePlayer();
			orbget = new Sound ("/Application/resources/sounds/orbget.wav").CreatePlayer();
			pop = new Sound ("/Application/resources/sounds/pop.wav").CreatePlayer();
			selects = new Sound ("/Application/resources/sounds/select.wav").CreatePlayer();
			shift = new Sound ("/Application/resources/sounds/shift.wav").CreatePlayer();
			shoot = new Sound ("/Application/resources/sounds/shoot.wav").CreatePlayer();
			grow = new Sound ("/Application/resources/sounds/grow.wav").CreatePlayer();
			explosion = new Sound ("/Application/resources/sounds/explosion.wav").CreatePlayer();
			hit = new Sound ("/Application/resources/sounds/hit.wav").CreatePlayer();
			talk = new Sound ("/Application/resources/sounds/talk.wav").CreatePlayer();
		}
	}
}
