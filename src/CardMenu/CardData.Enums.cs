namespace CardMenu
{
	/// <summary>
	/// LocalSaveData's names for the default sort and filter of the owned-card list; the saved
	/// ids are those of Menu_HaveCards.eSort and eFilter.
	/// </summary>
	public partial class CardData {
		public enum eSort
		{
			Lvup		= (int)Menu_HaveCards.eSort.Lv_High,
			Rarelity	= (int)Menu_HaveCards.eSort.Rare_High,
		}

		public enum eFilter
		{
			No_Filter	= (int)Menu_HaveCards.eFilter.Non,
			// Menu_HaveCards has no filter of its own for the sale list: it shows every card.
			Sale		= No_Filter,
		}
	}
}
