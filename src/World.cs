/*
 * Holds the state of the running game: the loaded tile map, the entity lists, per-frame gamepad
 * flags, collection counters and the battle-mode timer. A caller runs update() once per frame.
 * When clearAndSpawn is set, as loadLevel does after swapping music and map, update() rebuilds the
 * level, shows a dialogue face and returns true. Otherwise it reads input, updates the four live
 * lists, then merges the pending toBeAdded lists into them. The remaining methods build
 * short-lived entities (particles, bullets, pickups, doors, faces) from behaviours and a renderer.
 * Most go into a pending list, so they only join the live lists after all four updateAll calls in
 * that update().
 */
using System;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using System.Collections.Generic;
using System.Diagnostics;
using Sce.PlayStation.Core.Graphics;
using PlatformerPrototype;
using Sce.PlayStation.Core.Imaging;

namespace PlatformerPrototype
{
	public class World
	{	
		/// <summary>
		/// endx and endy give the position where exitDoor places its door entity.
		/// </summary>
		public int endx;
		public int endy;
		public int startx;
		public int starty;

		/// <summary>
		/// Shared progress state: hearts, guns, gun ownership, per-level completion flags and
		/// battle scores.
		/// </summary>
		public GameState gameState;
		public TextureInfo sprites;
		
		/// <summary>
		/// Current TiledMax map, replaced by loadLevel. The loadLevel parameter of the same name
		/// shadows it, so that method writes this.level.
		/// </summary>
		public TiledMax.Map level;
		public RawSpriteTileList spriteList;
		public RawSpriteTileList tiles;

		public int sdCount = 0;
		public int sdCollected = 0;
		public int balloonCount = 0;
		public int balloonCollected = 0;
		
		/// <summary>
		/// -1 is the stage-select map, -3 battle mode, 9 the toend map, and other values load the
		/// numbered level file. It starts at -1.
		/// </summary>
		public int currentLevelNumber = -1;

		/// <summary>
		/// Input flags, overwritten each frame by update(). Left and right use Down, so they stay
		/// true while held. The others use Press or Release, so they are true only on the frame of
		/// the edge.
		/// </summary>
		public bool left;
		public bool right;
		public bool jump;
		public bool jumpRelease;
		public bool fire;
		public bool shift;
		public bool interact;
		
		/// <summary>
		/// Set by licky after its first spawn so later calls do nothing. Nothing in this class
		/// clears it again.
		/// </summary>
		public bool lickyOn = false;
		
		public int xoffset;
		public int yoffset;
		
		/// <summary>
		/// One Random instance shared by every spawn method and monster roll.
		/// </summary>
		public Random r = new Random();
		
		/// <summary>
		/// Grows by 0.2 on every update() call and is never reset here.
		/// </summary>
		public float floater = 0f;
		
		/// <summary>
		/// Enemies, the player and enemy bullets live in guys. Entities created during a frame wait
		/// in toBeAddedToGuys until the end of update().
		/// </summary>
		public List<Entity> toBeAddedToGuys = new List<Entity>();
		public List<Entity> guys = new List<Entity>();
		
		/// <summary>
		/// Particles, faces, doors and other effects. Most spawn helpers fill the pending list.
		/// </summary>
		public List<Entity> toBeAddedToInert = new List<Entity>();
		public List<Entity> inert = new List<Entity>();
		
		/// <summary>
		/// Pickups. crackedHeart and gunDrop add here directly, with no pending list.
		/// </summary>
		public List<Entity> collectables = new List<Entity>();
		
		public List<Entity> bullets = new List<Entity>();
		public List<Entity> toBeAddedToBullets = new List<Entity>();
		
		/// <summary>
		/// The dialogue faces started in update() track this field, while the reset steps there act
		/// on AppMain.player.
		/// </summary>
		public Entity player;

		/// <summary>
		/// Battle length in milliseconds, set to 40000 when battle mode loads.
		/// </summary>
		public long time;
		/// <summary>
		/// Measures elapsed battle time. It is created in loadLevel(-3) and set to null when the
		/// battle ends.
		/// </summary>
		public Stopwatch st;

		/// <summary>
		/// Starts true, so the first update() builds the level. loadLevel sets it again for every
		/// new map.
		/// </summary>
		public bool clearAndSpawn = true;
		/// <summary>
		/// Set when the battle that just ended beat the stored high score.
		/// </summary>
		public bool newHigh = false;
		
		public World ()
		{
			
		}
		
