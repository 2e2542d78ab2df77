/*
 * Adds the entity's velocity to its position each frame, optionally decays it toward zero, and
 * queues the entity for removal when it leaves the visible area.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class VelocityBehaviour : Behaviour
	{
		bool decay = true;
		public VelocityBehaviour (bool decay)
		{
			this.decay = decay;
		}
		
		public bool cullOffscreen = true;
		
		#region Behaviour implementation
		float slowDown = 0.5f;
		
		public void Perform (Entity e, World wo, List<Behaviour> lbr, List<Entity> ler)
		{
			e.x+=e.xv;
			e.y+=e.yv;
			// Decay takes 1 per frame across and 0.5 vertically and clamps at zero, so an xv of
			// 2.5 goes to 1.5, 0.5 and then 0.
			if(decay){
				if(e.xv>0){
					e.xv-=slowDown*2;
					if(e.xv<0)e.xv = 0;
				}else if(e.xv < 0){
					e.xv+=slowDown*2;
					if(e.xv>0)e.xv = 0;
				}
				if(e.yv>0){
					e.yv-=slowDown;
					if(e.yv<0)e.yv = 0;
				}else if(e.yv < 0){
					e.yv+=slowDown;
					if(e.yv>0)e.yv = 0;
				}
			}
			int ox, oy;
			ox = wo.xoffset;
			oy = wo.yoffset;
			int w,h;
			w = AppMain.offscreenWidth;
			h = AppMain.offscreenHeight;
			// When cullOffscreen is set, anything fully off the visible area is queued for removal.
			if(cullOffscreen){
				//Culling!
				if(e.x > ox+w || 
					e.x+e.w < ox || 
					e.y > oy + h || 
					e.y+e.h < oy){
					ler.Add (e);
				}
			}
		}
		
		#endregion
	}
}
