/*
 * Fills the offerwall-complete dialog from incoming credits, using only valid hashcoin credits
 * from the expected offerwall source. If several credits match, the last one sets the text.
 */
using UnityEngine;
using SoltaVex.AWS;
using TMPro;

public class OfferwallCompleteDialog : BaseCreditDialog
{
	[SerializeField]
	TextMeshProUGUI _titleText;
	[SerializeField]
	TextMeshProUGUI _contentText;

	public override void Show(System.Collections.Generic.IEnumerable<Credit> credits, string message)
	{
		foreach (Credit credit in credits)
		{
			if (credit.isValid && credit.source == "trialPay")
			{
				HashCoinsCredit hashcoinsCredit = credit as HashCoinsCredit;
				if (hashcoinsCredit != null)
				{
					_titleText.text = DataManager.instance.uiLocalizationSettings.offerwallCompleteDialogTitle;
					string content = DataManager.instance.uiLocalizationSettings.offerwallCompleteDialogContentFormat;
					string currencyString = string.Empty;
					// Amounts above 1 take the plural currency name and anything else takes the
					// singular one; the format receives the amount as {0} and the name as {1}.
					if(hashcoinsCredit.amount > 1)
					{
						currencyString = DataManager.instance.uiLocalizationSettings.hashcoinsName;
					}
					else
					{
						currencyString = DataManager.instance.uiLocalizationSettings.hashcoinsNameSingular;
					}
					_contentText.text = string.Format(content, hashcoinsCredit.amount, currencyString);
				}
			}
		}
	}
}
