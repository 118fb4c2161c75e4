/*
 * Applies the rewards of one opened crate to the current user without any presentation. It logs
 * the reason, grants any generated cash reward, rolls each content entry, and grants each reward
 * according to its content type. It then records one crate of that type for the user. The store,
 * free trunk and goal simulations all route crate openings through it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulatedCrate {

	public SimulatedCrate () {
	}
	
	public static void SimulateCrateOpened(CrateData data, string reasonForCrateReward)
	{
		SoltaVex.Simulator.ReportBuilder.instance.AddEntry("CRATE opened from: " + reasonForCrateReward);
		
        //This isn't actually how the code reads, but this replicates its functionality in the simulator.
        double cashReward = data.GenerateCashReward();
        // A generated cash reward of zero or less is skipped.
        if (cashReward > 0)
        {
            UserData.current.AddCurrency(UserData.Currency.Cash, cashReward, false);
        }
        
        List<CrateItemDataBase> rewards = data.GetCrateContents();
        foreach(CrateItemDataBase item in rewards)
        {
            // Each content entry generates its own reward, and a null result means the entry gives
            // nothing this time.
            CrateItemDataBase reward = item.GenerateReward();
            if (reward == null) { continue; }
            CrateContentType crateContentType = reward.GetCrateContentType();
            double quantityToAdd = reward.GetRewardItemQuantity();

            if(crateContentType == CrateContentType.Character)
            {
                //Sim: ignoring CrateService PlayRewardEffect stuff
                reward.RewardPlayer(quantityToAdd, string.Empty, string.Empty);
                Character character = UserData.current.GetCharacterFromCharacterData((reward as CharacterCrateItemData).characterData);

            } 
            else if(crateContentType == CrateContentType.Card)
            {
                //Sim: ignoring CrateService PlayRewardEffect stuff

                Character character = UserData.current.GetCharacterForCardType((reward as CardCrateItemData).card.cardType);
                Business business = UserData.current.GetBusinessForCardType((reward as CardCrateItemData).card.cardType);
                string rewardName = string.Empty;

                // A card reward is granted only when a character or business is found for its card
                // type; the character is checked first, and a card matching neither is dropped.
                if(character != null){
                    rewardName = character.GetDisplayName();
                }
                else if(business != null){
                    rewardName = business.GetDisplayName();
                }

                if (!string.IsNullOrEmpty(rewardName)){
                    reward.RewardPlayer(quantityToAdd, string.Empty, string.Empty);
                }
            }
            else if (crateContentType == CrateContentType.Cash)
            {
                // Cash entries with zero or negative quantity are skipped, while the other listed
                // types are granted without a quantity check, and unlisted types are ignored.
                if(quantityToAdd > 0)
                {
                    //Sim: ignoring CrateService PlayRewardEffect stuff                   
                    reward.RewardPlayer(quantityToAdd, string.Empty, string.Empty);
                }
                
            }
            else if (crateContentType == CrateContentType.Liquors)
            {
                //Sim: ignoring CrateService PlayRewardEffect stuff
                reward.RewardPlayer(quantityToAdd, string.Empty, string.Empty);
                
                
            }
            else if (crateContentType == CrateContentType.HashCoins)
            {
                //Sim: ignoring CrateService PlayRewardEffect stuff
                reward.RewardPlayer(quantityToAdd, string.Empty, string.Empty);
            }            
        }

        // The crate is added to the user's count after its rewards, once per call.
        UserData.current.AddCrate(data.crateType, 1);
    }
}
