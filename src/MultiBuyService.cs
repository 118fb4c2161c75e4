/*
 * Keeps the player's bulk-buy mode and prices business level-ups for it. Next cycles the mode,
 * then UpdateText refreshes the label and OnMultiBuyStateChanged tells listeners; Initialize does
 * the same for the starting mode. GetCost passes the current mode to GetMultipleLevelUpCost, which
 * prices either one level or the most levels the cash covers, as found by FindMax, capped at the
 * next breakpoint. All pricing goes through GetLevelUpTotalCost and its static cost cache.
 */
using SoltaVex;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps track of local user's multi buy state.
/// </summary>
public class MultiBuyService : ServiceBase
{
    private static MultiBuyService _instance;

    private MultiBuyState _multiBuyState;

    public static MultiBuyService instance
    {
        get
        {
            // Falls back to a scene search when no instance is stored yet, and keeps the result
            // for later calls.
            _instance = (_instance != null) ? _instance : FindObjectOfType<MultiBuyService>();

            return _instance;
        }
    }

    #region Events

    /// <summary>
    /// Delegate to hook into for when MulitBuy state changes.
    /// </summary>
    public event Action OnMultiBuyStateChanged;

    #endregion

    #region Properties

    /// <summary>
    /// Player's current multibuy state text in string format.
    /// </summary>
    public string MultiBuyText { get; private set; }

    /// <summary>
    /// Player's current multibuy state.
    /// </summary>
    public MultiBuyState multiBuyState
    {
        get { return _multiBuyState; }
    }

    #endregion

    #region State Control

    /// <summary>
    /// Initializes Service.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        UpdateText();

        //Trigger Delegate  
        if (OnMultiBuyStateChanged != null)
        {
            OnMultiBuyStateChanged();
        }
    }

    /// <summary>
    /// Cycles through the multi buy states, wrapping back to the first.
    /// </summary>
    public void Next()
    {
        MultiBuyState[] potentialStates = (MultiBuyState[])Enum.GetValues(typeof(MultiBuyState));

        // The enum value is used as an index into the value list, so states must be numbered from
        // 0 with no gaps; the last index wraps to 0.
        int nextEnumIndex = (int)_multiBuyState;

        if (nextEnumIndex == (potentialStates.Length - 1))
        {
            nextEnumIndex = 0;
        }
        else
        {
            ++nextEnumIndex;
        }

        _multiBuyState = (MultiBuyState)nextEnumIndex;

        UpdateText();

        //Trigger Delegate  
        if (OnMultiBuyStateChanged != null)
        {
            OnMultiBuyStateChanged();
        }
    }

    public double GetCost(Business business, ref int quantity)
    {
        return GetMultipleLevelUpCost(_multiBuyState, business, ref quantity);

    }

    /// <summary>
    /// Only x1 and Max set a label; any other state keeps the previous text.
    /// </summary>
    public void UpdateText()
    {
        switch (_multiBuyState)
        {
            case MultiBuyState.x1:
                MultiBuyText = "x1";
                break;
            case MultiBuyState.Max:
                MultiBuyText = "MAX";
                break;
        }
    }
    /// <summary>
    /// Maps a business economy ID to target level and rounded-up cost; this class never removes
    /// entries, so each price is computed once.
    /// </summary>
    private static Dictionary<int, Dictionary<int, double>> _cachedLevelUpPricesPerBusiness = new Dictionary<int, Dictionary<int, double>>();

    /// <summary>
    /// Sets quantity to the number of levels bought and returns their total cost; any other mode
    /// returns 0 and leaves quantity as passed.
    /// </summary>
    public static double GetMultipleLevelUpCost(MultiBuyState multiBuyMode, Business business, ref int quantity)
    {
        if (multiBuyMode == MultiBuyState.x1)
        {
            quantity = 1;
            return GetLevelUpTotalCost(business);
        }
        else if (multiBuyMode == MultiBuyState.Max)
        {
            var breakPointDistance = business.nextBreakpointLevel - business.level;

            var totalCost = FindMax(business, ref quantity);

            // FindMax leaves quantity untouched when one level is already unaffordable, so a zero
            // here becomes one level at its single cost.
            if (quantity == 0)
            {
                quantity = 1;
                return GetLevelUpTotalCost(business, quantity);
            }
            else
            {
                // At level 20 with breakpoint 25 and 8 affordable levels, quantity becomes 5 and
                // levels 21 to 25 are priced; a negative distance means no cap, and a distance of
                // 0 gives quantity 0 and cost 0.
                if (breakPointDistance >= 0 && quantity > breakPointDistance)
                {
                    quantity = breakPointDistance;
                    return GetLevelUpTotalCost(business, breakPointDistance);
                }
                return totalCost;
            }
        }

        return 0;
    }

    /// <summary>
    /// Adds the costs of levels level+1 onward, e.g. at level 10 with 3 it sums levels 11, 12 and
    /// 13, each rounded up and cached.
    /// </summary>
    private static double GetLevelUpTotalCost(Business business, int numberOfTimes = 1)
    {
        if (numberOfTimes <= 0)
        {
            return 0;
        }

        Dictionary<int, double> cachedLevelUpPrices;

        if (!_cachedLevelUpPricesPerBusiness.TryGetValue(business.GetEconomyID(), out cachedLevelUpPrices))
        {
            cachedLevelUpPrices = new Dictionary<int, double>();
            _cachedLevelUpPricesPerBusiness.Add(business.GetEconomyID(), cachedLevelUpPrices);
        }

        double total = 0;
        int refLevel = business.level + 1;

        for (var i = 0; i < numberOfTimes; i++)
        {
            double cost;

            if (!cachedLevelUpPrices.TryGetValue(refLevel, out cost))
            {
                cost = Math.Ceiling(business.GetLevelUpgradeCost(refLevel, 0));
                cachedLevelUpPrices.Add(refLevel, cost);
            }

            total += cost;
            refLevel++;
        }

        return total;
    }

    /// <summary>
    /// Writes the largest affordable level count to quantity and returns its cost; if one level
    /// already exceeds cash it returns that cost and leaves quantity alone.
    /// </summary>
    private static double FindMax(Business business, ref int quantity)
    {
        double userCash = UserData.current.cash;
        double totalCost = GetLevelUpTotalCost(business);

        if (userCash < totalCost)
        {
            return totalCost;
        }

        //determine an initial range that the binary search will go between
        int low = 1, high = 100;
        // High grows while affordable and shrinks by half the gap while not, until the bounds are
        // adjacent or high hits int.MaxValue. If cash covers exactly 130 levels, high runs 100,
        // 298, 199, 150, 125, 175, 150, 138, 132, 129 and on until low is 130 and high 131.
        while ((high - low) > 1 && high < int.MaxValue)
        {
            totalCost = GetLevelUpTotalCost(business, high);

            if (userCash < totalCost) //too high, split the difference between low and high and set that as the new high
            {
                high -= ((high - low) / 2);
            }
            else //may be enough; set old high as low, and set high as a bigger number
            {
                int increaseRange = (high - low) * 2;
                low = high;
                double possibleNewHigh = (double)high + increaseRange;
                if(possibleNewHigh < Int32.MaxValue)
                    high += increaseRange;
                else
                    high = Int32.MaxValue;
            }
        }

        // High may be unaffordable when the loop ends; low is always a count seen affordable, so
        // it is the fallback.
        totalCost = GetLevelUpTotalCost(business, high);
        if (userCash >= totalCost)
        {
            quantity = high;
            return totalCost;
        }
        else
        {
            quantity = low;
            return GetLevelUpTotalCost(business, low);
        }
    }

    #endregion
}
