/*
 * Holds the designer-set definition of one goal: its requirement fields, its reward and its
 * display text, all exposed through read-only properties. Each query method walks the requirement
 * fields in its own fixed priority order and acts on the first one that is set, so when an asset
 * fills more than one requirement, only the earliest in that method's order counts. Progress is
 * read live from UserData.current and static configuration from DataManager.instance, so both must
 * exist before any query method runs. Loading the reward crate is a separate step:
 * PreloadRewardCrate starts an async load and UnloadRewardCrate releases it.
 */
using System;
using System.Collections;
using SoltaVex.Services.Localization;
using SoltaVex.Core;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;

/// <summary>
/// Defines a goal 
/// </summary>
[CreateAssetMenu(menuName = "Scriptable Objects/GoalTargetData", fileName = "GoalTargetData")]
public class GoalTargetData : ScriptableObject
{

	/// <summary>
	/// Cash the player must hold at one moment. GetRequiredAmount and CanClaimGoal compare it
	/// against UserData.current.cash, not against a per-goal counter. A positive value is checked
	/// before every other requirement in GetGoalIcon, GetRequiredAmount and CanClaimGoal.
	/// </summary>
	[SerializeField, Header("Currency Requirement")] private double _cashRequired;
	/// <summary>
	/// Cash to collect, measured by UserData.current.GetGoalCashCollected(this). The other per-goal
	/// counters are also keyed by this asset: liquor, spending, cards, upgrades, purchased
	/// customers, crates and trades.
	/// </summary>
	[SerializeField] private double _cashCollectRequired;
	[SerializeField] private double _liquorCollectRequired;
	[SerializeField] private double _spendLiquorRequired;
	[SerializeField] private double _spendHashCoinsRequired;
	/// <summary>
	/// The actual target comes from UserData.current.GetGoalDynamicCashRequired(this). Text,
	/// progress and claim checks treat this requirement as active only when that result is above
	/// zero. GetGoalIcon only tests that the equation is non-null.
	/// </summary>
	[SerializeField, EconomyDisplay("dynamicCashCollectRequired")] private EconomyEquation _dynamicCashCollectRequired;
	[SerializeField, Header("Card Requirement")] private double _cardsCollectRequired;
	[SerializeField, WeakReference, Header("Business Level Requirement")] private AssetReferenceBusinessData _businessDataForLevelGoalAssetReference;
	/// <summary>
	/// Shared threshold. It is the target level for the single business in
	/// _businessDataForLevelGoalAssetReference. It is also the level each owned business must reach
	/// to count toward _numberOfBusinessLevelToReach.
	/// </summary>
	[SerializeField, Tooltip("The Goal will be met when a ceratin level of reward Business is reached")] private int _businessLevelToReach;
	/// <summary>
	/// Example: with a threshold of 10, a count of 3 and business levels 12, 10 and 4, two
	/// businesses qualify, so progress reads 2 of 3.
	/// </summary>
	[SerializeField] private int _numberOfBusinessLevelToReach;
	[Header("Upgrade Requirement"), SerializeField, WeakReference] private AssetReferenceCharacterData _characterToUpgradeAssetReference;
	/// <summary>
	/// Shared threshold for characterToUpgrade's level and for counting characters toward
	/// _numberOFCharactersToUpgrade. A value of 0 makes every character count.
	/// </summary>
	[SerializeField] private int _characterCardLevelToReach;
	[SerializeField,Tooltip("How many characters to get to a specific level")] private int _numberOFCharactersToUpgrade;
	[SerializeField,Tooltip("The number of character upgrades to complete")] private int _numberOfCharacterUpgradesRequired;
    [SerializeField,WeakReference] private AssetReferenceBusinessData _businessToUpgradeAssetReference;
	/// <summary>
	/// Shared threshold for businessToUpgrade's cardUpgradeLevel and for counting businesses toward
	/// _numberOFBusinessesToUpgrade. GetRequirementText shows neither of these requirements while
	/// it is 0.
	/// </summary>
	[SerializeField] private int _businessCardLevelToReach;
	[SerializeField,Tooltip("How many businesses to get to a specific level")] private int _numberOFBusinessesToUpgrade;
	[SerializeField,Tooltip("The number of business upgrades to complete")] private int _numberOfBusinessUpgradesRequired;

	[Header("Business Collect Requirement"), SerializeField, WeakReference] private AssetReferenceBusinessData _businessToCollectAssetReference;
	/// <summary>
	/// Compared with the numberOfCollect counter on the Business found for
	/// _businessToCollectAssetReference. Progress and text key on this count being nonzero.
	/// CanClaimGoal also requires the business reference to be set.
	/// </summary>
	[SerializeField] private int _numberOfCollect;

