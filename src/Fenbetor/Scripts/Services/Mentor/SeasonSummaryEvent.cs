/*
 * Takes a snapshot of user progress when it is constructed, for an analytics event named
 * "seasonSummary". The hash coin and liquor balances are converted with Convert.ToInt32. Four
 * strings are built by joining "name,value" pairs with "|": levels and owned-card counts for
 * purchased businesses and for all characters. Business strings are passed to FormatString with a
 * limit of 500 and character strings with a limit of 2000. AddEventData then writes all six values
 * after the base data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using SoltaVex.AppUtility;

public class SeasonSummaryEvent : ELRIRAMentorEvent
{
	private int _hashcoinsBalance;
	private int _liquorBalance;
	
	private string _businessLevels;
	private string _characterLevels;
	
	private string _businessCards;
	private string _characterCards;
	
	private const int BUSINESSES_SIZE = 500;
	private const int CHARACTERS_SIZE = 2000;
	
	public SeasonSummaryEvent(UserData userData)
	: base("seasonSummary")
	{
		// The businesses are copied into a new list before filtering, and only businesses whose
		// purchased flag is set are kept.
		List<Business> purchasedBusinesses =
			new List<Business>(userData.businesses).FindAll(delegate(Business business) { return business.purchased; });
		// No filter is applied here, so every character is included.
		List<Character> purchasedCharacters = new List<Character>(userData.characters);
		
		_hashcoinsBalance = Convert.ToInt32(userData.hashCoins);
		_liquorBalance = Convert.ToInt32(userData.liquors);
		
		_businessLevels = FormatString(GetStringData(purchasedBusinesses, GetBusinessLevelData), BUSINESSES_SIZE);
		_characterLevels = FormatString(GetStringData(purchasedCharacters, GetCharacterLevelData), CHARACTERS_SIZE);
		
		_businessCards = FormatString(GetStringData(purchasedBusinesses, GetBusinessCardData), BUSINESSES_SIZE);
		_characterCards = FormatString(GetStringData(purchasedCharacters, GetCharacterCardData), CHARACTERS_SIZE);
    }
	
	public override void AddEventData(Hashtable data)
	{
		base.AddEventData(data);
		
		data["hashcoinsBalance"] = _hashcoinsBalance;
		data["liquorBalance"] = _liquorBalance;
		
		data["businessLevels"] = _businessLevels;
		data["characterLevels"] = _characterLevels;
		data["businessCards"] = _businessCards;
		data["characterCards"] = _characterCards;
	}
	
	private string GetBusinessLevelData(Business business)
	{
		return business.dataName + "," + business.GetUpgradeLevel();
	}
	
	private string GetCharacterLevelData(Character character)
	{
		return character.characterDataName + "," + character.GetUpgradeLevel();
	}
	
	private string GetBusinessCardData(Business business)
	{
		return business.dataName + "," + business.GetNumberOfOwnedCards();
	}
	
	private string GetCharacterCardData(Character character)
	{
		return character.characterDataName + "," + character.GetNumberOfOwnedCards();
	}
	
	/// <summary>
	/// Joins one entry per object with "|" and no trailing separator. For example, two entries
	/// "A,3" and "B,1" give "A,3|B,1", and an empty list gives "".
	/// </summary>
	private string GetStringData<T>(List<T> objects, Func<T, string> getObjectData)
	{
		StringBuilder objectsDataString = new StringBuilder();
		
		for (int index = 0; index < objects.Count; index++)
		{
			T obj = objects[index];
			objectsDataString.Append(getObjectData(obj));
			
			if (index < objects.Count - 1)
				objectsDataString.Append("|");
		}
		
		return objectsDataString.ToString();
	}
	
}
