using System;
using System.Collections.Generic;
using System.Linq;

namespace PlatformerPrototype
{
	public class CollectedBehaviour :Behaviour
	{
		Entity cb;
		public CollectedBehaviour (Entity e)
		{
			cb = e;
		}
		
			static float approach(float lfrom, float lto){
				float v = (lfrom - lto);
				v/=4f;
				return v;
			}
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			// Moves a quarter of the way to the collector each tick, so it eases in.
			e.x += approach(cb.x, e.x);
			e.y += approach(cb.y, e.y);
			int wanted = (int)(Math.Abs((e.x - cb.x))+Math.Abs((e.y - cb.y)));
			// The icon shrinks as it nears, capped at 32; removed once under 5 pixels away.
			e.w = Math.Min(wanted, 32);
			e.h = Math.Min(wanted, 32);
			if(wanted < 5){
				ler.Add (e);
			}
		}
		
		#endregion
		
	}
}
