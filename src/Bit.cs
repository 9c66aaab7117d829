/// <summary>
/// One word of a BitArray.
/// </summary>
[System.Serializable]
public class Bit
{
	public int b;
}
