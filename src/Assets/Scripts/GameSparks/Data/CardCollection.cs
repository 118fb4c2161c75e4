/*
 * Holds one stored card tally: a card id string paired with an integer amount, both kept as
 * properties of the GSObject base.
 */
using SoltaVex.GenericStore;

public class CardCollection : GSObject
{
	public CardCollection()
	{
	}

	public CardCollection(string cardId, int amount)
	{
		this.cardId = cardId;
		this.amount = amount;
	}

	public string cardId
	{
		get { return GetProperty<string>("cardId"); }
		set { SetProperty(value, "cardId"); }
	}

	public int amount
	{
		get { return GetProperty<int>(0, "amount"); }
		set { SetProperty(value, "amount"); }
	}
}
