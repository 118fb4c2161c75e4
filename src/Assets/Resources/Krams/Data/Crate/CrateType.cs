/// <summary>
/// Kind of crate (trunk): where it comes from and which art and price it has.
/// BaseCrateType stands for "any crate" when looking one up.
/// </summary>
public enum CrateType
{
	None,
	BaseCrateType,
	Breakpoint,
	Cash,
	Timer,
	StoreBronze,
	StoreSilver,
	StoreGold,
	StoreLegendary,
	GoalBronze,
	GoalSilver,
	GoalGold,
	GoalLegendary
}
