/*
 * Serializable group of four multipliers (payout, speed, discount and tap power), set in the
 * inspector and exposed as read-only properties. Every one defaults to 0. The class only stores
 * these values and applies none of them itself.
 */
using System;
using UnityEngine;

/// <summary>
/// Stores an upgrade perk that's associate with a upgradable
/// </summary>
[Serializable]
public class UpgradePerk
{
    [SerializeField]
    private float _payoutMultiplier = 0f;
    public float payoutMultiplier
    {
        get
        {
            return _payoutMultiplier;
        }
    }

    [SerializeField]
    private float _speedMultiplier = 0f;
    public float speedMultiplier
    {
        get
        {
            return _speedMultiplier;
        }
    }

    [SerializeField]
    private float _discountMultiplier = 0f;
    public float discountMultiplier
    {
        get
        {
            return _discountMultiplier;
        }
    }

    [SerializeField]
    private float _tapPowerMultiplier = 0f;
    public float tapPowerMultiplier
    {
        get
        {
            return _tapPowerMultiplier;
        }
    }
}
