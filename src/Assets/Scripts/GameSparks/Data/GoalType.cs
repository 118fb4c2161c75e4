/// <summary>
/// Difficulty slot of a goal.
/// </summary>
public enum GoalType
{
    None,
    Easy,
    Medium,
    Hard
}
