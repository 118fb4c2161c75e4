/*
 * Marks a modifier priority level whose rank is its one-based position in the owning economy's
 * priority list, or 0 when it is absent.
 */
using ProtoBuf;

using UnityEngine;

public class EconomyModifierPriority : ScriptableObject
{
	[SerializeField] private Economy _economy;

	public static EconomyModifierPriority Create(Economy e)
	{
		EconomyModifierPriority instance = ScriptableObject.CreateInstance<EconomyModifierPriority>();
		instance._economy = e;
		instance.hideFlags = HideFlags.HideInHierarchy;

		return instance;
	}    

	public int rank { get { return _economy.GetPriorityRank(this); } }
}