	[Header("Business to Own Requirement"), SerializeField, WeakReference] private AssetReferenceBusinessData _businessToOwnAssetReference;

	/// <summary>
	/// CanClaimGoal requires the matching business to be both purchased and to have auto collect.
	/// GetRequiredAmount reports progress 1 from hasAutoCollect alone.
	/// </summary>
	[Header("Business Purchase Auto Collect Requirement"), SerializeField, WeakReference] private AssetReferenceBusinessData _businessToPurchaseAutoCollectAssetReference;

	[Header("Customer Requirement"), SerializeField] private int _totalCustomersRequired;
	[SerializeField] private int _customersToPurchase;

	/// <summary>
	/// None disables the crate requirement in GetGoalIcon and CanClaimGoal. The count is measured
	/// by UserData.current.GetCrateTypeAmount(this, type).
	/// </summary>
	[Header("Crate Requirements"), SerializeField] private CrateType _crateTypeToOpen;
	[SerializeField] private int _numberOfCratesToOpen;


	[Header("Trades Requirement"), SerializeField] private int _numberOfTradesRequired;

	/// <summary>
	/// GetRewardIcon checks rewards in the order character, card, crate, currency, which differs
	/// from the field order here.
	/// </summary>
	[Header("Rewards (Only first reward found is applied)"), SerializeField, WeakReference, Tooltip("This character is bailed out when the goal is met")] private AssetReferenceCharacterData _rewardCharacterAssetReference;
	[SerializeField, WeakReference, Tooltip("This crate will be rewarded when the goal is met")] private AssetReferenceCrateData _rewardCrateAssetReference;
	[SerializeField, WeakReference, Tooltip("These cards will be rewarded when the goal is met")] private AssetReferenceCardData _rewardCardAssetReference;
	[SerializeField, Tooltip("This currency will be rewarded when the goal is met")] private UserData.Currency _rewardCurrency;
	/// <summary>
	/// hasReward treats a card or currency reward as present only when this equation is non-null.
	/// Character and crate rewards do not need it.
	/// </summary>
	[EconomyDisplay("rewardAmount")]
	[Tooltip("The amount to be rewarded (Only valid for cards and currency)")]
	[SerializeField] private EconomyEquation _rewardAmount;

	/// <summary>
	/// Used whenever its localized text differs from the missing-localization default. Otherwise
	/// GetRequirementText builds text from the requirement fields.
	/// </summary>
	[SerializeField, Header("Data"), Tooltip("Appears on the Goal Bar")] private LocalizableString _overrideRequirementText;
	[SerializeField, Tooltip("Appears on the \"Goal Reward Dialog\"")] private LocalizableString _rewardDescription;

	private double _previousCashValue;

	#region Properties
	public double cashRequired { get { return _cashRequired; } }
	public double cashCollectRequired { get { return _cashCollectRequired; } }
	public double liquorCollectRequired { get { return _liquorCollectRequired; } }
	public double spendLiquorRequired { get { return _spendLiquorRequired; } }
	public double spendHashCoinsRequired { get { return _spendHashCoinsRequired; } }
	public EconomyEquation dynamicCashCollectRequired { get { return _dynamicCashCollectRequired; } }
	public double cardsCollectRequired { get { return _cardsCollectRequired; } }
	public BusinessData businessDataForLevelGoal { get { return _businessDataForLevelGoalAssetReference.asset; } }
	public int businessLevelToReach { get { return _businessLevelToReach; } }
	public int numberOfBusinessLevelToReach { get { return _numberOfBusinessLevelToReach; } }
	public CharacterData characterToUpgrade { get { return _characterToUpgradeAssetReference.asset; } }
	public int characterCardLevelToReach { get { return _characterCardLevelToReach; } }
	/// <summary> How many characters to upgrade </summary>
	public int numberOFCharactersToUpgrade { get { return _numberOFCharactersToUpgrade; } }
	/// <summary> The number of character upgrades to meed the goal </summary>
	public int numberOfCharacterUpgradesRequired { get { return _numberOfCharacterUpgradesRequired; } }
	public BusinessData businessToUpgrade { get { return _businessToUpgradeAssetReference.asset; } }
	public int businessCardLevelToReach { get { return _businessCardLevelToReach; } }
	/// <summary> How many businesses to upgrade </summary>
	public int numberOFBusinessesToUpgrade { get { return _numberOFBusinessesToUpgrade; } }
	/// <summary> The number of businesses upgrades to meed the goal </summary>
	public int numberOfBusinessUpgradesRequired { get { return _numberOfBusinessUpgradesRequired; } }
	public BusinessData businessToCollect { get { return _businessToCollectAssetReference.asset; } }
	public int numberOfCollect { get { return _numberOfCollect; } }
	public BusinessData businessToOwn { get { return _businessToOwnAssetReference.asset; } }
	public BusinessData businessToPurchaseAutoCollect { get { return _businessToPurchaseAutoCollectAssetReference.asset; } }
	/// <summary> The total number of customers of all businesses needed to meet the goal </summary>
	public int totalCustomersRequired { get { return _totalCustomersRequired; } }
	/// <summary> The number of customers to purchase to unlock the goal </summary>
	public int customersToPurchase { get { return _customersToPurchase; } }
	public CrateType crateTypeToOpen { get { return _crateTypeToOpen; } }
	public int numberOfCratesToOpen { get { return _numberOfCratesToOpen; } }
	public int numberOfTradesRequired { get { return _numberOfTradesRequired; } }
	public CharacterData rewardCharacter { get { return _rewardCharacterAssetReference.asset; } }
	public CrateData rewardCrate { get { return _rewardCrateAssetReference.asset; } }
	public CardData rewardCard { get { return _rewardCardAssetReference.asset; } }
	public UserData.Currency rewardCurrency { get { return _rewardCurrency; } }
	public EconomyEquation rewardAmount { get { return _rewardAmount; } }
	public LocalizableString rewardDescription { get { return _rewardDescription; } }
	/// <summary> Only used by runtime instances. Sets character rewards to card rewards instead of the character itself </summary>
	public bool characterRewardIsCards { get; set; }

