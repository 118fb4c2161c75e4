/*
 * Kinds of GSError the generic store builds: a failed load, or tampered save data.
 */
namespace SoltaVex.GenericStore
{
    public enum GSErrorType
    {
        LoadFailed,
        SaveTampered
    }
}
