/// <summary>
/// A component told before and after the dim screen duplicates the object it sits on.
/// </summary>
public interface IDuplicationListener
{
    void OnBeforeDuplicate();
    void OnAfterDuplicate();
}
