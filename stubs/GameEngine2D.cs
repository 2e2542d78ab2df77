// Stand-in for the PlayStation Mobile SDK's GameEngine2D: the scene graph keeps what it is given and
// nothing is drawn. The screen is standard output: Director.Render writes one line whenever the text
// on screen changes, the frame's number and then the text of every Label in the scene, in the order
// added, joined by " | ". Director.Update ends the frame and reads the next line of gamepad input.
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D.Base
{
	public struct Vector2i
	{
		public int X, Y;

		public Vector2i (int x, int y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Bounds2
	{
		public Vector2 Min, Max;

		public Bounds2 (Vector2 min, Vector2 max)
		{
			Min = min;
			Max = max;
		}
	}

	public struct TRS
	{
		public Bounds2 Bounds;

		public TRS (Bounds2 bounds)
		{
			Bounds = bounds;
		}
	}

	public static class Colors
	{
		public static readonly Vector4 Black = new Vector4 (0f, 0f, 0f, 1f);
	}

	public class ButtonState
	{
		string name;

		public ButtonState (string name)
		{
			this.name = name;
		}

		public bool Down { get { return GamePad.Held.Contains (name); } }
		public bool Press { get { return Down && !GamePad.Before.Contains (name); } }
		public bool Release { get { return !Down && GamePad.Before.Contains (name); } }
	}

	public class GamePadState
	{
		public ButtonState Start = new ButtonState ("start");
		public ButtonState Up = new ButtonState ("up");
		public ButtonState Down = new ButtonState ("down");
		public ButtonState Left = new ButtonState ("left");
		public ButtonState Right = new ButtonState ("right");
		public ButtonState Cross = new ButtonState ("cross");
		public ButtonState Circle = new ButtonState ("circle");
		public ButtonState Square = new ButtonState ("square");
		public ButtonState Triangle = new ButtonState ("triangle");
	}

	public static class Input2
	{
		public static readonly GamePadState GamePad0 = new GamePadState ();
	}
}

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Node
	{
		public List<Node> Children = new List<Node> ();
		public Vector2 Position;

		/// <summary>
		/// The order argument is ignored in this stub, so children stay in insertion order and
		/// Render prints labels in that order. GameEngine2D uses the order to sort children for
		/// drawing.
		/// </summary>
		public void AddChild (Node child, int order = 0)
		{
			Children.Add (child);
		}

		public void RemoveAllChildren (bool cleanup)
		{
			Children.Clear ();
		}
	}

	public class Camera2D
	{
		public void SetViewFromViewport ()
		{
		}
	}

	public class Scene : Node
	{
		public Camera2D Camera = new Camera2D ();
		public Vector2 Scale;
	}

	public class Label : Node
	{
		public string Text;
		public Vector4 Color;

		/// <summary>
		/// The font map is ignored here, unlike GameEngine2D's Label, which keeps it to draw the
		/// text; only Text is stored, and that is all Render reads.
		/// </summary>
		public Label (string text, FontMap fontMap)
		{
			Text = text;
		}
	}

	public class TextureInfo
	{
		public Texture2D Texture;

		public TextureInfo (Texture2D texture, Vector2i numTiles)
		{
			Texture = texture;
		}
	}

	public class SpriteUV : Node
	{
		public TextureInfo TextureInfo;
		public TRS Quad;
	}

	public struct RawSpriteTile
	{
		public TRS Quad;
		public Vector2i TileIndex2D;
		public bool FlipU, FlipV;

		public RawSpriteTile (TRS quad, Vector2i tileIndex, bool flipU = false, bool flipV = false)
		{
			Quad = quad;
			TileIndex2D = tileIndex;
			FlipU = flipU;
			FlipV = flipV;
		}
	}

	public class RawSpriteTileList : Node
	{
		public List<RawSpriteTile> Sprites = new List<RawSpriteTile> ();

		/// <summary>
		/// The texture info is dropped in this stub, whereas GameEngine2D's RawSpriteTileList keeps
		/// it as the texture its sprites are drawn from.
		/// </summary>
		public RawSpriteTileList (TextureInfo textureInfo)
		{
		}
	}

	public class SpriteRenderer
	{
		public interface ISpriteShader
		{
		}
	}

	public class CharData
	{
		public Vector2 PixelSize;
	}

	/// <summary>
	/// Holds exactly the characters it was given: looking up another throws.
	/// </summary>
	public class FontMap
	{
		public Dictionary<char, CharData> CharSet = new Dictionary<char, CharData> ();
		public Texture2D Texture = new Texture2D (null, false);
		public int CharPixelHeight;

		public FontMap (Font font, string charset, int fontsize)
		{
			CharPixelHeight = fontsize;
			foreach (char c in charset) {
				CharSet [c] = new CharData { PixelSize = new Vector2 (font.GetTextWidth (c.ToString ()), fontsize) };
			}
		}
	}

	public class GraphicsLayer
	{
		public GraphicsContext Context = new GraphicsContext ();
	}

	public class Director
	{
		public static Director Instance;

		public GraphicsLayer GL = new GraphicsLayer ();
		Scene scene;
		string shown;

		public static void Initialize (int spritesCapacity, int drawHelpersCapacity, GraphicsContext context)
		{
			Instance = new Director ();
		}

		public static void Terminate ()
		{
			Instance = null;
		}

		public void RunWithScene (Scene scene, bool manualLoop)
		{
			this.scene = scene;
		}

		public void Update ()
		{
			GamePad.ReadFrame ();
		}

		public void Render ()
		{
			List<string> texts = scene.Children.OfType<Label> ().Select (l => l.Text.Replace ("\n", "\\n")).ToList ();
			string text = string.Join (" | ", texts);
			if (text != shown) {
				shown = text;
				texts.Insert (0, GamePad.Frame.ToString ());
				Console.WriteLine (string.Join (" | ", texts));
			}
		}

		public void PostSwap ()
		{
		}
	}
}
