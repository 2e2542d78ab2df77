/*
 * Builds a font texture for a fixed character set and places text labels on a scene, converting
 * top-down screen y into the scene's bottom-up y. Each call adds a new Label at layer 2.
 */
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace PlatformerPrototype
{
	public class TextHandler
	{
		FontMap fm;
		Sce.PlayStation.Core.Imaging.Font f;
		public int height;
		public TextHandler (string name, int size)
		{
			height = size;
			f = new Sce.PlayStation.Core.Imaging.Font (name, height, Sce.PlayStation.Core.Imaging.FontStyle.Regular);
			fm = new FontMap (f, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz:[]{}/.,!?'-%>< @", height);
			fm.Texture.SetFilter (Sce.PlayStation.Core.Graphics.TextureFilterMode.Disabled);
		}
		
		public void drawStringTopLeft(string s, int x, int y, Vector4 col, Scene scene){
			Label l = new Label (s, fm);
			l.Position = new Vector2 (x, AppMain.offscreenHeight - y - height);
			l.Color = col;
			scene.AddChild (l, 2);
		}
		public void drawStringTopRight(string s, int x, int y, Vector4 col, Scene scene){
			Label l = new Label (s, fm);
			// Shifts left by the measured width so the text ends at x.
			l.Position = new Vector2 (x - f.GetTextWidth(s), AppMain.offscreenHeight - y - height);
			l.Color = col;
			scene.AddChild (l, 2);
		}
		/// <summary>
		/// Adds up the glyph widths from the font map, plus one pixel per character, so it relies
		/// on each character being in the set above.
		/// </summary>
		int stringWidth(string s){
			int w = 0;
			foreach(char c in s){
				w+= (int)fm.CharSet[c].PixelSize.X+1;
			}
			return w;
		}
		public void drawCenter(string s, int x, int y, Vector4 col, Scene scene){
			Label l = new Label (s, fm);
			// Centres on x and lifts the text one character height above where drawStringTopLeft
			// would place it.
			l.Position = new Vector2 (x - stringWidth(s) / 2, AppMain.offscreenHeight - (y - fm.CharPixelHeight) - height);
			l.Color = col;
			scene.AddChild (l, 2);
		}
	}
}