		/// <summary>
		/// Tries once to spawn a battle enemy at a random spot. If the spot is blocked it returns
		/// without spawning, and update() tries again on a later frame.
		/// </summary>
		private void addRandomMonster(long runningTime) {
			Entity monster = new Entity(8,8);
			// r.Next(n) returns 0..n-1, so x and y fall in [10, (size-20)*tile_s + 10), keeping
			// spawns away from the far edges of the map.
			monster.x = r.Next((level.Width - 20) * AppMain.tile_s) + 10;
			monster.y = r.Next((level.Height - 20) * AppMain.tile_s) + 10;
			
			// no spawning on full tiles please
			if(level.getTileId((int)monster.x / AppMain.tile_s, (int)monster.y / AppMain.tile_s, 3) != 0)
				return;
			
			// Cases 0-3 draw this renderer at 32x32. The large cases 4-6 overwrite it to 128x128
			// and set a 100x100 hitbox.
			AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
			asr.useRenderWidth = true;
			asr.render_h = 32;
			asr.render_w = 32;
			monster.addRenderer(asr);
			monster.frameMax = 1;
			monster.invulnerable = 15;
			
			// The pool of enemy types grows by one every 30 s, up to 7. At 0 s max is 2, so only
			// cases 0-1 can appear; at 30000 ms it is 3. update() passes elapsed time only while
			// the 40000 ms battle is running, so max stays at 3 or below there.
			int max = Math.Min(7, (int)(runningTime / 30000) + 2);
			
			// Cases 0 and 1 differ only in movement (crawler or drifter). Cases 2 and 3 add aimed
			// shots; the second ShootAtPlayerBehaviour argument is a random phase, so spawned
			// shooters do not fire in step.
			switch(r.Next(max)) {
				case 0:
					monster.tiley = 6;
					monster.tilex = 0;
					monster.frameMax = 4;
					monster.health = 30;
					monster.addBehaviour(new PlatformCrawlerBehaviour(true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour());
					break;
				case 1:
					monster.tiley = 6;
					monster.tilex = 0;
					monster.frameMax = 4;
					monster.health = 30;
					monster.addBehaviour(new DriftBehaviour(false));
					monster.addBehaviour(new IsHurtByBulletsBehaviour());
					break;
				case 2:
					monster.tiley = 11;
					monster.tilex = 0;
					monster.frameMax = 2;
					monster.health = 30;
					monster.addBehaviour(new DriftBehaviour(true));
					monster.addBehaviour(new ShootAtPlayerBehaviour(80, r.Next(80), true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour());
					break;
				case 3:
					monster.tiley = 6;
					monster.tilex = 0;
					monster.frameMax = 4;
					monster.health = 30;
					monster.addBehaviour(new DriftBehaviour(false));
					monster.addBehaviour(new ShootAtPlayerBehaviour(30, r.Next(30), true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour());
					break;
				case 4:
					monster.tiley = 6;
					monster.tilex = 0;
					monster.frameMax = 4;
					// The large types get 1000 health and pass true to IsHurtByBulletsBehaviour,
					// unlike the small ones.
					monster.health = 1000;
					asr.render_w = 128;
					asr.render_h = 128;
					monster.w = 100;
					monster.h = 100;
					monster.addBehaviour(new DriftBehaviour(false));
					monster.addBehaviour(new BombDropperBehaviour(10, r.Next(10), true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour(true));
					monster.addBehaviour(new PulseBehaviour(asr, 120, 8, false, true));
					break;
				case 5:
					monster.tiley = 7;
					monster.tilex = 0;
					monster.frameMax = 4;
					monster.health = 1000;
					asr.render_w = 128;
					asr.render_h = 128;
					monster.w = 100;
					monster.h = 100;
					monster.addBehaviour(new DriftBehaviour(false));
					monster.addBehaviour(new ShootAtPlayerBehaviour(10, r.Next(10), true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour(true));
					break;
				case 6:
					monster.tiley = 8;
					monster.tilex = 0;
					monster.frameMax = 2;
					monster.health = 1000;
					asr.render_w = 128;
					asr.render_h = 128;
					monster.w = 100;
					monster.h = 100;
					monster.addBehaviour(new PlatformCrawlerBehaviour(true));
					monster.addBehaviour(new ShootAtPlayerBehaviour(30, r.Next(30), true));
					monster.addBehaviour(new BombDropperBehaviour(30, r.Next(30), true));
					monster.addBehaviour(new IsHurtByBulletsBehaviour(true));
					monster.addBehaviour(new BobBehaviour());
					monster.addBehaviour(new PulseBehaviour(asr, 120, 8, true, true));
					break;
			}
			
			// Added straight to guys, not the pending list. This runs in update() before the
			// updateAll calls, so the monster is updated the same frame.
			guys.Add (monster);
		}
		
		// returns true to reset level
		public bool update() 
		{
			// Runs before the rebuild check, so it also advances on rebuild frames.
			floater += 0.2f;
		
			// Rebuild step. The clearing must come before makeMonsters and makeCollectables, or
			// entities from the previous map would remain alongside the new ones.
			if(clearAndSpawn) {
				
				// Clears any on-screen text left from the previous map.
				AppMain.showText("");
				
				clearAndSpawn = false;
				collectables.Clear();
				guys.Clear();
				inert.Clear();
				bullets.Clear();
				
				AppMain.makeMonsters(this);
				AppMain.makeCollectables(this);
				
				// The player is re-added after guys.Clear(). Its speed, flip and collected flag
				// are reset so nothing carries over from the old map.
				guys.Add(AppMain.player);
				AppMain.player.collected = false;
				AppMain.player.xv = 0;
				AppMain.player.yv = 0;
				AppMain.player.yflip = false;
				// Hearts are refilled to maxHearts, and extra guns are lost on every level load.
				gameState.hearts = gameState.maxHearts;
				gameState.brokenHearts = 0;
				gameState.guns = 0;
				
				
				// First match wins. On stage select, each branch checks that level n-1 is complete
				// and level n is not, to choose the next prompt. Example: level 0 complete and
				// hasGun true, level 1 not complete → QUESTION_2. Level 0 complete without the gun
				// stops earlier at QUESTION_1.
				if(currentLevelNumber == -3) {
					faceAppearBearded(player, I18N.getString(I18N.BATTLE_RULES), false);
				} else if(currentLevelNumber == -1 && !gameState.levelData[0, GameState.HAS_ALL_COMPLETED]) {
					faceAppear(player, I18N.getString(I18N.QUESTION_0), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[0, GameState.HAS_ALL_COMPLETED] && !gameState.hasGun) {
					faceAppearBearded(player, I18N.getString(I18N.QUESTION_1), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[0, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[1, GameState.HAS_ALL_COMPLETED]) {
					faceAppearBearded(player, I18N.getString(I18N.QUESTION_2), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[1, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[2, GameState.HAS_ALL_COMPLETED]) {
					faceAppear(player, I18N.getString(I18N.QUESTION_3), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[2, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[3, GameState.HAS_ALL_COMPLETED]) {
					faceAppearBearded(player, I18N.getString(I18N.QUESTION_4), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[3, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[4, GameState.HAS_ALL_COMPLETED]) {
					faceAppear(player, I18N.getString(I18N.QUESTION_5), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[4, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[5, GameState.HAS_ALL_COMPLETED]) {
					faceAppearBearded(player, I18N.getString(I18N.QUESTION_6), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[5, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[6, GameState.HAS_ALL_COMPLETED]) {
					faceAppear(player, I18N.getString(I18N.QUESTION_7), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[6, GameState.HAS_ALL_COMPLETED] && !gameState.levelData[7, GameState.HAS_ALL_COMPLETED]) {
					faceAppearBearded(player, I18N.getString(I18N.QUESTION_8), false);
				} else if(currentLevelNumber == -1 && gameState.levelData[7, GameState.HAS_ALL_COMPLETED]) {
					faceAppearBearded(player, I18N.getString(I18N.STATEMENT_0), false);
				} else if(currentLevelNumber == 1 && !gameState.hasGun) {
					faceAppear(player, I18N.getString(I18N.TUTORIAL), false);
				}
									
				// The rebuild frame skips input and entity updates.
				return true;
			}
			
			// Battle mode: keep spawning until the timer runs out, then record the score and go
			// back to stage select.
			if(currentLevelNumber == -3) {
				// The milliseconds left of the battle time.
				long timeLeft = time - st.ElapsedMilliseconds;
					
				if(timeLeft > 0) {
					// guys also holds the player and enemy bullets, so those count toward the cap
					// of 15 too.
					if(guys.Count < 15)
						addRandomMonster(st.ElapsedMilliseconds);
				} else {
					
					// Only a strictly higher score replaces the stored best. A tie leaves newHigh
					// false.
					if(gameState.highBattleScore < gameState.battleScore) {
						gameState.highBattleScore = gameState.battleScore;
						newHigh = true;
					} else {
						newHigh = false;
					}
					
					// The stopwatch is dropped here. The next battle creates a new one in
					// loadLevel(-3).
					st.Stop();
					st = null;
					
					AppMain.battleHighScore(this);
					
					// loadLevel sets clearAndSpawn, so the rebuild happens on the next update().
					// The rest of this frame still runs input and entity updates on the freshly
					// cleared state.
					loadLevel(-1);
					
				}
				
			}
			
			left = Input2.GamePad0.Left.Down;
			right = Input2.GamePad0.Right.Down;
			jump = Input2.GamePad0.Cross.Press;
			jumpRelease = Input2.GamePad0.Cross.Release;
			fire = Input2.GamePad0.Square.Press;
			interact = Input2.GamePad0.Triangle.Press;
			shift = Input2.GamePad0.Circle.Press;
				
			// Order is guys, inert, bullets, collectables. Entities spawned by behaviours during
			// these calls go to pending lists (except direct adds) and are not updated until the
			// next frame.
			Entity.updateAll(guys, this);
			Entity.updateAll(inert, this);
			Entity.updateAll(bullets, this);
			Entity.updateAll (collectables, this);
			
			// Each pending list is appended, then cleared, so every pending entity joins exactly
			// once.
			guys.AddRange(toBeAddedToGuys);
			toBeAddedToGuys.Clear();
			
			inert.AddRange(toBeAddedToInert);
			toBeAddedToInert.Clear();
			
			bullets.AddRange(toBeAddedToBullets);
			toBeAddedToBullets.Clear();
			
			return false;
		}
		
		/// <summary>
		/// Switches map and music, then sets clearAndSpawn so the next update() repopulates. It
		/// disposes the current music first, so AppMain.bgm and bgmPlayer must already exist on the
		/// first call.
		/// </summary>
		public void loadLevel(int level) {
			
			currentLevelNumber = level;
			
			AppMain.bgmPlayer.Stop();
			AppMain.bgmPlayer.Dispose();
			AppMain.bgm.Dispose();
			AppMain.drawLoadingComplete(this, 
										AppMain.scene, AppMain.th);
			
			// Battle: save progress, load the arena and reset the score. The stopwatch starts only
			// after battleModeBegin and the blank frames, so the intro does not use up the 40000
			// ms.
			if(level == -3) {
				AppMain.saveState(gameState);
				AppMain.bgm = new Sce.PlayStation.Core.Audio.Bgm("Application/resources/sounds/track5.mp3");
				AppMain.bgmPlayer = AppMain.bgm.CreatePlayer();
				AppMain.bgmPlayer.Loop = true;
				this.level = TiledMax.Map.Open("/Application/resources/battle.tmx");
				time = 40000L;
				gameState.battleScore = 0;
				st = new Stopwatch();
				AppMain.blankFrame();
				AppMain.battleModeBegin(this);
				AppMain.blankFrame();
				st.Start();
				AppMain.bgmPlayer.Play();
			} else if(level == -1) {
				AppMain.saveState(gameState);
				AppMain.bgm = new Sce.PlayStation.Core.Audio.Bgm("Application/resources/sounds/track1.mp3");
				AppMain.bgmPlayer = AppMain.bgm.CreatePlayer();
				AppMain.bgmPlayer.Loop = true;
				this.level = TiledMax.Map.Open("/Application/resources/stageselect.tmx");
				AppMain.bgmPlayer.Play();
			} else if(level == 9) {
				AppMain.saveState(gameState);
				AppMain.bgm = new Sce.PlayStation.Core.Audio.Bgm("Application/resources/sounds/track1.mp3");
				AppMain.bgmPlayer = AppMain.bgm.CreatePlayer();
				AppMain.bgmPlayer.Loop = true;
				this.level = TiledMax.Map.Open("/Application/resources/toend.tmx");
				AppMain.bgmPlayer.Play();
			} else {
				// Music cycles through four tracks by level number: level 3 → track4.mp3, level 4
				// → track1.mp3. The map file name is "level0" followed by the number, so level 3
				// opens level03.tmx.
				AppMain.bgm = new Sce.PlayStation.Core.Audio.Bgm("Application/resources/sounds/track" + (level % 4 + 1) + ".mp3");
				AppMain.bgmPlayer = AppMain.bgm.CreatePlayer();
				AppMain.bgmPlayer.Loop = true;
				this.level = TiledMax.Map.Open("/Application/resources/level0" + level + ".tmx");
				AppMain.bgmPlayer.Play();
			}
			clearAndSpawn = true;
		}
		
		/// <summary>
		/// Dust puff: xv is one fifth of the source's xv plus a random term in (-6, 6), and yv
		/// falls in (-9, -3]. The particle bounces and expires after 80 frames of TimeOutBehaviour.
		/// </summary>
		public void dust(Entity player) {
			Entity dust = new Entity(16, 16);
			dust.x = player.x;
			dust.y = player.y;			
			dust.xv = player.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
			dust.yv = - (float)r.NextDouble() * 6f - 3f;
			dust.tiley = 1; dust.tilex = 13;
			dust.addBehaviour(new BounceBehaviour(4));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(80));
			toBeAddedToInert.Add(dust);
		}
		
		/// <summary>
		/// Same motion as dust, with the sprite at column 14 of row 1 and a 100-frame timeout.
		/// </summary>
		public void grass(Entity player) {
			Entity dust = new Entity(16, 16);
			dust.x = player.x;
			dust.y = player.y;			
			dust.xv = player.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
			dust.yv = - (float)r.NextDouble() * 6f - 3f;
			dust.tiley = 1; dust.tilex = 14;
			dust.addBehaviour(new BounceBehaviour(4));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(dust);
		}
		
		/// <summary>
		/// Same motion as grass, using the sprite one row lower.
		/// </summary>
		public void leaf(Entity player) {
			Entity dust = new Entity(16, 16);
			dust.x = player.x;
			dust.y = player.y;			
			dust.xv = player.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
			dust.yv = - (float)r.NextDouble() * 6f - 3f;
			dust.tiley = 2; dust.tilex = 14;
			dust.addBehaviour(new BounceBehaviour(4));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(dust);
		}
		
		/// <summary>
		/// Spawns at a random x across the offscreen width, at the source's height. yv is in [0,
		/// 3), so it drifts downward instead of bouncing.
		/// </summary>
		public void fallLeaf(Entity player) {
			Entity dust = new Entity(16, 16);
			dust.x = r.Next(AppMain.offscreenWidth);
			dust.y = player.y;
			dust.xv = player.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
			dust.yv = (float)r.NextDouble() * 3f;
			dust.tiley = 2; dust.tilex = 14;
			dust.addBehaviour(new VelocityBehaviour(false));
			dust.addBehaviour(new DriftBehaviour(true));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(dust);
		}
		
		/// <summary>
		/// Burst of 16 particles with dust motion, each randomly using sprite column 13 or 14.
		/// </summary>
		public void spark(Entity player) {
			for(int i = 0; i < 16; i++) {
				Entity dust = new Entity(16, 16);
				dust.x = player.x;
				dust.y = player.y;			
				dust.xv = player.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
				dust.yv = - (float)r.NextDouble() * 6f - 3f;
				dust.tiley = 0; dust.tilex = 13 + (r.NextDouble() > 0.5 ? 0 : 1);
				dust.addBehaviour(new BounceBehaviour(4));
				dust.addRenderer(new SmallSpriteRenderer());
				dust.addBehaviour(new TimeOutBehaviour(100));
				toBeAddedToInert.Add(dust);
			}
		}
		
		/// <summary>
		/// r.Next(-1, 1) returns only -1 or 0, so each velocity gets the source's speed divided by
		/// 5 plus either -1 or 0.
		/// </summary>
		public void bling(Entity player) {
			Entity bling = new Entity(16, 16);
			bling.x = player.x;
			bling.y = player.y;			
			bling.xv = player.xv / 5f + r.Next(-1, 1);
			bling.yv = player.yv / 5f + r.Next(-1, 1);
			bling.tiley = 0; bling.tilex = 13 + (r.NextDouble() > 0.5 ? 0 : 1);
			bling.addBehaviour(new VelocityBehaviour(true));
			bling.addRenderer(new SmallSpriteRenderer());
			bling.addBehaviour(new TimeOutBehaviour(10));
			toBeAddedToInert.Add(bling);
		}
		
		/// <summary>
		/// Player-shaped after-image offset i pixels horizontally, facing the other way, gone after
		/// 15 frames.
		/// </summary>
		public void ghostPlayerAt(Entity player, int i) {
			Entity ghost = new Entity(32, 32);
			ghost.x = player.x + i;
			ghost.y = player.y;
			ghost.tiley = 4; ghost.tilex = 1;
			ghost.frameMax = 1;
			ghost.invulnerable = 15;
			ghost.faceLeft = !player.faceLeft;
			ghost.yflip = player.yflip;
			ghost.addBehaviour(new TimeOutBehaviour(15));
			ghost.addRenderer(new AnimatedSpriteRenderer());
			toBeAddedToInert.Add(ghost);
		}
		
		/// <summary>
		/// Like ghostPlayerAt but at the player's own position. i is both the invulnerable counter
		/// and the lifetime.
		/// </summary>
		public void ghostPlayer(Entity player, int i) {
			Entity ghost = new Entity(32, 32);
			ghost.x = player.x;
			ghost.y = player.y;
			ghost.tiley = 4; ghost.tilex = 1;
			ghost.frameMax = 1;
			ghost.invulnerable = i;
			ghost.faceLeft = !player.faceLeft;
			ghost.yflip = player.yflip;
			ghost.addBehaviour(new TimeOutBehaviour(i));
			ghost.addRenderer(new AnimatedSpriteRenderer());
			toBeAddedToInert.Add(ghost);
		}
		
		/// <summary>
		/// Pickup thrown upward at yv -8, 16 px left of the source. It carries
		/// COLLECT_CRACKED_HEART and disappears after 300 frames if not collected.
		/// </summary>
		public void crackedHeart(Entity player) {
			Entity b = new Entity(32, 32);
			b.x = player.x - 16;
			b.y = player.y;		
			b.xv = (float)r.NextDouble() * 8 - (float)r.NextDouble() * 8;
			b.yv = -8;
			b.tiley = 2; b.tilex = 8;
			b.frameMax = 1;
			b.invulnerable = 30;
			b.collectValue = CollectsBehaviour.COLLECT_CRACKED_HEART;
			b.addBehaviour(new BounceBehaviour(32));
			b.addRenderer(new AnimatedSpriteRenderer());
			b.addBehaviour(new TimeOutBehaviour(300));
			
			collectables.Add(b);
		}
		
		/// <summary>
		/// Same throw and timeout as crackedHeart, but carrying COLLECT_GUN and a different sprite.
		/// </summary>
		public void gunDrop(Entity player) {
			Entity b = new Entity(32, 32);
			b.x = player.x - 16;
			b.y = player.y;		
			b.xv = (float)r.NextDouble() * 8 - (float)r.NextDouble() * 8;
			b.yv = -8;
			b.tiley = 2; b.tilex = 6;
			b.frameMax = 1;
			b.invulnerable = 30;
			b.collectValue = CollectsBehaviour.COLLECT_GUN;
			b.addBehaviour(new BounceBehaviour(32));
			b.addRenderer(new AnimatedSpriteRenderer());
			b.addBehaviour(new TimeOutBehaviour(300));
			
			collectables.Add(b);
		}
		
		/// <summary>
		/// Two heart halves thrown at random. The second is mirrored through faceLeft and uses a
		/// stronger BounceBehaviour argument.
		/// </summary>
		public void brokenHeart(Entity player) {
			Entity b = new Entity(32, 32);
			b.x = player.x;
			b.y = player.y;		
			b.xv = (float)r.NextDouble() * 8 - (float)r.NextDouble() * 8;
			b.yv = -(float)r.NextDouble() * 6 - 3;
			b.tiley = 2; b.tilex = 9;
			b.frameMax = 1;
			b.addBehaviour(new BounceBehaviour(16));
			b.addRenderer(new AnimatedSpriteRenderer());
			b.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(b);
			
			b = new Entity(32, 32);
			b.x = player.x;
			b.y = player.y;		
			b.xv = (float)r.NextDouble() * 8 - (float)r.NextDouble() * 8;
			b.yv = -(float)r.NextDouble() * 6 - 3;
			b.tiley = 2; b.tilex = 9;
			b.frameMax = 1;
			b.faceLeft = !b.faceLeft;
			b.addBehaviour(new BounceBehaviour(32));
			b.addRenderer(new AnimatedSpriteRenderer());
			b.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(b);
		}
		
		/// <summary>
		/// Impact particle snapped toward a tile boundary: with a tile size of 32 and bullet.x 70,
		/// 70 % 32 = 6, so a rightward bullet puts it at 64 and a leftward one at 76.
		/// </summary>
		public void wallHit(Entity bullet) {
			Entity dust = new Entity(16, 16);
			dust.x = bullet.x;
			dust.y = bullet.y;		
			if(bullet.xv > 0) 
				dust.x -= bullet.x % AppMain.tile_s;
			else
				dust.x += bullet.x % AppMain.tile_s;
			// One coin flip picks both the sprite row (3 or 0) and an extra 3 of upward speed.
			bool b = r.NextDouble() > 0.5;
			// Thrown back against the bullet's direction at one fifth of its speed.
			dust.xv = bullet.xv / 5f * -1f;
			dust.yv = - (float)r.NextDouble() * 6f - 3f - (b ? 3 : 0);
			dust.tiley = b ? 3 : 0; dust.tilex = 13;
			dust.addBehaviour(new BounceBehaviour(4));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(40));
			toBeAddedToInert.Add(dust);
		}
		
		/// <summary>
		/// Hit particle with a random xv in (-8, 8), independent of the bullet's direction.
		/// </summary>
		public void damage(Entity bullet) {
			Entity dust = new Entity(16, 16);
			dust.x = bullet.x;
			dust.y = bullet.y;		
			dust.xv = (float)(r.NextDouble() * 8 - r.NextDouble() * 8);
			dust.yv = - (float)r.NextDouble() * 6f - 3f;
			dust.tiley = 1; dust.tilex = 12;
			dust.addBehaviour(new BounceBehaviour(4));
			dust.addRenderer(new SmallSpriteRenderer());
			dust.addBehaviour(new TimeOutBehaviour(80));
			toBeAddedToInert.Add(dust);
		}
		
		// bad guys
		public void badFire(Entity shooter, Entity at) {
			Entity bullet = new Entity(8, 8);
			bullet.x = shooter.x;
			bullet.y = shooter.y;
			
			if(at != null) {
				float rad = (float)Math.Atan2(at.x - shooter.x, at.y - shooter.y);
				bullet.xv = (int)(Math.Sin(rad) * 6);
				bullet.yv = (int)(Math.Cos(rad) * 6);
			} else {
				bullet.xv = (shooter.faceLeft ? -6 : 6);
			}
			bullet.tiley = 5; bullet.tilex = 7;
			bullet.frameMax = 1;
			bullet.addBehaviour(new VelocityBehaviour(false));
			bullet.addBehaviour(new DiesOnGroundBehaviour());
			bullet.addBehaviour(new SparkleBehaviour(2, 0));
			AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
			asr.render_h = 32;
			asr.render_w = 32;
			asr.useRenderWidth = true;
			bullet.addRenderer(asr);
			bullet.addBehaviour(new TimeOutBehaviour(120));
			// Enemy shots join guys, not bullets.
			toBeAddedToGuys.Add(bullet);	
		}
		
		/// <summary>
		/// Like badFire but faster (10) and short-lived (11 frames). It carries
		/// ShootFacesAtPlayerBehaviour, so it can spawn further shots.
		/// </summary>
		public void badFace(Entity shooter, Entity at) {
			Entity bullet = new Entity(26, 26);
			bullet.x = shooter.x;
			bullet.y = shooter.y;
			
			if(at != null) {
				float rad = (float)Math.Atan2(at.x - shooter.x, at.y - shooter.y);
				bullet.xv = (int)(Math.Sin(rad) * 10);
				bullet.yv = (int)(Math.Cos(rad) * 10);
			} else {
				bullet.xv = (shooter.faceLeft ? -6 : 6);
			}
			bullet.tiley = 4; bullet.tilex = 8;
			bullet.frameMax = 4;
			bullet.addBehaviour(new VelocityBehaviour(true));
			bullet.addBehaviour(new ShootFacesAtPlayerBehaviour(10, 0, true));
			bullet.addBehaviour(new DiesOnGroundBehaviour());
			bullet.addBehaviour(new SparkleBehaviour(2, 0));
			AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
			asr.render_h = 32;
			asr.render_w = 32;
			asr.useRenderWidth = true;
			bullet.addRenderer(asr);
			bullet.addBehaviour(new TimeOutBehaviour(11));
			toBeAddedToGuys.Add(bullet);	
		}
		
		/// <summary>
		/// xv is r.Next(-4, 4), so -4..3. yv starts at 0.
		/// </summary>
		public void badBomb(Entity shooter, bool bounce) {
			Entity bullet = new Entity(8, 8);
			bullet.x = shooter.x;
			bullet.y = shooter.y;
			bullet.xv = r.Next(-4, 4);
			bullet.tiley = 5; bullet.tilex = 7;
			bullet.frameMax = 1;
			bullet.addBehaviour(new VelocityBehaviour(false));
			if(bounce)
				bullet.addBehaviour(new BounceBehaviour(8));
			bullet.addBehaviour(new DiesOnGroundBehaviour());
			bullet.addBehaviour(new SparkleBehaviour(2, 0));
			AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
			asr.render_h = 32;
			asr.render_w = 32;
			asr.useRenderWidth = true;
			bullet.addRenderer(asr);
			bullet.addBehaviour(new TimeOutBehaviour(120));
			toBeAddedToGuys.Add(bullet);	
				
		}
		
		/// <summary>
		/// Ring of 20 shots, each 2π/20 (18°) apart at speed 8. They go to inert rather than guys.
		/// </summary>
		public void superDeath(Entity shooter) {
			int max = 20;
			for(int i = 0; i < max; i++) {
				Entity bullet = new Entity(8, 8);
				bullet.x = shooter.x;
				bullet.y = shooter.y;
				
				float rad = (float)(Math.PI* 2 * i) / max;
				
				bullet.xv = (float)Math.Sin(rad) * 8;
				bullet.yv = (float)Math.Cos(rad) * 8;
				
				bullet.tiley = 5; bullet.tilex = 7;
				bullet.frameMax = 1;
				bullet.addBehaviour(new VelocityBehaviour(false));
				bullet.addBehaviour(new DiesOnGroundBehaviour());
				bullet.addBehaviour(new SparkleBehaviour(2, 0));
				AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
				asr.render_h = 32;
				asr.render_w = 32;
				asr.useRenderWidth = true;
				bullet.addRenderer(asr);
				bullet.addBehaviour(new TimeOutBehaviour(120));
				toBeAddedToInert.Add(bullet);	
				
			}
		}
		
		/// <summary>
		/// Same ring as superDeath but with no renderer and no DiesOnGroundBehaviour, and it lasts
		/// only 18 frames.
		/// </summary>
		public void superDeathSm(Entity shooter) {
			int max = 20;
			for(int i = 0; i < max; i++) {
				Entity bullet = new Entity(8, 8);
				bullet.x = shooter.x;
				bullet.y = shooter.y;
				
				float rad = (float)(Math.PI* 2 * i) / max;
				
				bullet.xv = (float)Math.Sin(rad) * 8;
				bullet.yv = (float)Math.Cos(rad) * 8;
				
				bullet.tiley = 5; bullet.tilex = 7;
				bullet.frameMax = 1;
				bullet.addBehaviour(new VelocityBehaviour(false));
				bullet.addBehaviour(new SparkleBehaviour(2, 0));
				bullet.addBehaviour(new TimeOutBehaviour(18));
				toBeAddedToInert.Add(bullet);	
				
			}
		}
		
		/// <summary>
		/// The angle rr is in [0, 1) radians from the +y axis, so xv falls in [0, 6.73) and yv in
		/// (4.32, 8].
		/// </summary>
		public void balls(Entity shooter) {
			Entity bullet = new Entity(8, 8);
			bullet.x = shooter.x;
			bullet.y = shooter.y;
			
			double rr = r.NextDouble();
			bullet.xv = (float)Math.Sin(rr) * 8;
			bullet.yv = (float)Math.Cos(rr) * 8;
			
			bullet.tiley = 5; bullet.tilex = 7;
			bullet.frameMax = 1;
			bullet.addBehaviour(new VelocityBehaviour(false));
			bullet.addBehaviour(new DiesOnGroundBehaviour());
			bullet.addBehaviour(new SparkleBehaviour(2, 0));
			AnimatedSpriteRenderer asr = new AnimatedSpriteRenderer();
			asr.render_h = 32;
			asr.render_w = 32;
			asr.useRenderWidth = true;
			bullet.addRenderer(asr);
			bullet.addBehaviour(new TimeOutBehaviour(120));
			toBeAddedToInert.Add(bullet);	
			
		}
		
		/// <summary>
		/// Splits the monster's sprite into four 16-px quarters. Tile coordinates double and i
		/// picks the quadrant: a monster at tiley 6, tilex 0 gives pieces (12,0), (12,1), (13,0)
		/// and (13,1).
		/// </summary>
		public void dead(Entity monster) {
			for(int i = 0; i < 4; i++) {
				Entity bullet = new Entity(16, 16);
				bullet.x = monster.x;
				bullet.y = monster.y;
				
				bullet.xv = (float)(r.NextDouble() * 8 - r.NextDouble() * 8);
				bullet.yv = (float)r.NextDouble() * -3 - 6;
				bullet.tiley = monster.tiley * 2 + i / 2; bullet.tilex = monster.tilex * 2 + i % 2 ;
				bullet.addBehaviour(new BounceBehaviour(16));
				bullet.addRenderer(new SmallSpriteRenderer());
				bullet.addBehaviour(new TimeOutBehaviour(80));
				toBeAddedToInert.Add(bullet);	
			}	
		}
		
		// player
		public void shoot(Entity player) {
			AppMain.shoot.Play();
			for(int i = 0; i < gameState.guns + 1; i++) {
				Entity bullet = new Entity(16, 16);
				bullet.x = player.x + (player.faceLeft ? -16 : 16);
				bullet.y = player.y;
				bullet.xv = (player.faceLeft ? -15 : 15);
				bullet.yv = (float)r.NextDouble() - (float)r.NextDouble();
				if(i % 2 == 1)
					bullet.yv += 2;
				if(i % 3 == 2)
					bullet.yv -= 2;
				bullet.tiley = 0; bullet.tilex = 12;
				bullet.w = 16; bullet.h = 16;
				bullet.damage = 20;
				bullet.addBehaviour(new VelocityBehaviour(false));
				bullet.addBehaviour(new BulletBehaviour());
				bullet.addRenderer(new SmallSpriteRenderer());
				bullet.addBehaviour(new TimeOutBehaviour(80));
				// Player shots go to the bullets list, separate from enemy shots in guys.
				toBeAddedToBullets.Add(bullet);	
			}
		}
		
		
		/// <summary>
		/// Spawns one tracking companion 132 px above the player. lickyOn keeps it to a single
		/// spawn.
		/// </summary>
		public void licky(Entity player) {
			if(lickyOn)
				return;
			
			Entity b = new Entity(32, 32);
			b.x = player.x;
			b.y = player.y - 132;
			b.tiley = 5;b.tilex = 9;
			b.frameMax = 2;
			b.addBehaviour(new TrackBehaviour(player, 80));
			b.addRenderer(new AnimatedSpriteRenderer());
			toBeAddedToInert.Add(b);
			lickyOn = true;
			
		}
		
		/// <summary>
		/// The door from level 8 loads level 9; any other level's door returns to stage select
		/// (-1).
		/// </summary>
		public void exitDoor() { 
			Entity e = new Entity(32,32);
			e.x = endx;
			e.y = endy;
			e.tiley = 3; e.tilex = 4;
			e.frameMax = 2;
			if(currentLevelNumber == 8) 
				e.addBehaviour(new LoadsLevelBehaviour(9));
			else
				e.addBehaviour(new LoadsLevelBehaviour(-1));
			e.addRenderer(new AnimatedSpriteRenderer());
			toBeAddedToInert.Add(e);
		}
		
		/// <summary>
		/// Bobbing marker placed 32 px left of the given door.
		/// </summary>
		public void balloonCompleted(Entity door) { 
			Entity e = new Entity(32,32);
			e.x = door.x - 32;
			e.y = door.y ;
			e.tiley = 5; e.tilex = 8;
			e.frameMax = 1;
			e.addBehaviour(new BobBehaviour());
			e.addRenderer(new AnimatedSpriteRenderer());
			toBeAddedToInert.Add(e);
		}
		
		/// <summary>
		/// Same motion as dust, using the row 11, column 22 sprite.
		/// </summary>
		public void lickspittle(Entity e) {
			Entity b = new Entity(16, 16);
			b.x = e.x;
			b.y = e.y;
			b.xv = e.xv / 5f + (float)r.NextDouble() * 6f - (float)r.NextDouble() * 6f;
			b.yv = - (float)r.NextDouble() * 6f - 3f;
			b.tiley = 11; b.tilex = 22;
			b.addBehaviour(new BounceBehaviour(4));
			b.addRenderer(new SmallSpriteRenderer());
			b.addBehaviour(new TimeOutBehaviour(100));
			toBeAddedToInert.Add(b);
		}
		
		/// <summary>
		/// Dialogue face with zero width that follows the player through an offset TrackBehaviour.
		/// holdPlayer is passed to FaceAppearBehaviour, and the text is upper-cased, so s must not
		/// be null.
		/// </summary>
		public void faceAppear(Entity player, string s, bool holdPlayer) {
			Entity e = new Entity(0, 64);
			e.addRenderer(new AnimatedSpriteRenderer());
			TrackBehaviour tb = new TrackBehaviour(player, -1);
			tb.offset = true;
			e.addBehaviour(tb);
			e.addBehaviour(new FaceAppearBehaviour(holdPlayer));
			e.x = player.x;
			e.y = player.y;
			e.frameMax = 1;
			e.tiley = 4; e.tilex = 5;
			e.text = s.ToUpper();
			toBeAddedToInert.Add(e);
		}
		
		/// <summary>
		/// Same as faceAppear except for the sprite row (6 instead of 4).
		/// </summary>
		public void faceAppearBearded(Entity player, string s, bool holdPlayer) {
			Entity e = new Entity(0, 64);
			e.addRenderer(new AnimatedSpriteRenderer());
			TrackBehaviour tb = new TrackBehaviour(player, -1);
			tb.offset = true;
			e.addBehaviour(tb);
			e.addBehaviour(new FaceAppearBehaviour(holdPlayer));
			e.x = player.x;
			e.y = player.y;
			e.frameMax = 1;
			e.tiley = 6; e.tilex = 5;
			e.text = s.ToUpper();
			toBeAddedToInert.Add(e);
		}
	}
}
