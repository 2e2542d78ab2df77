/*
 * Draws the player as a 32-pixel-wide tile centred on it. Collected players are not drawn, every
 * other draw is skipped while invulnerable, and each animation tile is held for three draws.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

namespace PlatformerPrototype
{
	public class PlayerRenderer : Renderer
	{
		public PlayerRenderer ()
		{
		}
		
		int frame = 0;
		#region Renderer implementation
		
		public void draw (Entity e, World w)
		{
			if(e.collected)return;
			frame ++;
			if(e.invulnerable > 0 && (frame %2)==0){
				
			}else{
				int x, y;
				x = (int)e.x - 16 - w.xoffset;
				y = (int)e.y - 16 - w.yoffset;
				// The box is two tiles tall, from (tile_h-2)*tile_s - y up to tile_h*tile_s - y,
				// in the level's flipped y.
				RawSpriteTile s = new RawSpriteTile (
					new TRS (
						new Bounds2 (
							new Sce.PlayStation.Core.Vector2 (x, (AppMain.tile_h-2)*AppMain.tile_s - y),
							new Sce.PlayStation.Core.Vector2 (x + 32, (AppMain.tile_h*AppMain.tile_s) - y)
						)
					),
					new Vector2i (e.tilex + e.frame / 3, 15 - e.tiley),
					false, false
				);
				
				if (!e.faceLeft) {
					s.FlipU = true;
				}
				if(e.yflip){
					s.FlipV = true;
				}
				w.spriteList.Sprites.Add (s);
				e.frame++;
				if(e.frame == e.frameMax*3){
					e.frame = 0;
				}
			}
		}
		
		#endregion
	}
}
