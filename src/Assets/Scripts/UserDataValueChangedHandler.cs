namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Raised by <see cref="UserData"/> when one of its values (cash, product, hash coins, liquors) changes;
    /// <paramref name="value"/> is the new value.
    /// </summary>
    public delegate void UserDataValueChangedHandler<T>(UserData user, T value);
}
