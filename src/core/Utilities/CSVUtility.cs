using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Linq;
using SoltaVex.Services.Debugging;

/// <summary>
/// Reads CSV files into objects through reflection and writes them back out.
/// </summary>
public static class CSVUtility
{

    // Parse the given CSV file into a List of objects of type T
    // CSVImportableObject implements how the data is parsed into the type T
    public static List<T> ImportFromCSV<T>(string path) where T : CSVImportableObject, new()
    {
        List<T> objects = new List<T>();
        List<Dictionary<string, string>> parsedData = LoadFromCSVFile(path);


        foreach (Dictionary<string, string> entryDictionary in parsedData)
        {
            T nextObject = new T();
            // Rows for which InitFromCSVEntry returns false are dropped silently.
            if (nextObject.InitFromCSVEntry(entryDictionary))
            {
                objects.Add(nextObject);
            }
        }

        return objects;
    }

    // takes in a CSV file and parses it into a List<Dictionary<string, string>>
    // each entry in the returned List corresponds to an entry in the passed in CSV file
    // each key in the dictionary corresponds to the headers of the passed in CSV file
    // and each value is the value of that key for that particular CSV entry (row)
    private static List<Dictionary<string, string>> LoadFromCSVFile(string path)
    {
        // An empty file has no header line, so lines[0] throws. The header is split on every
        // comma, so header names cannot hold quoted commas.
        string[] lines = File.ReadAllLines(path);
        string[] keys = lines[0].Split(',');
        List<Dictionary<string, string>> dicts = new List<Dictionary<string, string>>();

        IEnumerable<string> csvEntries = lines.Skip(1);

        int lineCount = 1;

        foreach (string entry in csvEntries)
        {
            // A blank line splits into one empty value, so it is skipped with a warning unless the
            // file has a single column.
            string[] v = SplitCSV(entry);

            // Ensure the line has the correct number of entries
            if (v.Length == keys.Length)
            {
                // Ignore lines with '#' in column one
                if (!v[0].Trim().StartsWith("#"))
                {
                    // ToDictionary throws when two header names are the same after unescaping.
                    dicts.Add(
                        Enumerable
                            .Range(0, v.Length)
                            .Select(index => index)
                            .ToDictionary(x => UnescapeCSV(keys[x]), x => UnescapeCSV(v[x]))
                    );
                }
            }
            else
            {
                Debug.LogWarning("LoadFromCSVFile: line " + lineCount + " contains " + v.Length + " values. Expected " + keys.Length);
            }
            ++lineCount;
        }
        return dicts;
    }

    /// <summary>
    /// The header comes from T's fields and properties, while each row comes from GetCSVOutput, so
    /// the two must list columns in the same order. An existing file is overwritten.
    /// </summary>
    public static void ExportToCSVFile<T>(string filename, List<T> objects) where T : CSVExportableObject
    {
        List<string> csvLines = new List<string>();

        //add the first line as the header
        string csvHeader = GetGenericCSVHeader<T>();
        csvLines.Add(csvHeader);

        foreach (T row in objects)
        {
            csvLines.Add(row.GetCSVOutput());
        }

        File.WriteAllLines(filename, csvLines.ToArray());
    }