	/// <summary> True if a reward is present. </summary>
	public bool hasReward
	{
		// Example: a card reward with no _rewardAmount yields false unless a character or crate
		// reward is also set. Currency None with an amount set also yields false.
		get { return rewardCharacter != null || rewardCrate != null || ((rewardCard != null && rewardAmount != null) || (rewardCurrency != UserData.Currency.None &&  rewardAmount != null )); }
	}
	#endregion

	/// <summary>
	/// Picks an icon for the first requirement found, in this order: currency, crates, cards,
	/// counted business and character requirements, then specific businesses and characters, then
	/// general counts and trades. When large is true, the large variant of a sprite is returned
	/// where one exists. All shared icons come from DataManager.instance.coreConfigurationData.
	/// </summary>
	public Sprite GetGoalIcon(bool large = false)
	{
		//Requirement icons
		if (cashRequired > 0 || cashCollectRequired > 0 || dynamicCashCollectRequired != null)
			return DataManager.instance.coreConfigurationData.cashIcon.asset;
		else if (liquorCollectRequired > 0 || spendLiquorRequired > 0)
			return DataManager.instance.coreConfigurationData.liqorsIcon.asset;
		else if (spendHashCoinsRequired > 0)
			return DataManager.instance.coreConfigurationData.hashCoinsIcon.asset;
		else if (numberOfCratesToOpen > 0 && crateTypeToOpen != CrateType.None)
		{
			// A crate type not listed below leaves this block without returning. The method then
			// returns null without testing any later requirement, because the else-if chain has
			// already been taken.
			if (crateTypeToOpen == CrateType.Timer)
				return DataManager.instance.coreConfigurationData.timedTrunkIcon.asset;
			else if (crateTypeToOpen == CrateType.Breakpoint)
				return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
			else if (crateTypeToOpen == CrateType.Cash)
				return DataManager.instance.coreConfigurationData.crateCashIcon.asset;
			else if (crateTypeToOpen == CrateType.GoalBronze || crateTypeToOpen == CrateType.StoreBronze)
				return DataManager.instance.coreConfigurationData.bronzeCrateClosedIcon.asset;
			else if (crateTypeToOpen == CrateType.GoalSilver || crateTypeToOpen == CrateType.StoreSilver)
				return DataManager.instance.coreConfigurationData.silverCrateClosedIcon.asset;
            else if (crateTypeToOpen == CrateType.GoalGold || crateTypeToOpen == CrateType.StoreGold)
                return DataManager.instance.coreConfigurationData.goldCrateClosedIcon.asset;
			else if (crateTypeToOpen == CrateType.GoalLegendary || crateTypeToOpen == CrateType.StoreLegendary)
                return DataManager.instance.coreConfigurationData.legendaryCrateClosedIcon.asset;
        }
		else if (cardsCollectRequired > 0) // Before businesses and characters
			return DataManager.instance.coreConfigurationData.genericCardIcon.asset;
		else if (numberOfBusinessUpgradesRequired > 0 || totalCustomersRequired > 0 || _customersToPurchase > 0)
			return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
		else if (numberOfCharacterUpgradesRequired > 0)
			return large ? DataManager.instance.coreConfigurationData.allCharactersIconLarge.asset : DataManager.instance.coreConfigurationData.allCharactersIconSmall.asset;
		else if (businessDataForLevelGoal != null)
			return large ? businessDataForLevelGoal.iconSprite : businessDataForLevelGoal.smallIconSprite;
		else if (businessToCollect != null)
			return large ? businessToCollect.iconSprite : businessToCollect.smallIconSprite;
		else if (businessToOwn != null)
			return large ? businessToOwn.iconSprite : businessToOwn.smallIconSprite;
		else if (businessToPurchaseAutoCollect != null)
			return large ? businessToPurchaseAutoCollect.iconSprite : businessToPurchaseAutoCollect.smallIconSprite;
		else if (businessToUpgrade != null)
			return large ? businessToUpgrade.iconSprite : businessToUpgrade.smallIconSprite;
		else if (characterToUpgrade != null)
			return large ? characterToUpgrade.largeSprite : characterToUpgrade.headSprite;
		else if (numberOFBusinessesToUpgrade > 0 || numberOfBusinessLevelToReach > 0)
			return large ? DataManager.instance.coreConfigurationData.allBusinessesIconLarge.asset : DataManager.instance.coreConfigurationData.allBusinessesIconSmall.asset;
		else if (numberOFCharactersToUpgrade > 0)
			return large ? DataManager.instance.coreConfigurationData.allCharactersIconLarge.asset : DataManager.instance.coreConfigurationData.allCharactersIconSmall.asset;
		else if (numberOfTradesRequired > 0)
			return large ? DataManager.instance.coreConfigurationData.tradeIconLarge.asset : DataManager.instance.coreConfigurationData.tradeIconSmall.asset;
		// Reached when no requirement field is set, or when the crate block matched no type.
		return null;
	}

