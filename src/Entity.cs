using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace PlatformerPrototype
{
	public class Entity
	{
		public bool faceLeft = false;
		public bool flash = false;
		public bool yflip = false;
		public bool collected = false;
		public bool freeze = false;
		public int invulnerable = 0;
		public String text = null;
		public int collectValue = 0;
		public int tilex,tiley;
		public int frame,frameMax;
		public int ioffset;
		public float foffset;
		/// <summary>
		/// x and y are centre coordinates: intersects and drawAll subtract half of w or h to get
		/// the left or top edge.
		/// </summary>
		public float rot,xv,yv,x,y,health,damage;
		
		private static Random r = new Random();

		public List<Behaviour> mind;
		public List<Renderer> eyes;

		public int w,h;

		public Entity (int w,int h)
		{
			this.w = w;
			this.h = h;
			mind = new List<Behaviour> ();
			eyes = new List<Renderer> ();
			
			// A random phase in [0, 2π) and a starting frame in 0–3 keep entities of the same kind
			// from animating in lockstep.
			foffset = (float)(r.NextDouble()*Math.PI*2);
			frame = r.Next(4);
		}

		public void addBehaviour(Behaviour b){
			mind.Add (b);
		}
		
		public bool intersects(Entity e){
			float x1 = e.x-e.w/2;
			float x2 = x-w/2;
			float y1 = e.y-e.h/2;
			float y2 = y-h/2;
			// Axis-aligned box overlap test in which touching edges count as a hit. w/2 is integer
			// division, so for w = 5 the left edge is x - 2.
			return !(x1 > x2+w || x1+e.w < x2 || y1 > y2+h || y1+e.h < y2);
		}

		public void addRenderer(Renderer r){
			eyes.Add (r);
		}
		
		public static void updateAll(List<Entity> el,World w){
			List<Entity> removeEntity = new List<Entity>();
			foreach(Entity e in el){
				e.behave(w,removeEntity);
			}
			// Removal waits until the loop ends because changing a List during foreach throws
			// InvalidOperationException.
			foreach(Entity e in removeEntity){
				el.Remove(e);
			}
		}

		public void behave(World w,List<Entity> removeEntity){
			List<Behaviour> removeBehaviours = new List<Behaviour>();
			
			// Counts down once per update and stops at zero.
			if(invulnerable > 0)
				invulnerable--;

			foreach(Behaviour b in mind){
				b.Perform (this,w,removeBehaviours,removeEntity);
			}
			foreach(Behaviour b in removeBehaviours){
				mind.Remove(b);
			}
		}
		public static void drawAll(List<Entity> el,World w){
			// A throwaway entity the size of the offscreen buffer, with its top-left corner at the
			// world offset, serves as the view box for culling.
			Entity screen = new Entity(AppMain.offscreenWidth,AppMain.offscreenHeight);
			screen.x = w.xoffset + screen.w/2;
			screen.y = w.yoffset + screen.h/2;
			
			foreach(Entity e in el){
				if(screen.intersects(e))
					e.draw (w);
			}
		}
		public void draw(World w){
			foreach(Renderer r in eyes){
				r.draw (this,w);
			}
		}
	}
}
