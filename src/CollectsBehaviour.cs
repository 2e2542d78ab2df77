/*
 * Lets the entity it runs on pick up overlapping collectables from the world and applies each
 * one's effect to the shared game state. A picked item is marked collected, loses a Bounce or Bob
 * behaviour and is given a CollectedBehaviour that flies it into the collector. collectValue, one
 * of the constants below, then picks the reward, sound and any dialogue.
 */
using System.Collections.Generic;

namespace PlatformerPrototype
{
	public class CollectsBehaviour : Behaviour
	{
		
		public const int COLLECT_HEART = 1;
		public const int COLLECT_CRACKED_HEART = 2;
		public const int COLLECT_ORB = 3;
		public const int COLLECT_SD = 4;
		public const int COLLECT_BALLOON = 5;
		public const int COLLECT_GUN = 6;
		
		public CollectsBehaviour ()
		{
		}
		
		#region Behaviour implementation
		
		public void Perform (Entity e, World w, List<Behaviour> lbr, List<Entity> ler)
		{
			foreach(Entity en in w.collectables){
				// An item is skipped while invulnerable is above zero or once it is collected, so
				// each item is taken at most once.
				if((!en.collected && en.invulnerable == 0) && en.intersects(e)){
					// Only the first Bounce or Bob behaviour found is removed before the loop
					// breaks.
					foreach(var x in en.mind){
						if(x is BounceBehaviour){
							en.mind.Remove(x);
							break;
						}
						if(x is BobBehaviour){
							en.mind.Remove(x);
							break;
						}
					}
					en.collected = true;
					en.addBehaviour(new CollectedBehaviour(e));
					switch(en.collectValue){
					case COLLECT_GUN:
						AppMain.gulp.Play();
						if(w.gameState.guns < 2)
							w.gameState.guns++;
						break;
					case COLLECT_HEART:
						// At full health a heart gives 20 points and returns, leaving any other
						// overlapping items for the next call.
						if(w.gameState.hearts >= w.gameState.maxHearts){
							w.gameState.score+=20;
							return;
						}
						// A heart replaces a cracked one first: 1 cracked and 2 hearts become 0
						// cracked and 3 hearts.
						if(w.gameState.brokenHearts != 0){
							w.gameState.brokenHearts--;
						}
						AppMain.gulp.Play();
						w.gameState.hearts++;
						break;
					case COLLECT_CRACKED_HEART:
						// Cracked hearts only fill empty slots; when hearts plus cracked already
						// reach the maximum, the item gives 10 points instead.
						if(w.gameState.brokenHearts + w.gameState.hearts >= w.gameState.maxHearts){
							w.gameState.score+=10;
						}else{
							w.gameState.brokenHearts++;
						}
						AppMain.gulp.Play();
						break;
					case COLLECT_ORB:
						AppMain.orbget.Play();
						w.gameState.brokenHearts = 0;
						w.gameState.hearts = w.gameState.maxHearts;
						// The row is currentLevelNumber-1, so level 1 uses row 0 of eight. Levels
						// 1 to 4 unlock an ability, and levels 5 to 8 add a heart slot.
						w.gameState.levelData[w.currentLevelNumber-1, GameState.HAS_ALL_ORB] = true;
						switch(w.currentLevelNumber){
						case 1:
							w.gameState.hasGun = true;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_1), false);
							break;
						case 2:
							w.gameState.hasWallJump = true;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_2), false);
							break;
						case 3:
							w.gameState.hasShift = true;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_3), false);
							break;
						case 4:
							w.gameState.hasGravity = true;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_4), false);
							break;
						case 5:
							w.gameState.maxHearts++;
							w.gameState.hearts = w.gameState.maxHearts;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_5), false);
							break;
						case 6:
							w.gameState.maxHearts++;
							w.gameState.hearts = w.gameState.maxHearts;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_6), false);
							break;
						case 7:
							w.gameState.maxHearts++;
							w.gameState.hearts = w.gameState.maxHearts;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_7), false);
							break;
						case 8:
							w.gameState.maxHearts++;
							w.gameState.hearts = w.gameState.maxHearts;
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_8), false);
							break;
						}
						break;
					case COLLECT_SD:
						AppMain.gulp.Play();
						AppMain.licky.Play();
						w.sdCollected++;
						// The last SD of the level plays the door sound and calls exitDoor.
						if(w.sdCollected == w.sdCount){
							w.faceAppear(w.player, I18N.getString(I18N.STATEMENT_9),w.currentLevelNumber == -2);
							AppMain.door.Play();
							w.exitDoor();
						}
						w.licky(w.player);
						break;
					case COLLECT_BALLOON:
						w.balloonCollected++;
						if(w.balloonCollected == w.balloonCount){
							w.faceAppearBearded(w.player, I18N.getString(I18N.STATEMENT_10),w.currentLevelNumber == -2);
						}
						AppMain.gulp.Play();
						break;
					}
				}
			}
		}
		
		#endregion
		
	}
}
