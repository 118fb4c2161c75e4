/*
 * Abstract base for credit dialogs. CreditService calls Show with the credits and a message.
 */
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

public abstract class BaseCreditDialog : DialogBase
{
    #region Public Functions

    public abstract void Show(IEnumerable<Credit> credits, string message);

    #endregion
}
