/*
 * Moves an entity under gravity against solid tiles in level layer 3. It bounces off floors at
 * half speed and stops at walls and ceilings, and size sets how far out the probes reach.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class BounceBehaviour : Behaviour
	{
		int size = 0;
		public BounceBehaviour (int size)
		{
			this.size = size;
		}
		
		#region Behaviour implementation
		
		static bool isSolid(float x, float y, World w){
			return !(w.level.getTileId((int)x/AppMain.tile_s,(int)y/AppMain.tile_s,3) == 0);
		}
		
		float gravity = 0.8f;
		
		bool onGround = false;
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			if(!onGround){
				if(e.yv < 14f)e.yv += gravity;
			}
			// A landing reverses and halves the fall, so a yv of 10 becomes -5, and snaps y down
			// to a tile boundary.
			if(isSolid (e.x+(e.xv), e.y+e.yv + size/2, w)){
				e.yv/=2f;//Because bounces!
				e.yv*=-1;
				e.y -= e.y%AppMain.tile_s;
				onGround = true;
			}else{
				onGround = false;
			}
			if(e.xv < 0){
				if(isSolid (e.x + e.xv-(size/2), e.y+e.yv, w)){
					e.xv = 0;
				}
			}
			if(e.xv > 0){
				if(isSolid (e.x + e.xv+ (size/2), e.y+e.yv, w)){
					e.xv = 0;
				}
			}
			if(isSolid (e.x+ (e.xv), e.y+e.yv - size/2, w)){
				if(e.yv < 0){
					e.yv = 0;
				}
			}
			e.x+= (e.xv);
			e.y+=(e.yv);
		}
		
		#endregion
		
	}
}
