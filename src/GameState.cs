/*
 * Holds one save slot's progress: hearts, guns, score, unlocked abilities and per-level flags.
 */
namespace PlatformerPrototype
{
	public class GameState
	{
		
		/// <summary>
		/// These are column indexes into the second dimension of levelData.
		/// </summary>
		public static int HAS_ALL_COMPLETED = 0;
		public static int HAS_ALL_BALLOONS = 1;
		public static int HAS_ALL_ORB = 2;
		
		public int stateNumber = -1;
		public int maxHearts = 3;
		public int hearts = 3;
		public int guns = 0;
		public int brokenHearts = 0;
		public long score = 0;
		public bool intro = false;
		public bool hasShift = false;
		public bool hasGravity = false;
		public bool hasGun = false;
		public bool hasWallJump = false;
		
		public long battleScore = 0;
		public long highBattleScore = 0;
		
		/// <summary>
		/// Eight level rows by four flag columns, indexed by the level number minus one.
		/// </summary>
		public bool[,] levelData = new bool[8,4];
		
		public GameState (int saveNumber)
		{
			stateNumber = saveNumber;
		}
	}
}
