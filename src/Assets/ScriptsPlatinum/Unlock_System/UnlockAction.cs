/*
 * Abstract asset base for unlock effects. Subclasses implement Perform and Undo, and can override
 * the empty sub-asset hooks. Create builds an instance of a given subtype.
 */
using UnityEngine;
using SoltaVex.Core;

public abstract class UnlockAction : ScriptableObject, ISubAssetManager
{
    public static UnlockAction Create(System.Type t, object owner)
    {
       // The as cast yields null when the created instance is not an UnlockAction.
       return CreateInstance(t) as UnlockAction;
    }

    public abstract void Perform();
	public abstract void Undo ();

	//ISubAssetManager
	public virtual void AddManagedSubAssets()
    {
        
    }

	//ISubAssetManager
	public virtual void RemoveManagedSubAssets()
	{

	}
}
