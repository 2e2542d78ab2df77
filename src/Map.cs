using System;
using System.Collections.Generic;
using System.Xml;
using Sce.PlayStation.HighLevel.GameEngine2D;
using PlatformerPrototype;

namespace TiledMax
{
	/// <summary>
	/// A Tiled TMX 1.0 map with CSV layers, in file order. Ids are gids: 0 is an empty cell, and a
	/// cell outside the map reads 0.
	/// </summary>
	public class Map
	{
		public int Width;
		public int Height;

		List<int[]> layers = new List<int[]> ();

		public static Map Open (string path)
		{
			XmlDocument doc = new XmlDocument ();
			doc.Load (path);

			Map m = new Map ();
			m.Width = int.Parse (doc.DocumentElement.GetAttribute ("width"));
			m.Height = int.Parse (doc.DocumentElement.GetAttribute ("height"));

			foreach (XmlNode data in doc.DocumentElement.SelectNodes ("layer/data")) {
				string[] cells = data.InnerText.Split (',');
				int[] ids = new int[m.Width * m.Height];
				for (int i = 0; i < ids.Length; i++) {
					ids [i] = int.Parse (cells [i]);
				}
				m.layers.Add (ids);
			}

			return m;
		}

		public int getTileId (int x, int y, int layer)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height) return 0;

			return layers [layer] [y * Width + x];
		}

		public void setTileId (int x, int y, int layer, int id)
		{
			if (x < 0 || y < 0 || x >= Width || y >= Height) return;

			layers [layer] [y * Width + x] = id;
		}

		public void rawdraw (int x, int y, int layer, RawSpriteTileList list)
		{
			rawdraw (x, y, layer, list, 0, 0, Width, Height);
		}

		/// <summary>
		/// Draws cells xs..xe-1 and ys..ye-1 that exist, cell (cx, cy) at pixel (x + cx*16, y + cy*16)
		/// in the y-down offscreen space.
		/// </summary>
		public void rawdraw (int x, int y, int layer, RawSpriteTileList list, int xs, int ys, int xe, int ye)
		{
			for (int cy = Math.Max (ys, 0); cy < Math.Min (ye, Height); cy++) {
				for (int cx = Math.Max (xs, 0); cx < Math.Min (xe, Width); cx++) {
					drawCell (x + cx * AppMain.tile_s, y + cy * AppMain.tile_s, AppMain.tile_s, getTileId (cx, cy, layer), list);
				}
			}
		}

		/// <summary>
		/// Draws the first n columns of a layer as a strip repeated across the w x h view, moved left by
		/// phase pixels and wrapping round.
		/// </summary>
		public void rawdraw_para (int x, int y, int layer, int n, int tileSize, float phase, RawSpriteTileList list, int w, int h)
		{
			int stripWidth = n * tileSize;
			int start = x - (int)phase % stripWidth;

			for (int sx = start; sx < w; sx += stripWidth) {
				for (int cy = 0; cy < Height && y + cy * tileSize < h; cy++) {
					for (int cx = 0; cx < n; cx++) {
						drawCell (sx + cx * tileSize, y + cy * tileSize, tileSize, getTileId (cx, cy, layer), list);
					}
				}
			}
		}

		/// <summary>
		/// rawdraw_para with 16-pixel tiles, the strip moving faster the higher the layer, so layers
		/// drawn over each other scroll as a parallax.
		/// </summary>
		public void rawdraw_para2 (int x, int y, int layer, int n, float phase, RawSpriteTileList list, int w, int h)
		{
			rawdraw_para (x, y, layer, n, AppMain.tile_s, phase * (layer + 1), list, w, h);
		}

		static void drawCell (int px, int py, int size, int gid, RawSpriteTileList list)
		{
			if (gid == 0) return;

			AppMain.drawTile16 (px, py, size, size, (gid - 1) % 32, (gid - 1) / 32, list);
		}
	}
}
