namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Raised by <see cref="UserData"/> when the display offset of a currency changes by <paramref name="amount"/>
    /// (an offset is added, or cleared with the negated amount).
    /// </summary>
    public delegate void UserCurrencyOffsetChangedHandler<T>(UserData user, UserData.Currency currencyType, T amount);
}
