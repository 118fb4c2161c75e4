using SoltaVex;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class GoalCredit : Credit
{
  /// <summary>
  /// Gets the goal type that will be effected with this credit.
  /// </summary>
  /// <value>The goal type to be affected.</value>
  public GoalType goalType
  {
    get; private set;
  }

  /// <summary>
  /// Gets the goal index that will be affected with this credit.
  /// </summary>
  /// <value>The level index of the goal that will be affected.</value>
  public int? goalIndex
  {
    get; private set;
  }
  
  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain a string to specify the type of the goal, and a number to specify the level.</param>
  protected override void Initialize(JsonData jsonData)
  {
    Debug.LogFormat("Initializing goal credit:\n{0}", jsonData.ToJson());
    string goalString = (string)jsonData["type"];
    try
    {
      goalType = (GoalType)System.Enum.Parse(typeof(GoalType), goalString);
    }
    catch
    {
    }

    goalIndex = (int)jsonData["level"];
  }

  /// <summary>
  /// Gives the goal specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the goal to.</param>
  public override void Give(UserData userData)
  {
    GoalTargetData goalData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);

    if (userData.easyGoalState.GetTrackedGoal() == goalData)
    {
      userData.easyGoalState.CompleteViaCredit();
    }
    else if (userData.mediumGoalState.GetTrackedGoal() == goalData)
    {
      userData.mediumGoalState.CompleteViaCredit();
    }
    else if (userData.hardGoalState.GetTrackedGoal() == goalData)
    {
      userData.hardGoalState.CompleteViaCredit();
    }

    ScreenManager.instance.mapScreen.goalDisplay.UpdateHud();
  }

  /// <summary>
  /// Gets the display sprite of the goal reward given by this credit.
  /// </summary>
  /// <returns>The goal icon to display in the credit dialog representing the reward.</returns>
  public override Sprite GetCreditIcon()
  {
    GoalTargetData goalData = SeasonService.instance.GetGoalTargetData(goalType, goalIndex.Value);
    if (goalData != null)
    {
      return goalData.GetGoalIcon(false);
    }

    return null;
  }

  /// <summary>
  /// Gets the display text of the goal reward given by this credit.
  /// </summary>
  /// <returns>The string format of the credit in the form of "Complete {0} Goal"</returns>
  public override string GetCreditText()
  {
    return UILocalizationSettings.main.creditDialogGoalText.FormatLocalized(goalType);
  }

  /// <summary>
  /// Gets whether this goal credit will apply to the user data.
  /// </summary>
  /// <value>Is true if a valid goal type is provided and the goal has not already been completed otherwise is false.</value>
  public override bool isValid
  {
    get { return goalType != GoalType.None && goalIndex.HasValue && !GoalService.instance.IsGoalCompleted(goalType, goalIndex.Value); }
  }
}
