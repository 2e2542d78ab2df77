/*
 * Eases the entity a fifth of the gap toward a target each frame, settling where e.y + e.h meets
 * the target's y, or 32 pixels to the right when offset is set. trackTime counts down, and -1
 * means track forever. Afterwards it rises toward 150 above the target and is removed once within
 * 35 of a point 132 above, which the settled spot, 18 away, meets.
 */
using System;
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class TrackBehaviour : Behaviour
	{
		Entity target;
		public bool offset = false;
		int trackTime = 150;
		public TrackBehaviour (Entity e, int track)
		{
			target = e;
			trackTime = track;
		}
		static float approach(float lfrom, float lto){
				float v = (lfrom - lto);
				v/=5f;
				return v;
			}
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			if(trackTime > 0 || trackTime == -1){
				if(!offset){
					e.x += approach(target.x, e.x);
					e.y += approach(target.y, e.y+e.h);
				}else{
					e.x += approach(target.x+32, e.x);
					e.y += approach(target.y, e.y+e.h);
				}
				if(trackTime > 0)trackTime--;
			}else{
				e.x += approach(target.x, e.x);
				e.y += approach(target.y, e.y+150);
				int wanted = (int)(Math.Abs((e.x - target.x))+Math.Abs((e.y - (target.y-132))));
				if(wanted < 35){
					ler.Add (e);
					w.lickyOn = false;
				}
			}
		}
		
		#endregion
		
	}
}
