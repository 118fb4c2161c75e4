namespace SoltaVex.Core
{
	/// <summary>
	/// Marks a ScriptableObject that owns hidden sub-assets stored inside its own asset
	/// (a RawhideEquation and its expression tree, an EconomyEquation, an UnlockAction...).
	/// </summary>
	public interface ISubAssetManager
	{
	}
}
