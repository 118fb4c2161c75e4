/// <summary>
/// A dialog that opens a crate.
/// </summary>
public interface ICrateDialog : IDialog
{
}
