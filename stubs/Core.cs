// Stand-in for the PlayStation Mobile SDK's core types, graphics, imaging, audio and system events.
// Plain data types keep what they are given; nothing is drawn, no sound is played and no media
// file is opened.
namespace Sce.PlayStation.Core
{
	public struct Vector2
	{
		public float X, Y;

		public Vector2 (float x, float y)
		{
			X = x;
			Y = y;
		}
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public static readonly Vector4 One = new Vector4 (1f, 1f, 1f, 1f);

		public Vector4 (float x, float y, float z, float w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}
	}
}

namespace Sce.PlayStation.Core.Graphics
{
	using Sce.PlayStation.Core.Imaging;

	public enum TextureFilterMode { Nearest, Disabled }

	/// <summary>
	/// The image file is not opened, so its size reads 0.
	/// </summary>
	public class Texture2D
	{
		public int Width, Height;

		public Texture2D (string fileName, bool mipmap)
		{
		}

		public void SetFilter (TextureFilterMode mode)
		{
		}
	}

	/// <summary>
	/// The device's screen: 960x544 pixels.
	/// </summary>
	public class GraphicsContext
	{
		public void SetClearColor (Vector4 color)
		{
		}

		public ImageRect GetViewport ()
		{
			return new ImageRect (0, 0, 960, 544);
		}

		public void SwapBuffers ()
		{
		}
	}
}

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontStyle { Regular }

	public struct ImageRect
	{
		public int X, Y, Width, Height;

		public ImageRect (int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}
	}

	/// <summary>
	/// Every character is given a width of half the font size.
	/// </summary>
	public class Font
	{
		int size;

		public Font (string fileName, int size, FontStyle style)
		{
			this.size = size;
		}

		public int GetTextWidth (string text)
		{
			return text.Length * size / 2;
		}
	}
}

namespace Sce.PlayStation.Core.Audio
{
	public enum SoundStatus { Stopped, Playing }

	/// <summary>
	/// Nothing plays, so a player's status is never Playing.
	/// </summary>
	public class SoundPlayer
	{
		public SoundStatus Status { get { return SoundStatus.Stopped; } }

		public void Play ()
		{
		}
	}

	public class Sound
	{
		public Sound (string fileName)
		{
		}

		public SoundPlayer CreatePlayer ()
		{
			return new SoundPlayer ();
		}
	}

	public class BgmPlayer
	{
		public float Volume;
		public bool Loop;

		public void Play ()
		{
		}

		public void Stop ()
		{
		}

		public void Dispose ()
		{
		}
	}

	public class Bgm
	{
		public Bgm (string fileName)
		{
		}

		public BgmPlayer CreatePlayer ()
		{
			return new BgmPlayer ();
		}

		public void Dispose ()
		{
		}
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		public static void CheckEvents ()
		{
		}
	}
}
