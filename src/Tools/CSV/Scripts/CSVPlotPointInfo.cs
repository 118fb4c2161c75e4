/*
 * Moves plot point data between a PlotPointInfo asset and flat string fields for CSV import and
 * export. Import hands a dictionary of column values to the generic CSVUtility initializer. Export
 * first fills the fields from a PlotPointInfo, then GetCSVOutput passes this object to the generic
 * CSVUtility writer. Reward columns depend on the reward's runtime type: currency columns are
 * filled only for a CurrencyPlotPointReward, and modifier columns only for a BonusPlotPointReward.
 * Columns for any other reward kind keep whatever they already held.
 */
using System.Collections.Generic;
using SoltaVex.Services.Debugging;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;

public class CSVPlotPointInfo : CSVImportableObject, CSVExportableObject
{
    public string plot_point_name;      //PlotPointSequenceData name
    public string business_name;
    public string breakpoint_level;
    public string required_character;
    
    public string amount;                //from "CurrencyPlotPointReward"
    public string currency_type;         //from "CurrencyPlotPointReward"

    public string modified_variable;     //from "BonusPlotPointReward"
    public string modifier_equation;     //from "BonusPlotPointReward"
    public string modifier_display_type; //from "BonusPlotPointReward"
    public string modifier_description;  //from "BonusPlotPointReward"


    /// <summary>
    /// Always returns true. Any import failure is left to CSVUtility.
    /// </summary>
    public bool InitFromCSVEntry(Dictionary<string, string> entryDictionary)
    {
        CSVUtility.InitFromFieldDictionary<CSVPlotPointInfo>(entryDictionary, this);
        return true;
    }

    /// <summary>
    /// The basic fields are read without null checks, so a missing business, unlock action, plot
    /// point or character reference would throw here. Bonus-reward gaps instead log an error and
    /// make the result false, and any columns already filled are kept.
    /// </summary>
    public bool InitFromPlotPointInfo(PlotPointInfo ppInfo)
    {
        bool success = true;

        //trivial fields
        business_name = ppInfo.businessData.name;
        breakpoint_level = ppInfo.breakpointLevel.ToString();
        plot_point_name = ppInfo.plotPointUnlockAction.plotPointData.name;
        required_character = ppInfo.requiredCharacter.name;

        // The as casts yield null when the reward is another type, so that reward group's columns
        // are skipped rather than failing.
        CurrencyPlotPointReward currencyReward = ppInfo.plotPointUnlockAction.reward as CurrencyPlotPointReward;
        if (currencyReward != null)
        {
            amount = currencyReward.amount.ToString();
            currency_type = currencyReward.currencyType.ToString();
        }

        BonusPlotPointReward bonusReward = ppInfo.plotPointUnlockAction.reward as BonusPlotPointReward;
        if (bonusReward != null)
        {
            EconomyModifier economyModifier = bonusReward.modifier;
            if (economyModifier != null)
            {
                EconomyVariable modVariable = economyModifier.target;
                if (modVariable != null)
                {
                    modified_variable = modVariable.name;    //the target variable of this modifier
                }
                else
                {
                    Debug.LogError("Error while exporting [" + plot_point_name + "]: can't export economy variable");
                    success = false;
                }

                EconomyEquation modEquation = economyModifier.transformationEquation;
                if (modEquation != null)
                {
                    // Exports the equation's source text as it currently stands.
                    modifier_equation = modEquation.equation.currentEquationSource;  //the equation of this modifier
                }
                else
                {
                    Debug.LogError("Error while exporting [" + plot_point_name + "]: can't export economy equation");
                    success = false;
                }

                // Set even when the target or equation was missing, so a failed row still carries
                // its display type.
                modifier_display_type = economyModifier.displayType.ToString();  //the display type of this modifier
            }
            else
            {
                Debug.LogError("Error while exporting [" + plot_point_name + "]: can't export economy modifier");
                success = false;
            }
        }

        // False means at least one bonus-reward part could not be exported. The fields are still
        // filled as far as possible.
        return success;
    }

    public string GetCSVOutput()
    {
        string fields = CSVUtility.GetGenericCSVOutput<CSVPlotPointInfo>(this);
        return fields;
    }
}
