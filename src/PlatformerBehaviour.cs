/*
 * Drives the player each frame from the World's input flags: shooting, a 128-pixel shift, running,
 * gravity, landing, jumping and wall jumping, all tested against solid tiles in level layer 3.
 * Shooting, shifting and wall jumping each need their gameState flag. The yflip branch mirrors the
 * normal one, with the floor and ceiling probes swapped. Collision checks trim the velocity at the
 * current position before it is added at the end. onGround is kept between calls and decides
 * friction, gravity and whether a jump is allowed.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class PlatformerBehaviour : Behaviour
	{
		public PlatformerBehaviour ()
		{
			onGround = false;
		}
		
		#region Behaviour implementation
		
		bool onGround = false;
		
		static bool isSolid(float x, float y, World w){
			return w.level.getTileId((int)x/AppMain.tile_s,(int)y/AppMain.tile_s,3) != 0;
		}
		/// <summary>
		/// Looks for a layer 2 tile eight pixels above the point.
		/// </summary>
		static bool isOnGrass(float x, float y, World w){
			return w.level.getTileId((int)x/AppMain.tile_s,(int)(y - 8)/AppMain.tile_s,2) != 0;
		}
		
		/// <summary>
		/// Restarts the animation only when the tile column changes, so calling it every frame with
		/// the same column keeps the animation running.
		/// </summary>
		public static void toAnimate(Entity e, int x, int max){
			if(e.tilex == x)return;
			e.tilex = x;
			e.frameMax = max;
			e.frame = 0;
		}
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			float speed = 0.8f;
			// A frozen entity only shows the column 2 pose and does not move.
			if(e.freeze){
				toAnimate(e, 2, 1);
				return;
			}
			if(e.collected)return;
			if(w.gameState.hasGun && w.fire)w.shoot(e);
			if(w.gameState.hasShift && w.shift){
				// The shift checks a three by three grid around the landing spot, 12 pixels either
				// side of 128 and 10 above and below, and moves only when every point is clear.
				int margin = 12;
				// The shift goes left when left is held, or when the entity faces left and right
				// is not held.
				if((!w.right && e.faceLeft) || w.left){
					if (!isSolid (e.x - 128, e.y - 10, w)
					    && !isSolid (e.x - 128, e.y, w)
					    && !isSolid (e.x - 128, e.y + 10, w)
					    && !isSolid (e.x - (128 + margin), e.y - 10, w)
					    && !isSolid (e.x - (128 + margin), e.y, w)
					    && !isSolid (e.x - (128 + margin), e.y + 10, w)
					    && !isSolid (e.x - (128 - margin), e.y - 10, w)
					    && !isSolid (e.x - (128 - margin), e.y, w)
					    && !isSolid (e.x - (128 - margin), e.y + 10, w))
					{
						// The 128 pixels are covered in eight 16-pixel steps, leaving a ghost at
						// each one.
						for(int i=0;i<8;i++){
							w.ghostPlayer(e,i);
							e.x-=16;
						}
						AppMain.shift.Play();
					}else{
						// A blocked shift plays the delete sound and only shows a ghost at the
						// target.
						AppMain.delete.Play();
						w.ghostPlayerAt(e, -128);
					}
				}else{
					if (!isSolid (e.x + 128, e.y - 10, w)
					    && !isSolid (e.x + 128, e.y, w)
					    && !isSolid (e.x + 128, e.y + 10, w)
					    && !isSolid (e.x + (128 - margin), e.y - 10, w)
					    && !isSolid (e.x + (128 - margin), e.y, w)
					    && !isSolid (e.x + (128 - margin), e.y + 10, w)
					    && !isSolid (e.x + (128 + margin), e.y - 10, w)
					    && !isSolid (e.x + (128 + margin), e.y, w)
					    && !isSolid (e.x + (128 + margin), e.y + 10, w))
					{
						for(int i=0;i<8;i++){
							w.ghostPlayer(e,i);
							e.x+=16;
						}
						AppMain.shift.Play();
					}else{
						w.ghostPlayerAt(e,128);
						AppMain.delete.Play();
					}
				}
			}
			if(w.left){
				// Acceleration is 0.8 per frame while speed is under 7, so speed can end slightly
				// above 7.
				if(e.xv > -7f){
					if(onGround){
						e.xv -= speed;
					}else{
						e.xv -= speed;
					}
				}
				e.faceLeft = true;
				toAnimate(e,3,2);
			}else if(w.right){
				if(e.xv < 7f){
					if(onGround){
						e.xv += speed;
					}else{
						e.xv += speed;
					}
				}
				e.faceLeft = false;
				toAnimate(e,3,2);
			}else{
				// With no input, ground friction takes 3.2 per frame and clamps at zero, so 5
				// becomes 1.8 and then 0. In the air, speed is kept.
				if(onGround){
					if(e.xv > 0){
						e.xv -= speed*4f;
						if(e.xv < 0)e.xv = 0;
					}else if(e.xv < 0){
						e.xv += speed*4f;
						if(e.xv > 0)e.xv = 0;
					}
					toAnimate(e,2,1);
				}
			}
			
			// Gravity adds 0.8 per frame, toward +y normally and toward -y when flipped, until it
			// nears 14.
			if(!onGround){
				if(!e.yflip){
					if(e.yv < 14f)e.yv += speed;
				}else{
					if(e.yv > -14f)e.yv -= speed;
				}
					toAnimate(e,1,1);
			}
			if(!e.yflip){
				if(isSolid (e.x, e.y+16, w) 
					|| isSolid (e.x-7, e.y+16, w) 
					|| isSolid (e.x+7, e.y+16, w)){
					// A landing faster than 13 bounces up at 4, clamps sideways speed to 1 and
					// plays the hard landing effects. A slower landing stops and snaps y to the
					// tile boundary.
					if(e.yv > 13f){
						e.yv = -4f;
						e.y -= e.y%AppMain.tile_s;
						w.leaf(e);w.grass(e);w.grass(e);w.grass(e);
						if(e.xv > 1)e.xv = 1;
						if(e.xv < -1)e.xv = -1;
						AppMain.hardland.Play();
					}else{
						if(!onGround)AppMain.softland.Play();
						e.yv = 0;
						e.y -= e.y%AppMain.tile_s;
						onGround = true;
					}
				}else{
					onGround = false;
				}
				// Wall probes sit 15 pixels to either side, at the centre and 12 pixels below it.
				if(e.xv < 0)
					if(isSolid (e.x-15, e.y, w) 
						|| isSolid (e.x-15, e.y+12, w)){
						e.xv = 0;
				}
				if(e.xv > 0)
					if(isSolid (e.x+15, e.y, w) 
						|| isSolid (e.x+15, e.y+12, w)){
						e.xv = 0;
				}
				
				// Clearing w.jump keeps one press from firing twice. Releasing early cuts upward
				// speed to 8, which gives shorter hops.
				if(onGround && w.jump){
					AppMain.jump.Play();
					w.jump = false;
					e.yv = -14;
				}
				if(!onGround && w.jumpRelease){
					if(e.yv < -8){
						e.yv = -8;
					}
				}
				
				// While airborne against a wall, jump kicks away at 6 across and 14 up. Holding
				// toward the wall caps the fall at 3 and snaps x to 12 pixels from that wall's
				// side of the tile.
				if(w.gameState.hasWallJump){
					if(!onGround){
						if(isSolid(e.x - 15, e.y, w) 
							|| isSolid (e.x-15, e.y+16, w)){
							if(w.jump){
								AppMain.jump.Play();
								w.jump = false;
								e.yv = -14;
								e.xv = 6;
								toAnimate(e,3,1);
								e.faceLeft = false;
							}else if(w.left){
								if(e.yv >3) e.yv = 3;
								e.x = (e.x - e.x%AppMain.tile_s)+12;
								e.faceLeft = false;
								toAnimate(e,3,1);
								w.dust(e);
							}
						}
						if(isSolid(e.x + 15, e.y, w) 
							|| isSolid (e.x+15, e.y+16, w)){
							if(w.jump){
								AppMain.jump.Play();
								w.jump = false;
								e.yv = -14;
								e.xv = -6;
								e.faceLeft = true;
							}else if(w.right){
								if(e.yv >3) e.yv = 3;
								e.x = (e.x + (AppMain.tile_s - (e.x%AppMain.tile_s)))-12;
								e.faceLeft = true;
								toAnimate(e,4,1);
								w.dust(e);
							}
						}
					}
				}
				// Hitting a ceiling cancels upward speed but keeps falling speed.
				if(isSolid (e.x, e.y - 16, w) 
					|| isSolid (e.x-7, e.y - 16, w) 
					|| isSolid (e.x+7, e.y - 16, w)){
					if(e.yv < 0)
						e.yv = 0;
				}
			}else{
				//FLIP!!!
				if(isSolid (e.x, e.y - 16, w) 
					|| isSolid (e.x-7, e.y - 16, w) 
					|| isSolid (e.x+7, e.y - 16, w)){
					if(e.yv < -13f){
						e.yv = 4f;
						// A flipped landing snaps y to 15 pixels past the tile's start instead of
						// to the start itself.
						e.y += (15 - e.y%AppMain.tile_s);
						w.leaf(e);w.grass(e);w.grass(e);w.grass(e);
						if(e.xv > 1)e.xv = 1;
						if(e.xv < -1)e.xv = -1;
						AppMain.hardland.Play();
					}else{
						if(!onGround)AppMain.softland.Play();
						e.yv = 0;
						e.y += (15 - e.y%AppMain.tile_s);
						onGround = true;
					}
				}else{
					onGround = false;
				}
				if(e.xv < 0)
					if(isSolid (e.x-15, e.y, w) 
						|| isSolid (e.x-15, e.y+12, w)){
						e.xv = 0;
				}
				if(e.xv > 0)
					if(isSolid (e.x+15, e.y, w) 
						|| isSolid (e.x+15, e.y+12, w)){
						e.xv = 0;
				}
				
				if(onGround && w.jump){
					AppMain.jump.Play();
					w.jump = false;
					e.yv = 14;
				}
				if(!onGround && w.jumpRelease){
					if(e.yv > 8){
						e.yv = 8;
					}
				}
				
				if(w.gameState.hasWallJump){
					if(!onGround){
						if(isSolid(e.x - 15, e.y, w) 
							|| isSolid (e.x-15, e.y-16, w)){
							if(w.jump){
								AppMain.jump.Play();
								w.jump = false;
								e.yv = 14;
								e.xv = 6;
								e.faceLeft = false;
							}else if(w.left){
								if(e.yv < -3) e.yv = -3;
								e.x = (e.x - e.x%AppMain.tile_s)+12;
								e.faceLeft = false;
								toAnimate(e,3,1);
								w.dust(e);
							}
						}
						if(isSolid(e.x + 15, e.y, w) 
							|| isSolid (e.x+15, e.y-16, w)){
							if(w.jump){
								AppMain.jump.Play();
								w.jump = false;
								e.yv = 14;
								e.xv = -6;
								e.faceLeft = true;
							}else if(w.right){
								if(e.yv < -3) e.yv = -3;
								e.x = (e.x + (AppMain.tile_s - (e.x%AppMain.tile_s)))-12;
								e.faceLeft = true;
								toAnimate(e,4,1);
								w.dust(e);
							}
						}
					}
				}
				
				if(isSolid (e.x, e.y+16, w) 
					|| isSolid (e.x-7, e.y+16, w) 
					|| isSolid (e.x+7, e.y+16, w)){
					if(e.yv > 0)
						e.yv = 0;
				}
			}
			
				e.x+=e.xv;
				e.y+=e.yv;
		}
		#endregion
	}
}
