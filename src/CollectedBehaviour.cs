/*
 * Pulls a collected entity a quarter of the remaining gap toward its collector each frame,
 * shrinking it as it nears.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformerPrototype
{
	public class CollectedBehaviour :Behaviour
	{
		Entity target;
		public CollectedBehaviour (Entity e)
		{
			target = e;
		}
		
			static float approach(float lfrom, float lto){
				float v = (lfrom - lto);
				v/=4f;
				return v;
			}
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			e.x += approach(target.x, e.x);
			e.y += approach(target.y, e.y);
			// This is the Manhattan gap: a gap of 20 gives a 20 by 20 sprite, the size is capped
			// at 32, and a gap under 5 removes the entity.
			int wanted = (int)(Math.Abs((e.x - target.x))+Math.Abs((e.y - target.y)));
			e.w = Math.Min(wanted, 32);
			e.h = Math.Min(wanted, 32);
			if(wanted < 5){
				ler.Add (e);
			}
		}
		
		#endregion
		
	}
}
