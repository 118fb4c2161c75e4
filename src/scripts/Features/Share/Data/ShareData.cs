/*
 * Share content that renders to text. QuoteShareData writes the quote, a dash, the character's
 * display name and a fixed suffix.
 */
using UnityEngine;

public abstract class ShareData
{
	public abstract string GetText();
}

public class QuoteShareData : ShareData
{
	public CharacterData character = null;
	public string quote = null;

	public QuoteShareData(CharacterData character, string quote)
	{
		this.character = character;
		this.quote = quote;
	}

	public override string GetText()
	{
		return string.Format("{0} - {1}, RalleTo Game", quote, character.displayName);
	}
}