    // Assigns the entries of the dictionary to the public fields of the same name (if present)
    public static void InitFromFieldDictionary<T> (Dictionary<string, string> entryDictionary, T obj)
    {
        // build the field dictionary info
        FieldInfo[] fields = typeof(T).GetFields();
                
        foreach ( var field in fields )
        {

            string lookupValue;

            if ( entryDictionary.TryGetValue(field.Name, out lookupValue) )
            {
                // Enum.Parse throws on an unknown name. Convert.ChangeType uses the current
                // culture, so decimal separators depend on the locale.
                field.SetValue(obj, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, lookupValue) : Convert.ChangeType(lookupValue, field.FieldType));
            }
        }
    }

    // Builds a CSV header line from the names of the public fields and properties of the type
    // The disadvantage is that you are tied to the current order of the fields/properties of the type
    public static string GetGenericCSVHeader<T> ()
    {
        string headerOutput = string.Empty;
        int outputCounter = 0;

        // build the field dictionary info
        FieldInfo[] fields = typeof(T).GetFields();

        // Fields come before properties. GetGenericCSVOutput walks them in the same way, so header
        // and values line up for the same T.
        foreach (var field in fields)
        {
            if (outputCounter == 0)
            {
                headerOutput += field.Name;
            }
            else
            {
                headerOutput += ("," + field.Name);
            }
            outputCounter += 1;
        }

        // build the property dictionary info
        PropertyInfo[] properties = typeof(T).GetProperties();

        foreach (var property in properties)
        {
            if (outputCounter == 0)
            {
                headerOutput += property.Name;
            }
            else
            {
                headerOutput += ("," + property.Name);
            }
            outputCounter += 1;
        }

        return headerOutput;

    }

    // This takes an object and turns the values of its public fields and properties into a CSV output
    // The advantages of this are that its generic and you do not have to set proper CSV output or header output
    // The disadvantage is that you are tied to the current order of the fields/properties from the object that was passed in
    // Additionally, this serialization does not check for the threat of invalid outputs of commas or quotes, so this should only
    // be valid for outputting internal state maintained in the game
    public static string GetGenericCSVOutput<T> (T obj)
    {
        string outputValues = string.Empty;
        int outputCounter = 0;

        // build the field dictionary info
        FieldInfo[] fields = typeof(T).GetFields();

        foreach (var field in fields)
        {
            if (outputCounter == 0)
            {
                // A null value appends nothing, leaving an empty column.
                outputValues += field.GetValue(obj);
            }
            else
            {
                outputValues += ("," + field.GetValue(obj));
            }
            outputCounter += 1;
        }

        // build the property dictionary info
        PropertyInfo[] properties = typeof(T).GetProperties();

        foreach (var property in properties)
        {
            if (outputCounter == 0)
            {
                outputValues += property.GetValue(obj, null);
            }
            else
            {
                outputValues += ("," + property.GetValue(obj, null));
            }
            outputCounter += 1;
        }

        return outputValues;
    }

    // split a CSV file up so that each header entry is mapped to a column
    // read more: http://answers.unity3d.com/questions/1029411/csv-comma-seperated-value-best-practices-unity3d.html
    private static string[] SplitCSV(string text)
    {
        List<string> result = new List<string>();
        string currentWord = string.Empty;
        bool inQuote = false;

        foreach (char c in text)
        {
            // Quotes are kept in the value for UnescapeCSV to strip. A doubled quote toggles
            // twice, so it stays inside the field. For example, a,"b,c",d gives a, "b,c" and d.
            if (c == '"')
            {
                // start or end a quote
                inQuote = !inQuote;
                currentWord += c;
            }
            else if (c == ',' && !inQuote)
            {
                // comma, push the word
                result.Add(currentWord);
                // reset for next word
                currentWord = string.Empty;
            }
            else
            {
                // add the character to the current word
                currentWord += c;
            }
        }
        // The last value is always added, so a trailing comma yields a final empty value.
        result.Add(currentWord);
        return result.ToArray();
    }

    // Handling internal features of a CSV, this removes characters that may be CSV specific representations
    // of information
    private static string UnescapeCSV(string csv)
    {
        // unquote the string if it started and ended with a quote
        if (csv.StartsWith("\"") && csv.EndsWith("\""))
        {
            csv = csv.Substring(1, csv.Length - 2);
        }
        // undo quote escaping
        csv = csv.Replace("\"\"", "\"");
        return csv;
    }

    // Handling internal features of a CSV, this appends characters that may be CSV specific representations
    // of information
    private static string EscapeCSV(string raw)
    {
        // double all quotes
        raw = raw.Replace("\"", "\"\"");
        // wrap the whole string in quotes
        raw = "\"" + raw + "\"";
        return raw;
    }
}
