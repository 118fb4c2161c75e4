/*
 * Offers upgrading an unlocked character when the user holds enough cash, liquor and that
 * character's owned cards for its next upgrade costs. The character is looked up from its data on
 * each refresh and each perform rather than being stored.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class UpgradeCharacterAction : BaseInputAction
    {
        CharacterData _characterData;
        
        public UpgradeCharacterAction(CharacterData characterData) : base(Category.Upgrade, ConditionType.CashCost | ConditionType.LiquorCost | ConditionType.CardCost, ConditionBehavior.Dynamic)
        {
            _characterData = characterData;
        }
        
        public override bool Refresh()
        {
            bool old = available;
            
            // Because the action starts from unavailable, a locked character or one with no
            // upgrade costs reports unavailable, and the cost fields keep whatever the last
            // eligible refresh set.
            available = false;
            if(UserData.current.IsCharacterUnlocked(_characterData) && UserData.current.GetCharacterFromCharacterData(_characterData).GetUpgradeCosts() != null)
            {
                Character chr = UserData.current.GetCharacterFromCharacterData(_characterData);
                UpgradeCosts cost = chr.GetUpgradeCosts();
                
                costCards = cost.cards;
                costCash = cost.cash;
                costLiquor = cost.liquor;
                
                // The card count comes from the character itself, not from a shared pool.
                available = UserData.current.cash >= costCash
                         && UserData.current.liquors >= costLiquor
                         && chr.GetNumberOfOwnedCards() >= costCards;
            }
            
            return available != old;
        }
        
        public override void Perform()
        {
            SimulatedCharacter.Upgrade(UserData.current.GetCharacterFromCharacterData(_characterData));
        }
    }
}
