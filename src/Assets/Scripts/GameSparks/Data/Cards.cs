/*
 * Keeps a player's card counts as a stored list of CardCollection entries, one per card id string
 * taken from CardType.ToString(). AddCards and RemoveCards find an entry by a linear scan, change
 * its amount, optionally send a Mentor currency event and raise onCardsChanged. GetCardAmount
 * reads a count back, and Reset empties the list. Only adding raises the cardsCollected counters
 * of the three goal states on UserData.current.
 */
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;
using System.Collections.Generic;
using System;

public class Cards : GSObject
{
	public Cards()
	{
	}

	public Cards(UserData userData)
	{

	}

	/// <summary>
	/// Raised after each add and after each remove that finds its card; Reset does not raise it.
	/// </summary>
	public event Action onCardsChanged = null;

	private List<CardCollection> _collection
	{
		get { return GetListProperty<CardCollection>("collection"); }
	}

	/// <summary>
	/// Merges into the matching entry when there is one, and otherwise appends a new entry. For
	/// example, with card X at 3, AddCards(X, 2) leaves 5 and adds 2 to each goal counter. The
	/// early return keeps the append below from running for a matched card.
	/// </summary>
	public void AddCards(CardType card, int amount, bool sendMentorEvent, string source = "", string subsource = "", string itemType = "", string itemName = "", int itemAmount = 0)
	{
		ELRIRACurrencyEvent elriraCurrencyEvent = new ELRIRACurrencyEvent();

		List<CardCollection> collection = _collection;
		for (int i = 0; i < collection.Count; i++)
		{
			if (collection[i].cardId == card.ToString())
			{
				if (sendMentorEvent)
				{
					// The card's owner is looked up as a business first, with a character as the
					// fallback, before the event is filled.
					IUpgradeable upgradeable = UserData.current.GetBusinessForCardType(card);

					if(upgradeable == null)
					{
						upgradeable = UserData.current.GetCharacterForCardType(card);
					}

					elriraCurrencyEvent.AddCardsIn(amount, source, subsource, upgradeable, itemName, itemAmount);
					Mentor.Instance.SendEvent(elriraCurrencyEvent);
				}
				_collection[i].amount += amount;
                UserData.current.easyGoalState.cardsCollected += amount;
                UserData.current.mediumGoalState.cardsCollected += amount;
                UserData.current.hardGoalState.cardsCollected += amount;
				if (onCardsChanged != null)
					onCardsChanged();
				return;
			}
		}
		if (sendMentorEvent)
		{
			IUpgradeable upgradeable = UserData.current.GetBusinessForCardType(card);

			if (upgradeable == null)
			{
				upgradeable = UserData.current.GetCharacterForCardType(card);
			}

			elriraCurrencyEvent.AddCardsIn(amount, source, subsource, upgradeable, itemName, itemAmount);
			Mentor.Instance.SendEvent(elriraCurrencyEvent);
		}
		AddItemToListProperty(new CardCollection(card.ToString(), amount), "collection");
		UserData.current.easyGoalState.cardsCollected += amount;
		UserData.current.mediumGoalState.cardsCollected += amount;
		UserData.current.hardGoalState.cardsCollected += amount;
		if (onCardsChanged != null)
			onCardsChanged();
	}

	/// <summary>
	/// Only touches an existing entry: with no match, nothing changes, no event is sent and
	/// onCardsChanged is not raised. Goal counters are not lowered.
	/// </summary>
	public void RemoveCards(CardType card, int amount, bool sendMentorEvent, string source = "", string subsource = "", string itemType = "", string itemName = "", int itemAmount = 0)
	{
		List<CardCollection> collection = _collection;
		for (int i = 0; i < collection.Count; i++)
		{
			if (collection[i].cardId == card.ToString())
			{
				if (sendMentorEvent)
				{
					IUpgradeable upgradeable = UserData.current.GetBusinessForCardType(card);

					if (upgradeable == null)
					{
						upgradeable = UserData.current.GetCharacterForCardType(card);
					}

					ELRIRACurrencyEvent elriraCurrencyEvent = new ELRIRACurrencyEvent();
					elriraCurrencyEvent.AddCardsOut(amount, source, subsource, upgradeable, itemName, itemAmount);
					Mentor.Instance.SendEvent(elriraCurrencyEvent);
				}
				_collection[i].amount -= amount;
				if (onCardsChanged != null)
					onCardsChanged();
				return;
			}
		}
	}

	public void Reset()
	{
		ClearListProperty("collection");
	}

    /// <summary>
    /// Returns the first matching entry's amount, or 0 when the card was never added.
    /// </summary>
    public int GetCardAmount(CardType card)
    {
        foreach (CardCollection cardCollection in _collection)
        {
            if (cardCollection.cardId == card.ToString())
            {
                return cardCollection.amount;
            }
        }

        return 0;
    }
}
