/*
 * Lists quest pack tags; getTagNum returns MAX, which is 5, counting DATA through TBOX.
 */
namespace pack{
	public class pack_quest
	{
		public static int getTagNum()
		{
			return (int)Tag.MAX;
		}
		
		public enum Tag : int
		{
			DATA 
				= 0,
			NPC,
			AREA,
			EVENT ,
			TBOX ,
			MAX,
		};
		
	}
}
