/*
 * Unlock action that activates its configured EconomyModifier on Perform, passing null, and
 * deactivates it on Undo. Both do nothing when no modifier is set. ToString shows "(none)" in that
 * case.
 */
using UnityEngine;

public class GiveModifierUnlockAction : UnlockAction
{
	[SerializeField]
	private EconomyModifier _modifier;
    public EconomyModifier modifier { get { return _modifier; } }

	public override void Perform()
	{
		if (_modifier != null)
			_modifier.Activate(null);
	}

	public override void Undo()
	{
        if (_modifier != null)
            _modifier.Deactivate();
	}

	public override string ToString()
	{
		return string.Format("Give Modifier: " + (_modifier == null ? "(none)" : _modifier.ToString()));
	}
}
