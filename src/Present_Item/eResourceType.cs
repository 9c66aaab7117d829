namespace Present_Item
{
	/// <summary>
	/// Kinds of present row: the index of the row prefab in Menu_Present_Top, and the offset of the
	/// name and amount messages (2401000 and 2410000 plus the value).
	/// </summary>
	public enum eResourceType
	{
		Card,
		Crystal,
		Ether,
		MP_1,
		MP_2,
		MP_3,
		Jewel1,
		Jewel2,
		Jewel3,
		Jewel4,
		Jewel5,
		Ticket1,
		Ticket2,
		MAX,
	}
}
