// Stand-in for the host program (the Unity player): builds the start scene and runs frames.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
