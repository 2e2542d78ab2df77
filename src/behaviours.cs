/*
 * Per-frame entity logic for a 2D platformer. Each Behaviour class runs once per call to Perform
 * with its entity and the World. It changes entity fields such as position, size, health and
 * invulnerable, and the shared World.gameState, and triggers world effects and AppMain sounds.
 * Entities that must go are appended to the fourth list instead of being removed directly. Several
 * spawners share one timer: it counts frames only while the entity's box overlaps the visible area
 * and fires when the count reaches rate. I18N loads the localized text used by the face and portal
 * behaviours the first time a string is asked for.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using TiledMax;

namespace PlatformerPrototype
{
    /// <summary>
    /// Contract for per-frame logic: Perform receives the owning entity, the world and two removal
    /// lists; the implementations here only ever append to the entity list.
    /// </summary>
    public interface Behaviour {
        void Perform(Entity e, World w, List<Behaviour> removeBehaviour, List<Entity> removeEntity);
    }

    /// <summary>
    /// Drawing counterpart to Behaviour, taking the same entity and world.
    /// </summary>
    public interface Renderer {
        void draw(Entity e, World w);
    }


    /// <summary>
    /// Handles the entity leaving the level and touching guys. Broken hearts are spent before whole
    /// hearts; with none of either left, a death sequence starts that later reloads level -1.
    /// </summary>
    public class IsHurtByGuysBehaviour : Behaviour {
        /// <summary>
        /// Death countdown in frames; it only moves while dead is true.
        /// </summary>
        private int deathCount = 100;
        private bool dead = false;
        public IsHurtByGuysBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(dead) {
                // After the countdown ends: hearts are refilled to maxHearts, level -1 is loaded,
                // the entity is queued for removal and the state is reset.
                if(deathCount == 0) {
                    w.gameState.hearts = w.gameState.maxHearts;
					w.loadLevel(-1);
					ler.Add(e);
					dead = false;
                    deathCount = 100;
                }

                // On the first death the counter goes 100 to 99 on the first dead frame, so the
                // effects play once, on the second dead frame.
                if(deathCount == 99) {
                    w.spark(e);
                    w.dead(e);
                    AppMain.death_2.Play();
                }
                deathCount--;
            } else { 
				// The out-of-bounds test uses pixels: more than 8 tiles past the bottom or right
				// edge, or more than 128 px past the top or left. Example: a level 20 tiles high
				// triggers at y > 28 * tile_s. This branch does not check invulnerable, so falling
				// out always costs a heart.
				if(e.y>(w.level.Height+8)*AppMain.tile_s | e.y<-128 | e.x>(w.level.Width+8)*AppMain.tile_s | e.x<-128) {
					// Any heart loss clears guns and grants 50 frames of invulnerability. Out of
					// bounds, the entity is also moved back to the start point with gravity
					// unflipped.
					w.gameState.guns = 0;
					e.invulnerable = 50;
					
					
					if(w.gameState.brokenHearts>0) {
						e.x = w.startx;
						e.y = w.starty;
						e.yflip = false;
						AppMain.dropheart.Play();
						w.gameState.brokenHearts-=1;
					    w.brokenHeart(e);
					} else if(w.gameState.hearts>0) {
					    e.x = w.startx;
						e.y = w.starty;
						e.yflip = false;
					    w.gameState.hearts-=1;
					    w.crackedHeart(e);
						AppMain.dropheart.Play();
					} else {
					    dead = true;
						e.collected = true;
					}   
				} else {
					// Any positive invulnerable value ignores contact with guys entirely.
					if(e.invulnerable>0)
						return;
					// Once a guy has taken a heart, the player is invulnerable, so other guys
					// overlapping in the same frame take nothing.
					foreach(Entity b in w.guys) {
						// After the first hit sets invulnerable to 50, the loop stops, so at most
						// one heart is lost per frame.
						if(e.invulnerable>0) break;
						// The player can be in w.guys, so it is skipped to avoid hurting itself.
						if(b==w.player) continue;
						// Guys that are themselves invulnerable do no harm.
						if(b.invulnerable==0 && b.intersects(e)) {
						    w.gameState.guns = 0;
							e.invulnerable = 50;
							if(w.gameState.brokenHearts>0) {
								AppMain.dropheart.Play();
								w.gameState.brokenHearts-=1;
								w.brokenHeart(e);
							} else if(w.gameState.hearts>0) {
								w.gameState.hearts-=1;
								w.crackedHeart(e);
								AppMain.dropheart.Play();
							} else {
								dead = true;
								e.collected = true;
							}					
						}
					}
				}
			}    
        }
    }

    /// <summary>
    /// Applies bullet damage. Each overlapping bullet subtracts its damage and is consumed. A kill
    /// queues the entity, adds score and time, and may drop a pickup.
    /// </summary>
    public class IsHurtByBulletsBehaviour : Behaviour {
        /// <summary>
        /// When true, a kill also triggers w.superDeath on the entity.
        /// </summary>
        bool superDeath = false;
        public IsHurtByBulletsBehaviour(bool superDeath) {
            this.superDeath = superDeath;
        }
        public IsHurtByBulletsBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            // Invulnerable or already-dead entities are neither hit nor rewarded again.
            if(e.invulnerable>0 | e.health<=0) return;
            // Hit bullets are gathered here and removed after the loop, because removing from
            // w.bullets inside the foreach would make List enumeration throw.
            List<Entity> remove = new List<Entity>();
            foreach(Entity b in w.bullets) {
                // Once health drops to zero or below, later bullets in the same frame are not
                // consumed.
                if(e.health<=0) break;
                if(b.intersects(e)) {
                    remove.Add(b);
                    e.health -= b.damage;
                    
                    
					w.wallHit(b);
					w.wallHit(b);
					w.damage(e);
					w.damage(e);
					
					AppMain.hit.Play();
					
					// A kill adds 18 to both score and battleScore and 1500 to w.time.
					if(e.health<=0) {
					    ler.Add(e);
					    w.damage(e);
					    w.damage(e);	
						w.damage(e);
						w.damage(e);	
					    
					    
					    w.dead(e);
					    AppMain.death_1.Play();

                        w.gameState.score+= 18;
                        w.gameState.battleScore+= 18;
                        w.time+= 1500;
					
						// Drops: Next(5)==0 gives a cracked heart 1 time in 5. Otherwise, if the
						// player has the gun, 1 in 6 gives a gun, which is 4/5 × 1/6 = 2/15 of
						// kills overall.
						if(w.r.Next(5)==0) w.crackedHeart(e);
						else if(w.gameState.hasGun && w.r.Next(6)==0) w.gunDrop(e);
						
						if(superDeath) {
							w.superDeath(e);
						}
					}
                }
            }     
            // Deferred removal of the bullets that hit.
            foreach(Entity r in remove) {
                w.bullets.Remove(r);
            }        
        }
    }
    
    /// <summary>
    /// Waits 60 frames, then shrinks width by a tenth (at least 1) each frame. At width 0 it sparks
    /// and queues removal. Example: 40 → 36 → 33 → 30 → 27 → 25 …, then steps of 1 below 20.
    /// </summary>
    public class PeaceOutBehaviour : Behaviour {
        /// <summary>
        /// Frames left before shrinking starts.
        /// </summary>
        int peace = 60;
        public PeaceOutBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(peace>0)
                peace--;
            else {
                if(e.w>0) {
                    e.w-=Math.Max(e.w/10, 1);
                } else {
                    w.spark(e);
                    ler.Add(e);
                }
            }
        }
    }
    
    /// <summary>
    /// Walks at 2 px per frame and reverses at walls. When flies is false it also reverses at
    /// ledges.
    /// </summary>
    public class PlatformCrawlerBehaviour : Behaviour {
        bool flies;
        /// <summary>
        /// Current direction; flipped by the probes below and turned into xv at the start of each
        /// frame.
        /// </summary>
        bool left = false;
        public PlatformCrawlerBehaviour(bool flies) {
            this.flies = flies;
        }
        /// <summary>
        /// The probe is shifted down 16 px first. Anything under one tile in x or y then counts as
        /// solid, so the level's first row and column act as walls. Otherwise a tile is solid when
        /// layer 3 holds a nonzero id there.
        /// </summary>
        private static bool isSolid(float x, float y, World w) {
            y+=16;
   
            if(x/AppMain.tile_s<1 | y/AppMain.tile_s<1) return true;
            return w.level.getTileId((int)x/AppMain.tile_s, (int)y/AppMain.tile_s, 3)!=0;        
        }
        private static bool isOnGrass(float x, float y, World w) {
            y+=16;
            return w.level.getTileId((int)x/AppMain.tile_s, (int)(y-8)/AppMain.tile_s, 2)!=0;        
        }
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            // Velocity is reset from the flag every frame, so xv set elsewhere does not persist.
            if(left) {
                e.xv = -2;
                e.faceLeft = true;
            } else {
                e.xv = 2;
                e.faceLeft = false;
            }
            
            // The wall probe is 15 px ahead at the entity's own height (-16 + 16). The ledge probe
            // checks 18 px lower (+2 + 16); no ground there means a drop ahead.
            if(e.xv<0) {
                if(isSolid(e.x-15, e.y-16, w))
                    left = !left;
                else if(!flies && !isSolid(e.x-15, e.y+2, w))
                    left = !left;
            }
            
            if(e.xv>0) {
                if(isSolid(e.x+15, e.y-16, w))
                    left = !left;
                else if(!flies && !isSolid(e.x+15, e.y+2, w))
                    left = !left;
            }
            
            // yv is applied too, though this behaviour never sets it.
            e.x+=e.xv;
            e.y+=e.yv;
        }
    }
    
    /// <summary>
    /// Fires number shots at the player, or untargeted, each time the on-screen frame counter
    /// reaches rate.
    /// </summary>
    public class ShootAtPlayerBehaviour : Behaviour {
        /// <summary>
        /// Shots per volley; public so it can be changed after construction.
        /// </summary>
        public int number = 1;
        int rate;
        int count;
        bool atPlayer;
        /// <summary>
        /// start is the initial count. start = rate - 1 fires on the first visible frame. The
        /// counter only resets on an exact match, so start must be below rate for it ever to fire.
        /// </summary>
        public ShootAtPlayerBehaviour(int rate, int start, bool atPlayer) {
            this.rate = rate;
            this.count = start;
            this.atPlayer = atPlayer;
        }
        public void Perform(Entity e, World wo, List<Behaviour> lbr, List<Entity> ler) {
           
            int xoffset = wo.xoffset;
            int yoffset = wo.yoffset;
            int offscreenWidth = AppMain.offscreenWidth;
            int offscreenHeight = AppMain.offscreenHeight;             
            
            
            // Inclusive box-overlap test between the entity (x..x+w, y..y+h) and the view
            // rectangle at (xoffset, yoffset) of size offscreenWidth × offscreenHeight; off-screen
            // frames do not advance the timer.
            if (e.x<=xoffset+offscreenWidth && e.x+e.w>=xoffset &&
                e.y<=yoffset+offscreenHeight && e.y+e.h>=yoffset) {
                if((++count)==rate) {
                    count = 0;
                    // With atPlayer false a null target is passed to badFire.
                    for(int i=0;i<number;i++)
                        wo.badFire(e, atPlayer?wo.player:null);
                }
            }
        }
    }
    
    /// <summary>
    /// Removes the entity with wall-hit effects once its own position is inside a solid tile.
    /// </summary>
    public class DiesOnGroundBehaviour : Behaviour {
        public DiesOnGroundBehaviour() {}
        /// <summary>
        /// Unlike the crawler probe there is no 16 px shift; the first tile row and column still
        /// count as solid, so passing the top or left edge also removes it.
        /// </summary>
        private static bool isSolid(float x, float y, World w) {

            if(x/AppMain.tile_s<1 | y/AppMain.tile_s<1) return true;
            return w.level.getTileId((int)x/AppMain.tile_s, (int)y/AppMain.tile_s, 3)!=0;
        }
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(isSolid(e.x, e.y, w)) {
                ler.Add(e);
					w.wallHit(e);
					w.wallHit(e);
					w.wallHit(e);
					w.wallHit(e);
            }        
        }
    }
    
    /// <summary>
    /// Pulses the entity between width 80 and 16, advancing tilex on each shrink until tilex
    /// reaches 9. It then grows to 64 and shows e.text one line at a time, and finally removes
    /// itself and unfreezes the player.
    /// </summary>
    public class FaceAppearBehaviour : Behaviour {
        /// <summary>
        /// True while shrinking, false while growing.
        /// </summary>
        bool shr = false;
        /// <summary>
        /// Index of the next text line to show.
        /// </summary>
        int line = 0;
        /// <summary>
        /// Frames left on the current line: length × 2 + 30, so a 10-character line stays 50
        /// frames.
        /// </summary>
        int sayfor = 0;
        bool freeze = false;
        public FaceAppearBehaviour(bool freeze) {
            // The sound plays when the behaviour is built, not on its first Perform.
            AppMain.face.Play();
            this.freeze = freeze;
        }
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            int speed = 4;
            // The freeze is set again every frame and is lifted only after the last line.
            if(freeze) 
                w.player.freeze = true;
            
            if(e.tilex < 9) {
                if(shr) {
                    if(e.w>16) 
                        e.w-=Math.Max(speed, e.w/10);
                    else {
                        e.tilex++;
                        shr = false;
                        AppMain.grow.Play();
                    }
                } else {
                    if(e.w<80) 
                        e.w+=Math.Max(speed, (128-e.w)/10);
                    else {
                        shr = true;
                        AppMain.grow.Play();
                    }
                }
            } else {
                    if(e.w<64) 
                        e.w+=Math.Max(speed, (64-e.w)/10);
                    else {
                        e.frameMax=3;
                        if(sayfor==0) {
                            // Lines are split on real newlines; I18N turns literal \n sequences
                            // into them, so one string entry can hold several lines.
                            string[] lines = e.text.Split(new char[]{'\n'});
                            // All lines shown: the text is cleared, the entity is queued for
                            // removal and the player is unfrozen.
                            if(line>=lines.Length) {
                                w.dead(e);
                                w.spark(e);
                                ler.Add(e);
                                AppMain.showText("");
                                AppMain.explosion.Play();
                                w.player.freeze = false;
                            } else {
                                AppMain.showText(lines[line]);
                                sayfor = lines[line].Length*2 + 30;
                                line++;
                            }
                        } else {
                            sayfor--;
                        }
                    }
            }
        }
    }
    
    /// <summary>
    /// Adds sin(foffset + floater) to y each frame, a step between -1 and 1 px; foffset puts
    /// entities at different phases.
    /// </summary>
    public class BobBehaviour : Behaviour {    
        public BobBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            e.y+= (float) Math.Sin(e.foffset + w.floater);
        }
    }
    
    /// <summary>
    /// A door that loads the given level when touched, but only while w.interact is true.
    /// </summary>
    public class LoadsLevelBehaviour : Behaviour {  
        /// <summary>
        /// Level passed to loadLevel; -1 and 9 also trigger completion bookkeeping.
        /// </summary>
        int level;  
        public LoadsLevelBehaviour(int level) {
            this.level = level;
        }
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.interact) 
                if(e.intersects(w.player)) {
                    // Going to level -1 or 9 from a positive level other than 9 records the
                    // all-collected flags in levelData row currentLevelNumber-1, so level 1 uses
                    // row 0. Level 9 itself records nothing.
                    if(level==-1 || level==9) {
                        if(w.currentLevelNumber > 0) {
                            if(w.currentLevelNumber == 9) {
                                
                            } else {
                                if(w.sdCount==w.sdCollected) w.gameState.levelData[w.currentLevelNumber-1, GameState.HAS_ALL_COMPLETED] = true;
                                if(w.balloonCount==w.balloonCollected) w.gameState.levelData[w.currentLevelNumber-1, GameState.HAS_ALL_BALLOONS] = true;
                            } 
                        }
                    }
                    AppMain.door.Play();
                    // The level loads whether or not any flag was recorded.
                    w.loadLevel(level);
                }
        }
    }
    
    /// <summary>
    /// Toggles the player's vertical flip on interaction, but only once gravity has been unlocked
    /// in gameState.
    /// </summary>
    public class FlipPlayerBehaviour : Behaviour {    
        public FlipPlayerBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.gameState.hasGravity && w.interact && e.intersects(w.player)) {
                w.player.yflip = !w.player.yflip;
                AppMain.shift.Play();
            }
        }
    }
    
    /// <summary>
    /// Like the other Opens behaviours: on interaction while touching the player, play the door
    /// sound, draw the loading screen, then open its screen (here the book).
    /// </summary>
    public class OpensBookBehaviour : Behaviour {
        public OpensBookBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.interact) 
                if(e.intersects(w.player)) {
                    AppMain.door.Play();
					AppMain.drawLoadingComplete(w, AppMain.scene, AppMain.th);
                    AppMain.drawBook(w, AppMain.m);
                }
        }
    }
    
    public class OpensPaddleBallBehaviour : Behaviour {
        public OpensPaddleBallBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.interact) 
                if(e.intersects(w.player)) {
                    AppMain.door.Play();
					AppMain.drawLoadingComplete(w, AppMain.scene, AppMain.th);
                    AppMain.drawPaddleBall(w, AppMain.m);
                }
        }
    }
    
    public class OpensMapBehaviour : Behaviour {
        public OpensMapBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.interact) 
                if(e.intersects(w.player)) {
                    AppMain.door.Play();
					AppMain.drawLoadingComplete(w, AppMain.scene, AppMain.th);
                    AppMain.drawRadar(w, AppMain.m);
                }
        }
    }
    
    /// <summary>
    /// Same on-screen timer as ShootAtPlayerBehaviour; drops one bomb per trigger, with bounce
    /// passed through.
    /// </summary>
    public class BombDropperBehaviour : Behaviour {
        int rate;
        int count;
        bool bounce;
        public BombDropperBehaviour(int rate, int start, bool bounce) {
            this.rate = rate;
            this.count = start;
            this.bounce = bounce;
        }
        public void Perform(Entity e, World wo, List<Behaviour> lbr, List<Entity> ler) {
           
            int xoffset = wo.xoffset;
            int yoffset = wo.yoffset;
            int offscreenWidth = AppMain.offscreenWidth;
            int offscreenHeight = AppMain.offscreenHeight;             
            
            
            if (e.x<=xoffset+offscreenWidth && e.x+e.w>=xoffset &&
                e.y<=yoffset+offscreenHeight && e.y+e.h>=yoffset) {
                if((++count)==rate) {
                    count = 0;
                    wo.badBomb(e, bounce);
                }
            }
        }
    }
    
    /// <summary>
    /// Same on-screen timer; each trigger calls bling on the entity.
    /// </summary>
    public class SparkleBehaviour : Behaviour {
        int rate;
        int count;
        public SparkleBehaviour(int rate, int start) {
            this.rate = rate;
            this.count = start;
        }
        public void Perform(Entity e, World wo, List<Behaviour> lbr, List<Entity> ler) {
           
            int xoffset = wo.xoffset;
            int yoffset = wo.yoffset;
            int offscreenWidth = AppMain.offscreenWidth;
            int offscreenHeight = AppMain.offscreenHeight;             
            
            
            if (e.x<=xoffset+offscreenWidth && e.x+e.w>=xoffset &&
                e.y<=yoffset+offscreenHeight && e.y+e.h>=yoffset) {
                if((++count)==rate) {
                    count = 0;
                    wo.bling(e);
                }
            }
        }
    }
    
    /// <summary>
    /// A portal that wobbles in size, closes after the player touches it, and on vanishing shows
    /// the intro or outro text on levels -2 and 9.
    /// </summary>
    public class PortalBehaviour : Behaviour {
        /// <summary>
        /// Frame counter since creation; drives the wobble and gates shrinking.
        /// </summary>
        int shape = 0;
        int rate;
        int count;
        bool closing;
         public PortalBehaviour(int rate, int start, bool closing) {
            this.rate = rate;
            this.count = start;
            this.closing = closing;
        }
        public void Perform(Entity e, World wo, List<Behaviour> lbr, List<Entity> ler) {
           // The cast truncates toward zero, so each dimension changes by -3 to 3 per frame,
           // mostly by at most 2.
           shape++;
           e.w+= (int)(Math.Sin(shape/10.0f) * 3);
           e.h+= (int)(Math.Cos(shape/10.0f) * 3);
           
           if(closing) {
               // Shrinking waits until shape passes 60 even if closing was set sooner, then
               // removes 5 px from each dimension per frame on top of the wobble.
               if(shape>60) {
                   e.w-= 5;
                   e.h-= 5;
               }
           }
           
           if(wo.player.intersects(e)) {
               closing = true;
           }
           
           
           // Width at or below zero ends the portal. The face text is given the player as its
           // entity and freezes it until all lines are shown.
           if(e.w<=0) {
               ler.Add(e);
               wo.superDeath(e);
               
               if(wo.currentLevelNumber==-2) {
                    wo.faceAppear(wo.player, I18N.getString(I18N.GAME_INTRO), true);
               }
               if(wo.currentLevelNumber==9) {
                    wo.faceAppear(wo.player, I18N.getString(I18N.GAME_OUTRO), true);
               }
           }
           
           int xoffset = wo.xoffset;
            int yoffset = wo.yoffset;
            int offscreenWidth = AppMain.offscreenWidth;
            int offscreenHeight = AppMain.offscreenHeight;             
            
            
            // Same on-screen timer, spawning small superDeath effects every rate frames.
            if (e.x<=xoffset+offscreenWidth && e.x+e.w>=xoffset &&
                e.y<=yoffset+offscreenHeight && e.y+e.h>=yoffset) {
                if((++count)==rate) {
                    count = 0;
                    wo.superDeathSm(e);
                }
            }
        }
    }
    
    /// <summary>
    /// Opens the credits screen through the same interaction pattern as the book.
    /// </summary>
    public class OpensCreditsBehaviour : Behaviour {
        public OpensCreditsBehaviour() {}
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            if(w.interact) 
                if(e.intersects(w.player)) {
                    AppMain.door.Play();
					AppMain.drawLoadingComplete(w, AppMain.scene, AppMain.th);
                    AppMain.drawCredits(w, AppMain.m);
                }
        }
    }

    /// <summary>
    /// Sets width and/or height to size plus a sine term of ±amount. If a renderer is given, its
    /// render size changes instead of the entity's collision size.
    /// </summary>
    public class PulseBehaviour : Behaviour {
        /// <summary>
        /// Last sine offset, in the range -amount to amount.
        /// </summary>
        float variable;
        bool h;
        bool v;
        int amount;
        float size;
        AnimatedSpriteRenderer anim = null;
        /// <summary>
        /// Note the argument order: v comes before h.
        /// </summary>
        public PulseBehaviour(AnimatedSpriteRenderer anim, int size, int amount, bool v, bool h) {
            this.anim = anim;
            this.amount = amount;
            this.v = v;
            this.h = h;
            this.size = size;
        }
    
        public void Perform(Entity e, World w, List<Behaviour> lbr, List<Entity> ler) {
            // Result spans size ± amount, truncated to int. Example: size 32, amount 4 gives
            // widths 28 to 36.
            variable = (float) Math.Sin(e.foffset + w.floater) * amount;
            if(anim!=null) {
                if(h) anim.render_w = (int) (size + variable);
                if(v) anim.render_h = (int) (size + variable);
            } else {
                if(h) e.w = (int) (size + variable);
                if(v) e.h = (int) (size + variable);
            }
        }
    }
    
    
    /// <summary>
    /// Same timing rules as ShootAtPlayerBehaviour, but fires faces.
    /// </summary>
    public class ShootFacesAtPlayerBehaviour : Behaviour {
        public int number = 1;
        int rate;
        int count;
        bool atPlayer;
        public ShootFacesAtPlayerBehaviour(int rate, int start, bool atPlayer) {
            this.rate = rate;
            this.count = start;
            this.atPlayer = atPlayer;
        }
        public void Perform(Entity e, World wo, List<Behaviour> lbr, List<Entity> ler) {
           
            int xoffset = wo.xoffset;
            int yoffset = wo.yoffset;
            int offscreenWidth = AppMain.offscreenWidth;
            int offscreenHeight = AppMain.offscreenHeight;             
            
            
            if (e.x<=xoffset+offscreenWidth && e.x+e.w>=xoffset &&
                e.y<=yoffset+offscreenHeight && e.y+e.h>=yoffset) {
                if((++count)==rate) {
                    count = 0;
                    for(int i=0;i<number;i++)
                        wo.badFace(e, atPlayer?wo.player:null);
                }
            }
        }
    }
    
        /// <summary>
        /// Integer keys for localized text: each constant is a 0-based line index into strings.txt.
        /// </summary>
        public class I18N
    {
        public const int LOADING = 0x0; 
        public const int JALSANEX_PRESENTS = 0x1;
        public const int PRESS_START = 0x2; 
        public const int BOOK_SPLASH = 0x3;
        public const int BOOK_TITLE = 0x4;
        public const int CLOSE_BOOK = 0x5;
        public const int STORY_0 = 0x6;
        public const int STORY_1 = 0x7;
        public const int STORY_2 = 0x8;
        public const int STORY_3 = 0x9;
        public const int STORY_4 = 0xA;
        public const int STORY_5 = 0xB;
        public const int STORY_6 = 0xC;
        public const int STORY_7 = 0xD;
        public const int LESSON_0 = 0xE;
        public const int LESSON_1 = 0xF;
        public const int LESSON_2 = 0x10;
        public const int LESSON_3 = 0x11;
        public const int LESSON_4 = 0x12;
        public const int LESSON_5 = 0x13;
        public const int LESSON_6 = 0x14;
        public const int LESSON_7 = 0x15;
        public const int BOUNCE_INTRO = 0x16;
        public const int MAP_INTRO = 0x17;
        public const int BATTLE_OVER = 0x18;
        public const int SCORE = 0x19;
        public const int HIGH_SCORE = 0x1A;
        public const int ALSO = 0x1B;
        public const int BATTLE_SPLASH = 0x1C;
        public const int HIGH_SCORE_IS = 0x1D;
        public const int CREDITS_SPLASH = 0x1E;
        public const int CREDITS = 0x1F;
        public const int PAUSED = 0x20;
        public const int CONTINUE = 0x21;
        public const int ESCAPE = 0x22;
        public const int ABANDON = 0x23;
        public const int LOAD = 0x24;
        public const int CANCEL = 0x25;
        public const int DELETE = 0x26;
        public const int BATTLE_RULES = 0x27;
        public const int QUESTION_0 = 0x28;
        public const int QUESTION_1 = 0x29;
        public const int QUESTION_2 = 0x2A;
        public const int QUESTION_3 = 0x2B;
        public const int QUESTION_4 = 0x2C;
        public const int QUESTION_5 = 0x2D;
        public const int QUESTION_6 = 0x2E;
        public const int QUESTION_7 = 0x2F;
        public const int QUESTION_8 = 0x30;
        public const int STATEMENT_0 = 0x31;
        public const int TUTORIAL = 0x32;
        public const int STATEMENT_1 = 0x33;
        public const int STATEMENT_2 = 0x34;
        public const int STATEMENT_3 = 0x35;
        public const int STATEMENT_4 = 0x36;
        public const int STATEMENT_5 = 0x37;
        public const int STATEMENT_6 = 0x38;
        public const int STATEMENT_7 = 0x39;
        public const int STATEMENT_8 = 0x3A;
        public const int STATEMENT_9 = 0x3B;
        public const int STATEMENT_10 = 0x3C;
        public const int GAME_INTRO = 0x3D;
        public const int GAME_OUTRO = 0x3E;
        public const int PAGE = 0x3F;
        public const int NEW_HIGH = 0x40;
        public const int NO_NEW_HIGH = 0x41;
        public const int BOUNCE_PLAY = 0x42;
        public const int BOUNCE_QUIT = 0x43;
        public const int ORB = 0x44;
        public const int EXIT = 0x45;
        public const int MEMORY_CARD = 0x46;
        public const int FOOL = 0x47;
        
        /// <summary>
        /// Null until the first getString call triggers load.
        /// </summary>
        private static string[] strings = null;
        private static void load() {
            // One entry per file line. Literal backslash-n pairs become newlines, so a single line
            // can carry multi-line text.
            strings = System.IO.File.ReadAllLines("/Application/resources/strings.txt");
            for (var i = 0; i < strings.Length; i++) {
                var s = strings[i];
                s = s.Replace("\\n", "\n");
                strings[i] = s;
            }
        }
                
        /// <summary>
        /// Loads lazily on first use. A num outside the file's line count throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string getString(int num) {
            if(strings==null)
                load();
            return strings[num];            
        }        
        
    }

}

namespace TiledMax
{
    /// <summary>
    /// Map orientation with explicit integer values 0 and 1.
    /// </summary>
    public enum MapOrientation : int {
        Orthogonal = 0,
        Isometric = 1,
    }
}