	/// <summary>
	/// Returns the sprite of the first reward found. Crate icons are looked up by the crate's
	/// chestArt, and currency icons by the currency enum. If no reward is set, the result is null.
	/// </summary>
	public Sprite GetRewardIcon()
	{
		if (rewardCharacter != null)
			return rewardCharacter.headSprite;
		else if (rewardCard != null)
			return rewardCard.icon;
		else if (rewardCrate != null)
			return DataManager.instance.coreConfigurationData.GetChestIconForType(rewardCrate.chestArt, true);
		else if (rewardCurrency != UserData.Currency.None)
			return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(rewardCurrency);

		return null;
	}

	public string GetRequirementText()
	{
		// Override text wins over every derived text. GetLocalized is called again to return it.
		// Below, the dynamic cash requirement reuses the cash-collect string, and only a few
		// branches format their numbers into the text.
		if (_overrideRequirementText.GetLocalized() != LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING)
			return _overrideRequirementText.GetLocalized();
		else if (cashRequired != 0)
			return DataManager.instance.uiLocalizationSettings.goalCashRequired.FormatLocalized(cashRequired);
		else if (cashCollectRequired != 0)
			return DataManager.instance.uiLocalizationSettings.goalCashCollectRequired.GetLocalized();
		else if (dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(this) > 0)
			return DataManager.instance.uiLocalizationSettings.goalCashCollectRequired.GetLocalized();
		else if (liquorCollectRequired != 0)
			return DataManager.instance.uiLocalizationSettings.goalLiquorCollectRequired.GetLocalized();
		else if (spendLiquorRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalSpendLiquorRequired.FormatLocalized(spendLiquorRequired);
		else if (spendHashCoinsRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalSpendHashCoinsRequired.FormatLocalized(spendHashCoinsRequired);
		else if (cardsCollectRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalCardsCollectRequired.GetLocalized();
		else if (businessDataForLevelGoal != null)
		{
			Business business = UserData.current.GetBusinessFromBusinessData(businessDataForLevelGoal);
			// The display name comes from the player's Business instance rather than the
			// BusinessData asset. businessLevelToReach fills the second format slot.
			return DataManager.instance.uiLocalizationSettings.goalBusinessLevelRequired.FormatLocalized(business.GetDisplayName(), businessLevelToReach);
		}
		else if (numberOfBusinessLevelToReach != 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessLevelRequired.FormatLocalized(businessLevelToReach, numberOfBusinessLevelToReach);
		else if (numberOfBusinessUpgradesRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessUpgradesRequired.GetLocalized();
		else if (characterToUpgrade != null)
			return DataManager.instance.uiLocalizationSettings.goalCharacterToUpgrade.FormatLocalized(characterToUpgrade.displayName, characterCardLevelToReach);
		//Added the second check because it wasn't showing in the goal bar
		else if (numberOFCharactersToUpgrade != 0 && characterCardLevelToReach != 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfCharactersToUpgrade.FormatLocalized(numberOFCharactersToUpgrade, characterCardLevelToReach);
		else if (businessToUpgrade != null && businessCardLevelToReach != 0)
		{
			Business business = UserData.current.GetBusinessFromBusinessData(businessToUpgrade);
			return DataManager.instance.uiLocalizationSettings.goalBusinessToUpgrade.FormatLocalized(business.GetDisplayName(), businessCardLevelToReach);
		}
		else if (numberOFBusinessesToUpgrade != 0 && businessCardLevelToReach != 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfBusinessesToUpgrade.FormatLocalized(numberOFBusinessesToUpgrade, businessCardLevelToReach);
		else if (numberOfCharacterUpgradesRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfCharacterUpgradesRequired.GetLocalized();
		else if (businessToPurchaseAutoCollect != null)
		{
			Business business = UserData.current.GetBusinessFromBusinessData(businessToPurchaseAutoCollect);
			return DataManager.instance.uiLocalizationSettings.goalBusinessToPurchaseAutoCollect.FormatLocalized(business.GetDisplayName());
		}
		else if (totalCustomersRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalTotalCustomersRequired.FormatLocalized(totalCustomersRequired);
		else if (_customersToPurchase > 0)
			return DataManager.instance.uiLocalizationSettings.goalCustomersToPurchase.FormatLocalized(_customersToPurchase);
		else if (numberOfCollect != 0)
		{
			Business business = UserData.current.GetBusinessFromBusinessData(businessToCollect);
			return DataManager.instance.uiLocalizationSettings.goalBusinessToCollectFrom.FormatLocalized(business.GetDisplayName());
		}
		else if (businessToOwn != null)
			return DataManager.instance.uiLocalizationSettings.goalBusinessToOwn.FormatLocalized(businessToOwn.displayName);
		else if (numberOfCratesToOpen > 0)
		{
			if (crateTypeToOpen == CrateType.GoalBronze || crateTypeToOpen == CrateType.StoreBronze)
				return DataManager.instance.uiLocalizationSettings.goalLowCratesToOpen.GetLocalized();
			else if(crateTypeToOpen == CrateType.GoalSilver || crateTypeToOpen == CrateType.StoreSilver)
				return DataManager.instance.uiLocalizationSettings.goalMidCratesToOpen.GetLocalized();
			else if(crateTypeToOpen == CrateType.GoalGold || crateTypeToOpen == CrateType.StoreGold)
				return DataManager.instance.uiLocalizationSettings.goalHighCratesToOpen.GetLocalized();
			else if (crateTypeToOpen == CrateType.Timer)
				return DataManager.instance.uiLocalizationSettings.goalTimerCratesToOpen.GetLocalized();
			else if (crateTypeToOpen == CrateType.Breakpoint)
				return DataManager.instance.uiLocalizationSettings.goalBreakpointCratesToOpen.GetLocalized();
		}
		else if (numberOfTradesRequired > 0)
			return DataManager.instance.uiLocalizationSettings.goalNumberOfTradesRequired.FormatLocalized(numberOfTradesRequired);

		// Returned when nothing matches, including a crate type without its own string, such as a
		// legendary crate.
		return string.Empty;
	}

	/// <summary>
	/// Returns the target amount and writes current progress into currentAmount, for use as a
	/// progress pair. Binary requirements, such as owning a business or buying auto collect, are
	/// expressed as 0 or 1 out of 1. Count requirements report how many items meet the shared
	/// threshold.
	/// </summary>
	public double GetRequiredAmount(ref double currentAmount)
	{
		// Both values start at zero. Any branch that finds no matching Business returns 0 with
		// progress 0, and so does an asset with no requirement set.
		currentAmount = 0;
		double requiredAmount = 0;

		if (cashRequired != 0) // Cash needed to purchase business
		{
			currentAmount = UserData.current.cash;
			requiredAmount = this.cashRequired;
		}
		else if (cashCollectRequired != 0) // Needed to meet certain amount of cash collected
		{
			currentAmount = UserData.current.GetGoalCashCollected(this);
			requiredAmount = this.cashCollectRequired;
		}
		else if (dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(this) > 0)
		{
			currentAmount = UserData.current.GetGoalCashCollected(this);
			requiredAmount = UserData.current.GetGoalDynamicCashRequired(this);
		}
		else if (liquorCollectRequired != 0) // Needed to meet certain amount of liquor collected
		{
			currentAmount = UserData.current.GetGoalLiquorCollected(this);
			requiredAmount = this.liquorCollectRequired;
		}
		else if (spendLiquorRequired > 0) // Needed to spend liquor
		{
			currentAmount = UserData.current.GetGoalLiquorSpent(this);
			requiredAmount = this.spendLiquorRequired;
		}
		else if (spendHashCoinsRequired > 0) // Needed to spend hash coins
		{
			currentAmount = UserData.current.GetGoalHashCoinsSpent(this);
			requiredAmount = this.spendHashCoinsRequired;
		}
		else if (cardsCollectRequired > 0) // Needed to meet certain amount of cards collected
		{
			currentAmount = UserData.current.GetGoalCardsCollected(this);
			requiredAmount = this.cardsCollectRequired;
		}
		else if (businessDataForLevelGoal != null) // Needed to meet certain business level
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessDataForLevelGoal);
			// A business that is not built reports level 0, whatever its stored level.
			if (b.isBuilt)
				currentAmount = b.level;
			else
				currentAmount = 0;
			requiredAmount = this.businessLevelToReach;
		}
		else if (numberOfBusinessLevelToReach != 0)
		{
			// Counts every business in UserData.current.businesses at or above
			// businessLevelToReach. Duplicates in that list would each be counted.
			int counter = 0;
			foreach (Business b in UserData.current.businesses)
				if (b.level >= businessLevelToReach) counter++;
			currentAmount = counter;
			requiredAmount = this.numberOfBusinessLevelToReach;
		}
		else if (numberOfBusinessUpgradesRequired > 0)
		{
			currentAmount = UserData.current.GetGoalBusinessUpgradesCompleted(this);
			requiredAmount = this.numberOfBusinessUpgradesRequired;
		}
		else if (characterToUpgrade != null) // Needed to meet certain character level
		{
			currentAmount = characterToUpgrade.level;
			requiredAmount = this.characterCardLevelToReach;
		}
		else if (numberOFCharactersToUpgrade != 0) // Needed to meet certain character level
		{
			int counter = 0;
			foreach (Character c in UserData.current.characters)
			{
				// Uses >=, so a character exactly at characterCardLevelToReach counts. With a
				// threshold of 0, every character in the list counts.
				if (c.level >= characterCardLevelToReach)
				{
					counter++;
				}
			}
			currentAmount = counter;
			requiredAmount = this.numberOFCharactersToUpgrade;
		}
		else if (businessToUpgrade != null) // Needed to meet certain business card level
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessToUpgrade);
			// If no Business is found for the data, both values stay at 0.
			if (b != null)
			{
				currentAmount = b.cardUpgradeLevel;
				requiredAmount = this.businessCardLevelToReach;
			}
		}
		else if (numberOFBusinessesToUpgrade != 0) // Needed to meet certain business card level
		{
			int counter = 0;
			foreach (Business b in UserData.current.businesses)
				if (b.cardUpgradeLevel >= businessCardLevelToReach) counter++;
			currentAmount = counter;
			requiredAmount = this.numberOFBusinessesToUpgrade;
		}
		else if (numberOfCharacterUpgradesRequired > 0)
		{
			currentAmount = UserData.current.GetGoalCharacterUpgradesCompleted(this);
			requiredAmount = this.numberOfCharacterUpgradesRequired;
		}
		else if (businessToPurchaseAutoCollect != null)
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessToPurchaseAutoCollect);
			if (b != null)
			{
				// Auto collect is a yes-or-no goal, so the target is fixed at 1.
				currentAmount = b.hasAutoCollect ? 1 : 0;
				requiredAmount = 1;
			}
		}
		else if (totalCustomersRequired > 0) // Needed to meet certain number of customers across all businesses
		{
			currentAmount = UserData.current.GetTotalCustomers();
			requiredAmount = this.totalCustomersRequired;
		}
		else if (_customersToPurchase > 0) // Needed to meet certain number of purchased customers
		{
			currentAmount = UserData.current.GetGoalCustomersPurchased(this);
			requiredAmount = _customersToPurchase;
		}
		else if (numberOfCollect != 0) // Number of times you must collect from a business
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessToCollect);
			if (b != null)
			{
				currentAmount = b.numberOfCollect;
				requiredAmount = this.numberOfCollect;
			}
		}
		else if (businessToOwn != null) // Need to have business to own
		{
			// Stops at the first built Business whose data matches businessToOwn. An unbuilt
			// instance does not count as owned.
			bool ownsBusiness = false;
			foreach (Business b in UserData.current.businesses)
			{
				if (b.businessData == businessToOwn && b.isBuilt)
				{
					ownsBusiness = true;
					break;
				}
			}
			currentAmount = ownsBusiness ? 1 : 0;
			requiredAmount = 1;
		}
		else if (numberOfCratesToOpen > 0)
		{
			// The target is numberOfCratesToOpen even when crateTypeToOpen is None, since this
			// branch keys only on the count.
			currentAmount = UserData.current.GetCrateTypeAmount(this, crateTypeToOpen);
			requiredAmount = numberOfCratesToOpen;
		}
		else if (numberOfTradesRequired > 0) // Number of times you must trade
		{
			currentAmount = UserData.current.GetGoalTradesCompleted(this);
			requiredAmount = this.numberOfTradesRequired;
		}

		// Only the last branch taken sets this value, so 0 here means no requirement matched.
		return requiredAmount;
	}

	/// <summary>
	/// Decides whether the goal can be claimed right now. An already completed goal is never
	/// claimable. A credit completion on a tracked goal state makes it claimable regardless of
	/// progress.
	/// </summary>
	public bool CanClaimGoal()
	{
		if (UserData.current.IsGoalComplete(this)) return false;

		// Checked before any requirement, so a goal marked as completed via credit skips every
		// progress test below.
		if (this.IsCompletedViaCredit()) return true;

		// Where the guard and the threshold test share one condition, an unmet threshold falls
		// through to the next else-if. Where the threshold test is nested inside a block, entering
		// the block ends the chain, and an unmet test reaches return false.
		if (cashRequired != 0 && UserData.current.cash >= this.cashRequired)
			return true;
		else if (cashCollectRequired != 0 && UserData.current.GetGoalCashCollected(this) >= this.cashCollectRequired) // Needed to meet certain amount of cash collected
			return true;
		else if (dynamicCashCollectRequired != null && UserData.current.GetGoalDynamicCashRequired(this) > 0) // Needed to meet certain amount of dynamic cash collected
		{
			// The dynamic target is fetched again here. It is the same value read in the guard
			// above.
			if (UserData.current.GetGoalCashCollected(this) >= UserData.current.GetGoalDynamicCashRequired(this))
				return true;
		}
		else if (liquorCollectRequired != 0 && UserData.current.GetGoalLiquorCollected(this) >= this.liquorCollectRequired) // Needed to meet certain amount of liquor collected
			return true;
		else if (spendLiquorRequired > 0 && UserData.current.GetGoalLiquorSpent(this) >= this.spendLiquorRequired) // Needed to spend liquor
			return true;
		else if (spendHashCoinsRequired > 0 && UserData.current.GetGoalHashCoinsSpent(this) >= this.spendHashCoinsRequired) // Needed to spend hash coins
			return true;
		else if (cardsCollectRequired > 0 && UserData.current.GetGoalCardsCollected(this) >= this.cardsCollectRequired) // Needed to meet certain amount of cards collected
			return true;
		else if (businessDataForLevelGoal != null && businessLevelToReach != 0) // Needed to meet certain business level
		{
			// A Business that is not built still counts here if its stored level is high enough,
			// unlike in GetRequiredAmount.
			Business b = UserData.current.GetBusinessFromBusinessData(businessDataForLevelGoal);
			if (b != null && b.level >= businessLevelToReach)
				return true;
		}
		else if (numberOfBusinessLevelToReach != 0)
		{
			int counter = 0;
			foreach (Business b in UserData.current.businesses)
				if (b.level >= businessLevelToReach) counter++;
			if (counter >= numberOfBusinessLevelToReach)
				return true;
		}
		else if (numberOfBusinessUpgradesRequired > 0 && UserData.current.GetGoalBusinessUpgradesCompleted(this) >= numberOfBusinessUpgradesRequired)
			return true;
		else if (characterToUpgrade != null && characterCardLevelToReach != 0 && characterToUpgrade.level >= characterCardLevelToReach) // Needed to meet certain character level
			return true;
		else if (numberOFCharactersToUpgrade != 0) // Needed to meet certain character level
		{
			int counter = 0;
			foreach (Character c in UserData.current.characters)
			{
				if (c.level >= characterCardLevelToReach)
				{
					counter++;
				}
			}
			// Example: with 5 characters at or above level 3 and _numberOFCharactersToUpgrade set
			// to 4, the count 5 is at least 4, so the goal can be claimed.
			if (counter >= numberOFCharactersToUpgrade)
				return true;
		}
		else if (businessToUpgrade != null && businessCardLevelToReach != 0) // Needed to meet certain business card level
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessToUpgrade);
			if (b != null && b.cardUpgradeLevel >= businessCardLevelToReach)
				return true;
		}
		else if (numberOFBusinessesToUpgrade != 0)
		{
			int counter = 0;
			foreach (Business b in UserData.current.businesses)
				if (b.cardUpgradeLevel >= businessCardLevelToReach) counter++;
			if (counter >= numberOFBusinessesToUpgrade)
				return true;
		}
		else if (numberOfCharacterUpgradesRequired > 0 && UserData.current.GetGoalCharacterUpgradesCompleted(this) >= numberOfCharacterUpgradesRequired)
			return true;
		else if (businessToCollect != null && numberOfCollect != 0) // Number of times you must collect from a business
		{
			Business b = UserData.current.GetBusinessFromBusinessData(businessToCollect);
			// The Business is used without a null check, so a business reference that resolves to
			// no player Business would throw here.
			if (b.numberOfCollect >= numberOfCollect)
				return true;
		}
		else if (businessToOwn != null) // Need to have business to own
		{
			foreach (Business b in UserData.current.businesses)
				if (b.businessData == businessToOwn && b.isBuilt)
					return true;
		}
		else if (businessToPurchaseAutoCollect != null)
		{
			// Returns as soon as one matching Business is purchased and has auto collect. If none
			// qualifies, the loop ends and the method reaches return false.
			foreach (Business b in UserData.current.businesses)
				if (b.businessData == businessToPurchaseAutoCollect && b.purchased && b.hasAutoCollect)
					return true;
		}
		else if (_customersToPurchase > 0 && UserData.current.GetGoalCustomersPurchased(this) >= _customersToPurchase) // Needed to meet certain number of purchased customers
			return true;
		else if (totalCustomersRequired > 0 && UserData.current.GetTotalCustomers() >= totalCustomersRequired) // Needed to meet certain number of customers across all businesses
			return true;
		else if (crateTypeToOpen != CrateType.None)
		{
			// A requirement of 0 crates makes any non-None crate type claimable at once, because
			// any count is at least 0.
			if (UserData.current.GetCrateTypeAmount(this, crateTypeToOpen) >= numberOfCratesToOpen)
				return true;
		}
		else if (numberOfTradesRequired > 0 && UserData.current.GetGoalTradesCompleted(this) >= numberOfTradesRequired) // Number of times you must trade
			return true;

