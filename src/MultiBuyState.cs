/// <summary>
/// How many levels a business upgrade button buys at once. MultiBuyService cycles through the values in order.
/// </summary>
public enum MultiBuyState
{
    x1,
    Max
}
