/*
 * Builds a pack file name from an id: its string form followed by .bin.
 */
namespace pack{
	public class Util
	{
		public Util ()
		{
		}

		public static string getPackName(ID id)
		{
			return id.ToString()+".bin";
		}
	}
}
