using SoltaVex;
using SoltaVex.ThirdParty.LitJson;

using System;
using UnityEngine;

public abstract class Credit
{
  protected string _source;

  /// <summary>
  /// Initializes the credit with jsonData in a concrete class specific manner.
  /// </summary>
  /// <param name="jsonData">The credit specific data associated with this reward.</param>
  protected abstract void Initialize(JsonData jsonData);

  /// <summary>
  /// Gives the credit to the specified user data.
  /// </summary>
  /// <param name="userData">The user data to which the credit will be applied.</param>
  public abstract void Give(UserData userData);

  /// <summary>
  /// Gets the display sprite of the credit given by this credit.
  /// </summary>
  /// <returns>The icon of the credit's reward to be displayed in the credit dialog.</returns>
  public abstract Sprite GetCreditIcon();

  /// <summary>
  /// Gets the display text of the credit given by this credit
  /// </summary>
  /// <returns>The string and quantity of the credit to be displayed in the credit dialog.</returns>
  public abstract string GetCreditText();

  /// <summary>
  /// Constructs a subclassed credit from the provided type and initializes it with the specified data.
  /// </summary>
  /// <param name="creditType">The type of the credit to be created.</param>
  /// <param name="jsonData">The data to be passed to the credit for initialization.</param>
  /// <returns>The created credit.</returns>
  public static Credit Create(Type creditType, JsonData jsonData, JsonData sourceData)
  {
    Credit credit = Activator.CreateInstance(creditType) as Credit;
    credit._source = (string)sourceData;
    credit.Initialize(jsonData);

    return credit;
  }

  /// <summary>
  /// Gets whether this credit can be given to a user.
  /// </summary>
  /// <value>Is true if the credit is applicable to the user otherwise is false.</value>
  public abstract bool isValid { get; }

  /// <summary>
  /// Gets the source of the credit.
  /// </summary>
  /// <value>The source of the credit.</value>
  public string source
  {
    get { return _source; }
  }
}
