/// <summary>
/// Older names of CardManager's panels, as Scene_Card and the card states still use them. Each
/// value is the ePanel it loads into.
/// </summary>
public partial class CardManager
{
	public enum ePanelObject
	{
		Panel_Back					= ePanel.Back,
		Panel_EditDeckList			= ePanel.DeckTop,
		Panel_Copy					= ePanel.Copy,
		Panel_EditDeck				= ePanel.EditDeck,
		Panel_ChangeSameCard		= ePanel.SameCardChange,
		Panel_Detail				= ePanel.CardDetail,
		Panel_PowerUpMain			= ePanel.PowerUP,
		Panel_SaleMain				= ePanel.SaleMain,
		Panel_CombineMain			= ePanel.CombineMain,
		Panel_CombiProduct			= ePanel.Combine_Prod,
		Panel_ReCombineProdMain		= ePanel.Instruction,
		Panel_ReCombineProdLoad		= ePanel.Instruction_Prod,
		Panel_SkillOverwrite		= ePanel.SkillOverWrite,
	}

	public enum ePanelID
	{
		CardPowerupMenu			= ePanel.PowerUP,
		CardSaleMenu			= ePanel.SaleMain,
		CardInstruction			= ePanel.Instruction,
		CardInstructionProd		= ePanel.Instruction_Prod,
	}
}

/// <summary>
/// The card states' names for CardManager's states, passed to changeState as ints.
/// </summary>
public static class CardState
{
	public static class ID
	{
		public const int Main	= (int)CardManager.eState.Top;
		public const int Copy	= (int)CardManager.eState.Copy;
	}
}
