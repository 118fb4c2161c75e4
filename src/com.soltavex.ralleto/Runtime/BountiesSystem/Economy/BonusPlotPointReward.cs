using SoltaVex.Core;
using UnityEngine;

/// <summary>
/// This class define a reward type for a bonus action which trigger a plot point when user complete it.
/// </summary>
[CreateAssetMenu]
public class BonusPlotPointReward : PlotPointReward, ISubAssetManager
{
    [SerializeField]
    private EconomyModifier _modifier;

    [SerializeField]
    private string _modifierDescription;

    public EconomyModifier modifier
    {
        get
        {
            return _modifier;
        }
    }

    public string modifierDescription
    {
        get
        {
            return _modifierDescription;
        }
    }

    /// <summary>
    /// Perform the action and activate the modifier.
    /// </summary>
    public override void Perform()
    {
		if (_modifier)
		{
			_modifier.Activate(null);
		}
    }

    /// <summary>
    /// Deactivate the modifier
    /// </summary>
    public override void Undo()
    {
        if (_modifier)
        {
            _modifier.Deactivate();
        }
    }

    public override string ToString()
    {
        return _modifierDescription;
    }
}
