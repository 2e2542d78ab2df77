/*
 * Queues a bullet for removal once its centre is inside a layer 3 tile, calling wallHit four times
 * and playing the hit sound.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class BulletBehaviour : Behaviour
	{
		public BulletBehaviour ()
		{
		}
		
		#region Behaviour implementation
		
		static bool isSolid(float x, float y, World w){
			return !(w.level.getTileId((int)x/AppMain.tile_s,(int)y/AppMain.tile_s,3) == 0);
		}
	
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			if(isSolid (e.x, e.y, w)){
				ler.Add (e);
				w.wallHit(e);
				w.wallHit(e);
				w.wallHit(e);
				w.wallHit(e);
				AppMain.hit.Play();
			}
		}
		
		#endregion
	}
}