		// Reached when no branch returned true, including when a nested check inside an entered
		// block failed.
		return false;
	}

	/// <summary>
	/// Gets whether the reward crate contains a character
	/// </summary>
	/// <returns></returns>
	public bool CrateContainsUnlockedCharacter()
	{
		return rewardCrate != null && rewardCrate.ContainsUnlockedCharacter();
	}

	/// <summary>
	/// Gets the unlocked character from a reward crate
	/// </summary>
	/// <returns></returns>
	public CharacterData GetUnlockedCharacterDataFromCrate()
	{
		// Returns null when no reward crate is set, so callers must handle a goal without a crate.
		return rewardCrate != null ? rewardCrate.GetUnlockedCharacterData() : null;
	}

	public bool IsCompletedViaCredit()
	{
		// Compares this asset by reference with the goal tracked in each of the three goal states,
		// checked in order easy, medium, hard. The first match decides the result, so an asset
		// tracked in two states uses the earlier one.
		if (UserData.current.easyGoalState.GetTrackedGoal() == this)
			return UserData.current.easyGoalState.completedViaCredit;
		if (UserData.current.mediumGoalState.GetTrackedGoal() == this)
			return UserData.current.mediumGoalState.completedViaCredit;
		if (UserData.current.hardGoalState.GetTrackedGoal() == this)
			return UserData.current.hardGoalState.completedViaCredit;
		return false;
	}

	/// <summary>
	/// Wraps the load in a TaskManager task and returns its Coroutine, so a caller can yield until
	/// the crate asset is loaded before reading rewardCrate.
	/// </summary>
	public Coroutine PreloadRewardCrate()
	{
		return TaskManager.CreateTask(PreloadRewardCrateCoroutine()).Start();
	}

	private IEnumerator PreloadRewardCrateCoroutine()
	{
		// With no asset path set, the coroutine ends at once and nothing is loaded.
		if (!String.IsNullOrEmpty(_rewardCrateAssetReference.path))
			yield return _rewardCrateAssetReference.LoadAsyncCoroutine(null);
	}

	public void UnloadRewardCrate()
	{
		// Releases the crate reference loaded by PreloadRewardCrate. Reading rewardCrate after
		// this depends on what the reference does once it is unloaded.
		_rewardCrateAssetReference.Unload();
	}
}
