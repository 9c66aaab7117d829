namespace pack{
	/// <summary>
	/// The packed archives; Util.getPackName makes the file name from the value's name.
	/// </summary>
	public enum ID
	{
		pack_quest,
	}
}
