/*
 * Adds a sine offset of up to 4 pixels across and a cosine offset of up to 2 vertically every
 * frame, phased by e.foffset plus w.floater/5. With flip set, the entity faces the way it sways.
 */
using System;
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class DriftBehaviour : Behaviour
	{
		bool flip;
		public DriftBehaviour(bool flip)
		{
			this.flip = flip;
		}
		
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			int os = (int)(Math.Sin((e.foffset + w.floater / 5.0f)) * 4);
			e.x += os;
			e.y += (int)(Math.Cos((e.foffset + w.floater / 5.0f)) * 2.0f);
			if(flip){
				e.faceLeft = os < 0;
			}
		}
		
		#endregion
		
	}
}
