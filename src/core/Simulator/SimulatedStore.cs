/*
 * Charges the store price for a trunk and then opens it. It scans the current season's store
 * crates for the entry with the given crate data and removes that entry's price in its currency,
 * stopping at the first match; an unmatched crate charges and opens nothing.
 */
using UnityEngine;
using SoltaVex;

public class SimulatedStore {

	public SimulatedStore () {
	}
	
	public static void PurchaseTrunk(CrateData _crateData)
	{		
		foreach(SeasonData.SeasonalStoreCrateData seasonalCrateData in SeasonService.instance.currentSeasonData.storeTrunkCrates)
		{
			//Find current card in season crates, remove appropriate currency
			if(seasonalCrateData.crateData == _crateData)
			{
				UserData.current.RemoveCurrency(seasonalCrateData.purchaseCurrency, seasonalCrateData.purchasePrice, false);
				SimulatedCrate.SimulateCrateOpened(_crateData, "purchased trunk " + _crateData.displayName + " from store");
				break;
			}
		}
	}	
}
