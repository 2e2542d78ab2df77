/*
 * Draws an entity as one sprite tile centred on its position, at the entity's own size or at a
 * fixed render_w by render_h, and steps the entity's animation each time it is drawn. While the
 * entity is invulnerable, every other draw is skipped, so it flickers.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace PlatformerPrototype
{
	public class AnimatedSpriteRenderer : Renderer
	{
		public bool useRenderWidth = false;
		public int render_w = 0;
		public int render_h = 0;
		int frame = 0;

		public AnimatedSpriteRenderer ()
		{
		}

		#region Renderer implementation
		
		public void draw (Entity e, World wo)
		{
			// frame belongs to this renderer, not to the entity, so entities sharing one renderer
			// flicker in step.
			frame++;
			if (e.invulnerable > 0 && (frame % 2) == 0) {
				
			} else {
				int w, h;
				if (useRenderWidth) {
					w = render_w;
					h = render_h;
				} else {
					w = e.w;
					h = e.h;
				}
				int x, y;
				// Sprite is centred on the entity; screen y is then flipped because the level is
				// tile_h*tile_s pixels tall and drawing runs bottom-up.
				x = (int)e.x - wo.xoffset - w / 2;
				y = (int)e.y - wo.yoffset - h / 2;
				RawSpriteTile s = new RawSpriteTile (
					new TRS (
						new Bounds2 (
							new Sce.PlayStation.Core.Vector2 (x, (AppMain.tile_h*AppMain.tile_s) - y - h),
							new Sce.PlayStation.Core.Vector2 (x + w, (AppMain.tile_h*AppMain.tile_s) - y)
						)
					),
					new Vector2i (e.tilex + e.frame / 5, 15 - e.tiley),
					false, false
				);
				
				
				if (!e.faceLeft) {
					s.FlipU = true;
				}

				if(e.yflip){
					s.FlipV = true;
				}
				wo.spriteList.Sprites.Add (s);
				// Each tile is held for five draws: with frameMax 2, e.frame runs 0 to 9 and shows
				// tilex, then tilex+1.
				e.frame++;
				if(e.frame == e.frameMax*5){
					e.frame = 0;
				}
			}
		}
		
		#endregion
		
		
	}
}
