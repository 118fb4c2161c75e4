/*
 * Maps one CSV row for a business breakpoint. The public string fields are named after the CSV
 * columns, and CSVUtility uses those names to fill the fields or write them out. Importing copies
 * the row as it is, while exporting flattens a breakpoint's first unlock action into modifier
 * columns.
 */
using System.Collections.Generic;
using SoltaVex.Services.Debugging;
using SoltaVex.RalleTo.Features.SceneSpotLight;

public class BreakpointFromCSV : CSVImportableObject, CSVExportableObject
{
    public string business_name;
    public string level;
    public string name;
    public string modified_variable;
    public string modifier_equation;
    public string modifier_display_type;

    /// <summary>
    /// Always reports success. Any column checks are left to CSVUtility.
    /// </summary>
    public bool InitFromCSVEntry(Dictionary<string, string> entryDictionary)
    {
        CSVUtility.InitFromFieldDictionary(entryDictionary, this);
        
        return true;
    }

    /// <summary>
    /// Only the first unlock action is exported, and it must be a GiveModifierUnlockAction. A
    /// breakpoint with no actions returns true with only the name and level filled in.
    /// </summary>
    public bool InitFromBreakpoint(string bizName, BusinessData.Breakpoint breakpoint)
    {
        bool didCreateSuccessfully = true;
        business_name = bizName;
        level = breakpoint.level.ToString();

        if (breakpoint.unlockActionsList.Count > 0)
        {
            UnlockAction unlockAction = breakpoint.unlockActionsList[0];

            if (unlockAction is GiveModifierUnlockAction giveModifierUnlockAction)
            {
                EconomyModifier economyModifier = giveModifierUnlockAction.modifier;

                // A missing target or equation logs an error and marks the export as failed, but
                // the other columns are still filled in.
                if (economyModifier != null)
                {
                    EconomyVariable variable = economyModifier.target;

                    if (variable != null)
                    {
                        modified_variable = variable.name;
                    }
                    else
                    {
                        Debug.LogError("Error while exporting [Breakpoint level: " + breakpoint.level.ToString() + "]: can't export economy variable");
                        didCreateSuccessfully = false;
                    }

                    EconomyEquation equation = economyModifier.transformationEquation;

                    if (equation != null)
                    {
                        modifier_equation = equation.equation.currentEquationSource;
                    }
                    else
                    {
                        Debug.LogError("Error while exporting [Breakpoint level: " + breakpoint.level.ToString() + "]: can't export economy equation");
                        didCreateSuccessfully = false;
                    }

                    // The display type is written by its enum name.
                    modifier_display_type = economyModifier.displayType.ToString();
                }
                else
                {
                    Debug.LogError("Error while exporting [Breakpoint level: " + breakpoint.level.ToString() + "]: can't export economy modifier");
                    didCreateSuccessfully = false;
                }
            }
            else
            {
                Debug.LogError("Error while exporting [Breakpoint level: " + breakpoint.level.ToString() + "]: unsupported type of UnlockAction");
                didCreateSuccessfully = false;
            }
        }

        return didCreateSuccessfully;
    }

    public string GetCSVOutput()
    {
        string result = CSVUtility.GetGenericCSVOutput(this);
        return result;
    }
}
