/*
 * Holds the settings for one kind of crate as a Unity asset: a weighted list of possible items, a
 * cash range, a reward count and a guaranteed rarity. GetCrateContents filters the entries against
 * the current user's state, then draws items one at a time without replacement through the
 * weighted picker GetCrateItemData, doing the guaranteed-rarity draws first. The remaining public
 * methods read the same _contents list to answer display queries: characters or businesses sorted
 * by descending weight, and upper bounds on reward quantities. Most methods also consult
 * UserData.current, and several read Singleton<DataManager>.instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex;
using SoltaVex.Services.Debugging;
using SoltaVex.Services.Localization;
using Debug = SoltaVex.Services.Debugging.Debug;

/// <summary>
/// One weighted entry in a crate; an entry whose weight is null is left out of both the weight
/// total and the walk in GetCrateItemData, so it can never be drawn.
/// </summary>
[System.Serializable]
public class WeightedCrateContents
{
	[SerializeField][EconomyDisplay("weight")]
	private EconomyEquation _weight;
	public EconomyEquation weight {get { return _weight; }}
	
	[SerializeField]
	private CrateItemDataBase _item;
	public CrateItemDataBase item {get { return _item; }}
}

[CreateAssetMenu(menuName = "SoltaVex/CrateData")]
public class CrateData : ScriptableObject, ICardDisplayData
{
	[SerializeField]
	private LocalizableString _displayName;
	public string displayName { get { return _displayName.GetLocalized(); } }

	[SerializeField]
	private CrateType _crateType;
	public CrateType crateType { get { return _crateType; } }

	/// <summary>
	/// Source list for every query and draw; GetCrateContents works on a filtered copy, so this
	/// list itself is not changed by drawing.
	/// </summary>
	[SerializeField]
	private List<WeightedCrateContents> _contents;
	public List<WeightedCrateContents> contents {get { return _contents; }}
	[SerializeField][EconomyDisplay("crateMinimumCashReward")]
	private EconomyEquation _minimumCashReward;
	public EconomyEquation minimumCashReward { get { return _minimumCashReward; } }
	[SerializeField][EconomyDisplay("crateMaximumCashReward")]
	private EconomyEquation _maximumCashReward;
	public EconomyEquation maximumCashReward { get { return _maximumCashReward; } }

	/// <summary>
	/// Number of draws GetCrateContents attempts, and the cap on how many per-entry maxima
	/// GetMaxLiquor and GetMaxCards add up.
	/// </summary>
	[SerializeField]
	private int _numberOfRewards;
	public int numberOfRewards { get { return _numberOfRewards; } }
	[SerializeField]
	private ItemRarity _guaranteedRarity;
	public ItemRarity guaranteedRarity { get { return _guaranteedRarity; } }

	/// <summary>
	/// The first this-many draws are restricted to items of _guaranteedRarity or better.
	/// </summary>
	[SerializeField]
	private int _numberOfGuaranteedRarityRewards;
	public int numberOfGuaranteedRarityRewards { get { return _numberOfGuaranteedRarityRewards; } }

	[SerializeField]
	private CrateDialog.ChestArt _chestArt;
	public CrateDialog.ChestArt chestArt { get { return _chestArt; } }

	[SerializeField]
	private bool _showSwagScreenOnCharacterUnlocked;
	public bool showSwagScreenOnCharacterUnlocked { get { return _showSwagScreenOnCharacterUnlocked; } }

	/// <summary>
	/// Returns a uniform value between the evaluated minimum and maximum. Example: min 100, max
	/// 500, Random.value 0.25 gives 0.25 * 400 + 100 = 200. It returns 0 when either equation is
	/// null or the maximum evaluates to 0.
	/// </summary>
	public double GenerateCashReward()
	{
		if (_minimumCashReward == null || _maximumCashReward == null || _maximumCashReward.Evaluate() == 0)
		{
			return 0;
		}
		
		return (Random.value * (_maximumCashReward.Evaluate() - _minimumCashReward.Evaluate())) + _minimumCashReward.Evaluate();
	}

	public List<CrateItemDataBase> GetCrateContents()
	{
		List<CrateItemDataBase> generatedContents = new List<CrateItemDataBase>();

		// First creates a list out of each item with a weight > 0.
		// Removes any items that are invalid for this crate, such as ones that
		// will give a player cards they can't carry.
		List<WeightedCrateContents> weightedContents = new List<WeightedCrateContents>();
		WeightedCrateContents weightedItem;
		// Works on a copy, so the filtering and the later Remove calls leave the serialized list
		// untouched.
		List<WeightedCrateContents> contents = _contents.ToList();
		for (int i = 0; i < contents.Count; i++)
		{
			// An entry is kept only if its type-specific check passes; entries of any type that
			// matches none of these branches are dropped.
			if (IsValidCardCrateItemData(contents[i].item))
			{
				weightedContents.Add(contents[i]);
			}
			else if (IsValidCharacterCrateItemData(contents[i].item))
			{
				weightedContents.Add(contents[i]);
			}
			else if (IsValidRandomCharacterCrateItemData(contents[i].item))
			{
				weightedContents.Add(contents[i]);
			}
			else if (IsValidRandomCardCrateItemData(contents[i].item))
			{
				weightedContents.Add(contents[i]);
			}
			else if(contents[i].item.GetCrateContentType() == CrateContentType.Cash || 
				 	contents[i].item.GetCrateContentType() == CrateContentType.HashCoins ||
				 	contents[i].item.GetCrateContentType() == CrateContentType.Liquors )
			{
				weightedContents.Add(contents[i]);
			}
		}

		// Too few valid entries is only an error when the crate cannot pay cash instead; in that
		// case the method returns an empty list.
		if (weightedContents.Count < _numberOfRewards)
		{
			// Since the crate can award cash if its rewards run out,
			// see if this crate has the ability to award cash above 0.
			if (maximumCashReward == null || maximumCashReward.Evaluate() <= 0)
			{
				// Crate does not award cash, log error and return an empty list of items.
				Debug.LogError("Not enough items in the crate contents. Should have at least " + _numberOfRewards);
				return new List<CrateItemDataBase>();
			}
		}

		// Holds the one character item picked, if any, so that it is appended after all other
		// items in the result.
		CrateItemDataBase itemToAdd = null;
		for (int i = 0; i < _numberOfRewards; i++)
		{
			// Once every entry has been drawn, the crate yields fewer than _numberOfRewards items
			// rather than repeating entries.
			if (weightedContents.Count == 0)
			{
				// This crate will end up offering less items than the required
				// amount since we've run out of items to award.
				break;
			}

			// Draws with index below the guaranteed count use the rarity-filtered picker; with a
			// count of 2 and 4 rewards, draws 0 and 1 are filtered and draws 2 and 3 are not.
			if (_numberOfGuaranteedRarityRewards > 0 &&
				i < _numberOfGuaranteedRarityRewards)
			{
				weightedItem = GetCrateItemDataOfRarity(weightedContents, _guaranteedRarity);

				if (weightedItem != null) // Found an item of the right rarity
				{
					// Removing the drawn entry makes every later draw exclude it, so no entry is
					// picked twice.
					weightedContents.Remove(weightedItem);

					// Remove all character crates from our list
					CharacterCrateItemData characterItemData = weightedItem.item as CharacterCrateItemData;
					if (characterItemData != null)
					{
						// After a character or random-character pick, every remaining character
						// entry is removed, so at most one character item can reach the result and
						// itemToAdd is never overwritten.
						weightedContents = RemoveAllCharactersInList(weightedContents);
						itemToAdd = weightedItem.item;
					}
					else
					{
						RandomCharacterCrateItemData randomItemData = weightedItem.item as RandomCharacterCrateItemData;
						if (randomItemData != null)
						{
							weightedContents = RemoveAllCharactersInList(weightedContents);
							itemToAdd = weightedItem.item;
						}
						else
						{
							generatedContents.Add(weightedItem.item);
						}
					}
				}
				else
				{
					// Failing a guaranteed draw discards every item drawn so far and returns an
					// empty list.
					Debug.LogError("No item of guaranteed rarity \"" + _guaranteedRarity.ToString() + "\" or better exists in the crate contents.");
					return new List<CrateItemDataBase>();
				}
			}
			else
			{
				// Ordinary weighted draw over whatever entries remain.
				weightedItem = GetCrateItemData(weightedContents);

				if (weightedItem != null)
				{
					weightedContents.Remove(weightedItem);

					// Remove all character crates from our list
					CharacterCrateItemData characterItemData = weightedItem.item as CharacterCrateItemData;
					if (characterItemData != null)
					{
						weightedContents = RemoveAllCharactersInList(weightedContents);
						itemToAdd = weightedItem.item;
					}
					else
					{
						RandomCharacterCrateItemData randomItemData = weightedItem.item as RandomCharacterCrateItemData;
						if (randomItemData != null)
						{
							weightedContents = RemoveAllCharactersInList(weightedContents);
							itemToAdd = weightedItem.item;
						}
						else
						{
							generatedContents.Add(weightedItem.item);
						}
					}
				}
				else
				{
					// Reached when the picker returns null, which happens when every remaining
					// entry has a null weight; the items already drawn are discarded.
					Debug.LogError("No items exist in the crate contents.");
					return new List<CrateItemDataBase>();
				}
			}
		}

		if (null != itemToAdd)
		{
			generatedContents.Add(itemToAdd);
		}
		
		return generatedContents;
	}

	/// <summary>
	/// Lists characters from character entries that the user has already unlocked, paired with the
	/// entry weight (0 when the weight is null), heaviest first. Entries with zero weight are still
	/// included.
	/// </summary>
	public IList<KeyValuePair<CharacterData, double>> GetSpecificCharacterCards()
	{
		List<KeyValuePair<CharacterData, double>> items = new List<KeyValuePair<CharacterData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			var characterCrateItemData = content.item as CharacterCrateItemData;
			if (characterCrateItemData != null)
			{
				if (UserData.current.IsCharacterUnlocked(characterCrateItemData.characterData))
				{
					double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
					items.Add(new KeyValuePair<CharacterData, double>(characterCrateItemData.characterData, weightValue));
				}
			}
		}
		
		// Sorting b against a gives descending weight; List.Sort is not stable, so the order of
		// equal weights is not fixed.
		items.Sort((KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}

	/// <summary>
	/// For each card entry, scans every business to find those whose upgrade card is that card,
	/// whose rarity equals the argument, and which the user has unlocked. The cost grows with
	/// entries times businesses.
	/// </summary>
	public IList<KeyValuePair<BusinessData, double>> GetSpecificBusinessCardsByRarity(ItemRarity rarity)
	{
		List<KeyValuePair<BusinessData, double>> items = new List<KeyValuePair<BusinessData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			var cardCrateItemData = content.item as CardCrateItemData;
			if (cardCrateItemData != null)
			{
				foreach (var businessData in Singleton<DataManager>.instance.allBusinessDatas)
				{
					var upgradeCardData = businessData.upgradeCardData;
					if (cardCrateItemData.card == upgradeCardData && businessData.businessRarity == rarity)
					{
						if (UserData.current.IsBusinessUnlocked(businessData))
						{
							double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
							items.Add(new KeyValuePair<BusinessData, double>(businessData, weightValue));
						}
					}
				}
			}
		}	
		items.Sort((KeyValuePair<BusinessData, double> a, KeyValuePair<BusinessData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}

	/// <summary>
	/// Same matching as GetSpecificBusinessCardsByRarity, without the rarity filter.
	/// </summary>
	public IList<KeyValuePair<BusinessData, double>> GetSpecificBusinessCards()
	{
		List<KeyValuePair<BusinessData, double>> items = new List<KeyValuePair<BusinessData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			var cardCrateItemData = content.item as CardCrateItemData;
			if (cardCrateItemData != null)
			{
				foreach (var businessData in Singleton<DataManager>.instance.allBusinessDatas)
				{
					var upgradeCardData = businessData.upgradeCardData;
					if (cardCrateItemData.card == upgradeCardData)
					{
						if (UserData.current.IsBusinessUnlocked(businessData))
						{
							double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
							items.Add(new KeyValuePair<BusinessData, double>(businessData, weightValue));
						}
					}
				}
			}
		}	
		items.Sort((KeyValuePair<BusinessData, double> a, KeyValuePair<BusinessData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}

	/// <summary>
	/// Sums the per-item maxima of all card and random card entries, whatever their weight, and is
	/// not limited by _numberOfRewards.
	/// </summary>
	public double GetMaximumCardRewardCount()
	{
		return GetMaximumItemRewardCount<CardCrateItemData>() + GetMaximumItemRewardCount<RandomCardCrateItemData>();
	}

	public double GetMaximumLiquorRewardCount()
	{
		return GetMaximumItemRewardCount<LiquorsCrateItemData>();
	}

	/// <summary>
	/// Upper bound on liquor from one crate: each liquor entry with positive weight contributes its
	/// rounded maximum, and only the largest numberOfRewards of these are added, because draws
	/// never repeat an entry. Example: maxima 3.4, 5.6 and 2 round to 3, 6 and 2; with 2 rewards
	/// the result is 6 + 3 = 9.
	/// </summary>
	public int GetMaxLiquor()
	{
		int totalMax = 0;
		
		CrateItemDataBase testCrate;
		List<int> maxesForLiquor = new List<int>();
		
		if(contents != null)
		{
			for( int i = 0; i < contents.Count; i++)
			{
				if(null != contents[i].weight && contents[i].weight.Evaluate() > 0)
				{
					testCrate = contents[i].item;

					if(testCrate.GetCrateContentType() == CrateContentType.Liquors)
					{
						// Adding 0.5 before the int cast rounds non-negative values to the nearest
						// whole number, with halves rounding up.
						maxesForLiquor.Add((int)(testCrate.GetMaxRewardQuantity() + 0.5));
					}
				}
			}

			if(maxesForLiquor.Count > 1)
			{
				// Descending sort, so the first arrayRange elements are the largest maxima.
				maxesForLiquor.Sort((a, b) => b.CompareTo(a));
			}

			// Clamped to numberOfRewards so the sum never counts more entries than a crate can
			// draw.
			int arrayRange = maxesForLiquor.Count;
			if(arrayRange > numberOfRewards )
				arrayRange = numberOfRewards;
			for(int i = 0; i < arrayRange; i++)
			{
				totalMax += maxesForLiquor[i];
			}
		}

		return totalMax;
	}
	
	/// <summary>
	/// Same bound as GetMaxLiquor, counted over entries whose content type is Card.
	/// </summary>
	public int GetMaxCards()
	{
		int totalMax = 0;
		
		CrateItemDataBase testCrate;
		List<int> maxesForCards = new List<int>();
		
		if(contents != null)
		{
			for( int i = 0; i < contents.Count; i++)
			{
				if(null != contents[i].weight && contents[i].weight.Evaluate() > 0)
				{
					testCrate = contents[i].item;
					
					if(testCrate.GetCrateContentType() == CrateContentType.Card)
					{
						maxesForCards.Add((int)(testCrate.GetMaxRewardQuantity() + 0.5));
					}
				}
			}
			
			if(maxesForCards.Count > 1)
			{
				maxesForCards.Sort((a, b) => b.CompareTo(a));
			}
			
			int arrayRange = maxesForCards.Count;
			if(arrayRange > numberOfRewards )
				arrayRange = numberOfRewards;
			for(int i = 0; i < arrayRange; i++)
			{
				totalMax += maxesForCards[i];
			}
		}
		
		return totalMax;
	}

	public double GetMaximumHashCoinRewardCount()
	{
		return GetMaximumItemRewardCount<HashCoinsCrateItemData>();
	}

	/// <summary>
	/// Adds GetMaxRewardQuantity for every entry whose item is a T, ignoring weights and
	/// _numberOfRewards; null items fail the type test and are skipped.
	/// </summary>
	public double GetMaximumItemRewardCount<T>() where T : CrateItemDataBase
	{
		List<CrateItemDataBase> valuedItemData = _contents.ConvertAll((weightedContent) => weightedContent.item).FindAll((item) => item is T);
		double rewardCount = 0;
		foreach (CrateItemDataBase item in valuedItemData)
		{
			rewardCount += item.GetMaxRewardQuantity();
		}
		return rewardCount;
	}

	/// <summary>
	/// Characters from character entries that the user has not unlocked yet, ordered by descending
	/// entry weight, with the weights dropped from the result.
	/// </summary>
	public IList<CharacterData> GetSortedCharacterUnlocks()
	{
		List<KeyValuePair<CharacterData, double>> items = new List<KeyValuePair<CharacterData, double>>();

		foreach (WeightedCrateContents content in _contents)
		{
			CharacterCrateItemData characterCrateItemData = content.item as CharacterCrateItemData;
			if (characterCrateItemData != null)
			{
				if (!UserData.current.IsCharacterUnlocked(characterCrateItemData.characterData))
				{
					double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
					items.Add(new KeyValuePair<CharacterData, double>(characterCrateItemData.characterData, weightValue));
				}
			}
		}

		items.Sort((KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items.ConvertAll((kvp) => kvp.Key);
	}
	
	/// <summary>
	/// Same as GetSortedCharacterUnlocks, keeping only characters whose rarity equals the argument
	/// exactly.
	/// </summary>
	public IList<CharacterData> GetCharacterUnlocksByRarity(ItemRarity rarity)
	{
		List<KeyValuePair<CharacterData, double>> items = new List<KeyValuePair<CharacterData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			CharacterCrateItemData characterCrateItemData = content.item as CharacterCrateItemData;
			if (characterCrateItemData != null)
			{
				CharacterData characterData = characterCrateItemData.characterData;
				ItemRarity itemRarity = characterData.characterRarity;
				if (itemRarity == rarity)
				{
					if (!UserData.current.IsCharacterUnlocked(characterCrateItemData.characterData))
					{
						double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
						items.Add(new KeyValuePair<CharacterData, double>(characterCrateItemData.characterData, weightValue));
					}
				}
			}
		}
		
		items.Sort((KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items.ConvertAll((kvp) => kvp.Key);
	}
	
	/// <summary>
	/// Collects the still-locked characters that each random character entry offers for the rarity,
	/// each paired with that entry's weight; zero or null weights are skipped. A character offered
	/// by several entries appears once per entry.
	/// </summary>
	public IList<KeyValuePair<CharacterData, double>> GetRandomCharacterUnlocksByRarity(ItemRarity rarity)
	{
		List<KeyValuePair<CharacterData, double>> items = new List<KeyValuePair<CharacterData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			RandomCharacterCrateItemData randomCrateItemData = content.item as RandomCharacterCrateItemData;
			if (randomCrateItemData != null)
			{
				IList<CharacterData> availableChardacters = randomCrateItemData.GetAvailableUnlocks(rarity);
				for (int i = 0; i < availableChardacters.Count; ++i)
				{
					if (!UserData.current.IsCharacterUnlocked(availableChardacters[i]))
					{
						double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
						if (weightValue > 0)
						{
							items.Add(new KeyValuePair<CharacterData, double>(availableChardacters[i], weightValue));
						}
					}
				}
			}
		}
		
		items.Sort((KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}
	
	/// <summary>
	/// Mirror of GetRandomCharacterUnlocksByRarity for characters the user has already unlocked.
	/// </summary>
	public IList<KeyValuePair<CharacterData, double>> GetRandomCharacterCardsByRarity(ItemRarity rarity)
	{
		List<KeyValuePair<CharacterData, double>> items = new List<KeyValuePair<CharacterData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			RandomCharacterCrateItemData randomCrateItemData = content.item as RandomCharacterCrateItemData;
			if (randomCrateItemData != null)
			{
				IList<CharacterData> availableCharacterCards = randomCrateItemData.GetAvailableCards(rarity);
				for (int i = 0; i < availableCharacterCards.Count; ++i)
				{
					if (UserData.current.IsCharacterUnlocked(availableCharacterCards[i]))
					{
						double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
						if (weightValue > 0)
						{
							items.Add(new KeyValuePair<CharacterData, double>(availableCharacterCards[i], weightValue));
						}
					}
				}
			}
		}
		
		items.Sort((KeyValuePair<CharacterData, double> a, KeyValuePair<CharacterData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}

	/// <summary>
	/// Businesses that each random card entry offers for the rarity, keeping only those the user
	/// has unlocked and entries with positive weight, heaviest first.
	/// </summary>
	public IList<KeyValuePair<BusinessData, double>> GetRandomBusinessByRarity(ItemRarity rarity)
	{
		List<KeyValuePair<BusinessData, double>> items = new List<KeyValuePair<BusinessData, double>>();
		
		foreach (WeightedCrateContents content in _contents)
		{
			RandomCardCrateItemData randomCrateItemData = content.item as RandomCardCrateItemData;
			if (randomCrateItemData != null)
			{
				var availableBusinesses = randomCrateItemData.GetAvailableBusinessCards(rarity);
				for (int i = 0; i < availableBusinesses.Count; ++i)
				{
					if (UserData.current.IsBusinessUnlocked(availableBusinesses.ElementAt(i).Key))
					{
						double weightValue = (content.weight != null) ? content.weight.Evaluate() : 0.0;
						if (weightValue > 0)
						{
							items.Add(new KeyValuePair<BusinessData, double>(availableBusinesses.ElementAt(i).Key, weightValue));
						}
					}
				}
			}
		}
		
		items.Sort((KeyValuePair<BusinessData, double> a, KeyValuePair<BusinessData, double> b) => { return b.Value.CompareTo(a.Value); });
		return items;
	}

	/// <summary>
	/// True when some entry with positive weight is a character entry whose character the user has
	/// not unlocked.
	/// </summary>
	public bool ContainsUnlockedCharacter()
	{
		foreach (WeightedCrateContents content in _contents)
		{
			if (content.weight != null && content.weight.Evaluate() > 0)
			{
				CharacterCrateItemData characterCrateItemData = content.item as CharacterCrateItemData;
				if (characterCrateItemData != null && !UserData.current.IsCharacterUnlocked(characterCrateItemData.characterData))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same test as ContainsUnlockedCharacter and returns the first matching character in
	/// list order, or null when none matches.
	/// </summary>
	public CharacterData GetUnlockedCharacterData()
	{
		foreach (WeightedCrateContents content in _contents)
		{
			if (content.weight != null && content.weight.Evaluate() > 0)
			{
				CharacterCrateItemData characterCrateItemData = content.item as CharacterCrateItemData;
				if (characterCrateItemData != null && !UserData.current.IsCharacterUnlocked(characterCrateItemData.characterData))
				{
					return characterCrateItemData.characterData;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Removes character and random character entries in place and returns the same list instance,
	/// so the caller's reassignment keeps referring to one list.
	/// </summary>
	private List<WeightedCrateContents> RemoveAllCharactersInList(List<WeightedCrateContents> temp)
	{
		temp.RemoveAll(w =>
		{
			// Check if we have an unlockable crate.
			var characterItemData = w.item as CharacterCrateItemData;
			if (characterItemData != null)
			{
				return true;
			}
			
			// Check if we have a random character crate.
			var randomCharacterItemData = w.item as RandomCharacterCrateItemData;
			if (randomCharacterItemData != null)
			{
				return true;
			}
			
			return false;
		});
		
		return temp;
	}

	/// <summary>
	/// Only card entries can pass; a card passes only when UserData.current.CanAwardCard accepts
	/// it.
	/// </summary>
	private bool IsValidCardCrateItemData(CrateItemDataBase item)
	{
		// Check if we have a card crate.
		var cardItemData = item as CardCrateItemData;
		if (cardItemData != null)
		{
			// Check to see if this Player is unable to carry this card.
			// This means it's either special and they don't have it or
			// it's a character card and they don't have the character unlocked.
			return UserData.current.CanAwardCard(cardItemData.card);
		}
		return false;
	}
	
	/// <summary>
	/// Only character entries can pass, and only when UserData.current.CanUnlockCharacter accepts
	/// their character.
	/// </summary>
	private bool IsValidCharacterCrateItemData(CrateItemDataBase item)
	{
		// Check if we have a character unlockable crate.
		var characterItemData = item as CharacterCrateItemData;
		if (characterItemData != null)
		{
			// We only want to allow character crate content if the player has not unlocked the character already.
			// AND the player can unlock the character (i.e. they have unlocked the upgrade card)
			if (UserData.current.CanUnlockCharacter(characterItemData.characterData))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Valid when at least one character in the full data set can be unlocked by the user and has
	/// exactly the entry's rarity; it returns on the first such match.
	/// </summary>
	private bool IsValidRandomCharacterCrateItemData(CrateItemDataBase item)
	{
		var characterItemData = item as RandomCharacterCrateItemData;
		if (characterItemData != null)
		{
			List<CharacterData> allCharacters = Singleton<DataManager>.instance.allCharacterDatas.ToList();
			for (int i = 0; i < allCharacters.Count; i++)
			{
				if (UserData.current.CanUnlockCharacter(allCharacters[i]))
				{
					if (allCharacters[i].characterRarity == characterItemData.GetRarity())
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Valid when character cards are enabled and some user character has exactly the item's
	/// rarity, or when business cards are enabled and some unlocked user business has that rarity.
	/// </summary>
	private bool IsValidRandomCardCrateItemData(CrateItemDataBase item)
	{
		RandomCardCrateItemData randomCardData = item as RandomCardCrateItemData;
		if (randomCardData != null)
		{
			if (randomCardData.includeCharacterCards)
			{
				List<Character> allCharacters = UserData.current.characters.ToList();
				for (int i = 0; i < allCharacters.Count; i++)
				{
					if (allCharacters[i].characterData.characterRarity == item.GetRarity())
					{
						//if there is a card that this randomcard could be that has the same rarity
						return true;
					}
				}
			}

			if (randomCardData.includeBusinessCards)
			{
				List<Business> allBusinesses= UserData.current.businesses.ToList();
				for (int i = 0; i < allBusinesses.Count; i++)
				{
					if (UserData.current.IsBusinessUnlocked(allBusinesses[i]) && allBusinesses[i].businessData.businessRarity == item.GetRarity())
					{
						//if there is a card that this randomcard could be that has the same rarity
						return true;
					}
				}
			}
		}
		return false;
	}

	/* This is the same as a greater than or equal. Assuming the list is sorted properly by rarity */
	private WeightedCrateContents GetCrateItemDataOfRarity(List<WeightedCrateContents> list, ItemRarity rarity)
	{
		// Create new list that matches the requested rarity.
		List<WeightedCrateContents> listOfEqual = list.Cast<WeightedCrateContents>().Where((weightedItem) => weightedItem.item.IsRarityEqualOrBetter(rarity)).ToList();

		// Keeps only entries whose item reports the rarity as equal or better, then draws among
		// them; it returns null when none qualify.
		return GetCrateItemData(listOfEqual);
	}
	
	private WeightedCrateContents GetCrateItemDataOfType(List<WeightedCrateContents> list, CrateContentType type)
	{
		// Create new list that matches the requested type.
		List<WeightedCrateContents> listOfType = list.Cast<WeightedCrateContents>().Where((weightedItem) => weightedItem.item.GetCrateContentType() == type).ToList();
		
		// Keeps only entries of the given content type, then draws among them through the same
		// weighted picker.
		return GetCrateItemData(listOfType);
	}

	/// <summary>
	/// Roulette-wheel pick: a random point in the summed weight is matched against running totals.
	/// Example: weights 2, 5 and 3 sum to 10; Random.value 0.45 gives dice 4.5, the running totals
	/// are 2 and then 7, so the second entry is returned.
	/// </summary>
	private WeightedCrateContents GetCrateItemData(List<WeightedCrateContents> list)
	{
		// Calculate the max range of values we can use so our "dice" (as defined by a value from 0 to 1)
		// can accomodate ratios that don't add up to 100 percent.
		double totalRange = list.Cast<WeightedCrateContents>().Where((weightedItem) => weightedItem.weight != null).Select((weightedItem) => weightedItem.weight.Evaluate()).Sum();
		// Scaling Random.value by the total means the weights need not add up to 1 or 100.
		double dice = Random.value * totalRange;
		double currentRange = 0;

		for (int i = 0; i < list.Count; i++)
		{
			if(list[i].weight == null)
				continue;
			if (null != list[i].weight)
			{
				// Check to see if value falls within this item, accounting for last item's range.
				currentRange += list[i].weight.Evaluate();
				// With >=, a dice of 0 returns the first non-null entry even when its weight is 0.
				if (currentRange >= dice)
				{
					return list[i];
				}
			}
		}
		
		// Reached for an empty list, or when every weight is null, because totalRange is then 0
		// and no entry is counted.
		return null;
	}
}
