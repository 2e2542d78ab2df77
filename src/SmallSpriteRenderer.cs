/*
 * Draws a small entity at its own size into the world's tiles list rather than spriteList, reading
 * the row as 31 - tiley.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace PlatformerPrototype
{
	public class SmallSpriteRenderer : Renderer
	{
		public SmallSpriteRenderer ()
		{
		}
		#region Renderer implementation
		
		int count = 0;
		
		public void draw (Entity e, World w)
		{
			// count moves only while flash is set: counts 1 and 2 draw, 3 to 5 skip, and 5 resets,
			// so a flashing entity shows in two of every five calls.
			if(e.flash && ++count > 2){
				if(count == 5)count = 0;
			}else{
		
				int x, y;
				x = (int)e.x - e.w/2 - w.xoffset; 
				y = (int)e.y - e.h/2 - w.yoffset; 
				RawSpriteTile s = new RawSpriteTile (
					new TRS (
						new Bounds2 (
							new Sce.PlayStation.Core.Vector2 (x, (AppMain.tile_h*AppMain.tile_s) - y - e.h),
							new Sce.PlayStation.Core.Vector2 (x + e.w, (AppMain.tile_h*AppMain.tile_s) - y)
						)
					),
					new Vector2i (e.tilex + e.frame / 5, 31 - e.tiley),
					false, false
				);
				
				if (!e.faceLeft) {
					s.FlipU = true;
				}
				w.tiles.Sprites.Add (s);
			}
		}
		
		#endregion
	}
}
