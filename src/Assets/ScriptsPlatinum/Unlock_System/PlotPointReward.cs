using UnityEngine;

// + Adding rewards is optional for designers, so empty implementations are provided
//   so subclasses don't HAVE to define Perform()/Undo().
public abstract class PlotPointReward : ScriptableObject
{
    /// <summary>
    /// A reward that overrides only Perform gets a no-op Undo.
    /// </summary>
    public virtual void Perform()
    {
        // Empty implementation
    }

    public virtual void Undo()
    {
        // Empty implementation
    }
}
