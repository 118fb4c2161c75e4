/*
 * Holds boss tuning as a Unity asset and computes the player's tap damage. Both methods build the
 * same product, starting from 1, of the tap power multipliers of the current season's active
 * businesses and of every user character. GetPlayerTapPower feeds that product into the
 * playerTapDamage equation, while GetPlayerTapPowerMultiplier returns it as is. Both read
 * SeasonService.instance and UserData.current, so those must be set up first.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Chronos;

[CreateAssetMenu(menuName = "Settings/Boss")]
public class BossConfigurationData : ScriptableObject
{
	#region Properties
	/// <summary>
	/// Returns the serialized list itself, not a copy, so a caller that edits it changes the
	/// asset's data.
	/// </summary>
	public List<double> increaseBossFightTimeCosts 
	{
		get { return _increaseBossFightTimeCosts; }
	}

	public float increaseBossFightSeconds
	{
		get { return _increaseBossFightSeconds; }
	}
	#endregion

	#region Serialized Fields
	[Header("Boss Events Settings")]
	public int bossSpawningIntervalMin;
	public int bossSpawningIntervalMax;
	public EconomyModifier businessPayoutReduction;

	[Header("Finale Boss Settings")]
	[SerializeField] private List<double> _increaseBossFightTimeCosts;
	[SerializeField] private float _increaseBossFightSeconds;

	[Header("Shared")]
	[EconomyDisplay("playerTapDamage")]
	public EconomyEquation playerTapDamage;
	#endregion

	#region Public Methods
	/// <summary>
	/// For example, businesses with multipliers 2 and 1.5 and one character with 3 give 1 × 2 × 1.5
	/// × 3 = 9, which is passed as the equation's "multiplier" variable; with no businesses or
	/// characters the product stays 1.
	/// </summary>
	public double GetPlayerTapPower()
	{
		float player_tap_power_multiplier = 1f;

		for( int i = 0; i < SeasonService.instance.currentSeasonData.activeBusinesses.Count; i++ )
		{
			Business business = UserData.current.GetBusinessFromBusinessData( SeasonService.instance.currentSeasonData.activeBusinesses[ i ].businessData );
			// A business that the lookup returns as null is skipped and leaves the product
			// unchanged.
			if( business != null )
			{
				player_tap_power_multiplier *= business.tapPowerMultiplier;
			}
		}

		foreach( Character character in UserData.current.characters )
		{
			player_tap_power_multiplier *= character.GetTapPowerMultiplier();
		}

		return playerTapDamage.Evaluate( new Dictionary<string, double>
		{
			{ "multiplier", player_tap_power_multiplier }
		}, false );
    }

    /// <summary>
    /// Repeats the loops of GetPlayerTapPower, so a change to how the multiplier is built must be
    /// made in both methods.
    /// </summary>
    public double GetPlayerTapPowerMultiplier()
    {
        float player_tap_power_multiplier = 1f;

        for (int i = 0; i < SeasonService.instance.currentSeasonData.activeBusinesses.Count; i++)
        {
            Business business = UserData.current.GetBusinessFromBusinessData(SeasonService.instance.currentSeasonData.activeBusinesses[i].businessData);
            if (business != null)
            {
                player_tap_power_multiplier *= business.tapPowerMultiplier;
            }
        }

        foreach (Character character in UserData.current.characters)
        {
            player_tap_power_multiplier *= character.GetTapPowerMultiplier();
        }

        return player_tap_power_multiplier;
    }
    #endregion
}
