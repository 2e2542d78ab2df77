/*
 * Removes the entity after timeout calls and sets flash for the last quarter: with 100, flashing
 * starts once fewer than 25 remain and removal comes on the 101st call.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class TimeOutBehaviour : Behaviour
	{
		int timeout = 0;
		int flashFrom = 0;
		public TimeOutBehaviour (int to)
		{
			timeout = to;
			flashFrom = to / 4;
		}
		
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			if(timeout-- == 0){
				ler.Add (e);
			}
			if(timeout < flashFrom){
				e.flash = true;
			}
		}
		
		#endregion
		
	}
}
