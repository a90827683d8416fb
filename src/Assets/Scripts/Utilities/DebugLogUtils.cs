/*
 * Formats lists for log output, one zero-based numbered item per line after a leading newline; the
 * three overloads differ only in element type.
 */
using System.Collections.Generic;
using UnityEngine;


public class DebugLogUtils
{
    /// <summary>
    /// Example: [a, b] gives "\n0) a\n1) b\n", and an empty list gives just "\n".
    /// </summary>
    public static string ListToItemizedString(List<string> list)
    {
        string output = "\n";
        for (int i = 0; i < list.Count; i++)
        {
            output += string.Format("{0}) {1}\n", i, list[i]);
        }
        return output;
    }

    public static string ListToItemizedString(List<float> list)
    {
        string output = "\n";
        for (int i = 0; i < list.Count; i++)
        {
            output += string.Format("{0}) {1}\n", i, list[i]);
        }
        return output;
    }

    public static string ListToItemizedString(List<int> list)
    {
        string output = "\n";
        for (int i = 0; i < list.Count; i++)
        {
            output += string.Format("{0}) {1}\n", i, list[i]);
        }
        return output;
    }
}
