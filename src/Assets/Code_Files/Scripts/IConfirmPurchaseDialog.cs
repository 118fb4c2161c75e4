using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog that asks the player to confirm a purchase with its buy button.
/// </summary>
public interface IConfirmPurchaseDialog
{
	Button buyButton { get; }
	GameObject buyButtonObject { get; }

	/// <summary>
	/// What is being bought.
	/// </summary>
	object data { get; }

	/// <summary>
	/// Whether this dialog is buying the given data.
	/// </summary>
	bool CompareData(object data);
}
