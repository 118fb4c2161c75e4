/// <summary>
/// Builds a log text for an upgrade's spending, appending a part for each of cash, cards and liquor
/// whose cost is above zero; the cash and liquor balances are read from the current user at call
/// time, and all-zero costs give an empty string.
/// </summary>
public static class SimulatedUpgrade
{
	public static string GetUpgradeCostLog(UpgradeCosts cost, string displayName, string cardType){
		string ret = string.Empty;
		if(cost.cash > 0) {
			ret += string.Format("spent {0} cash," +
				"player cash balance is now {1}", cost.cash, UserData.current.cash);
		}
		if(cost.cards > 0) {
			ret += string.Format("player spent {0} cards for {1}," +
				"player {1} card balance now {2}," , cost.cards, displayName, cardType);
		}
		if(cost.liquor > 0){
			ret += string.Format("player spent {0} liquor,player liquor balance now {1},"
				, cost.liquor, UserData.current.liquors);
		}
		return ret;
	}
}
