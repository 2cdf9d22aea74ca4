/*
 * Converts lists and dates to and from the comma-separated strings that DailyMissionRegistry
 * stores in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DataHelper
{
    public static string IntArrayToString(List<int> arr)
    {
        // An empty list becomes an empty string, which StringToIntArray turns back into an empty
        // list.
        if (arr.Count == 0){
            return string.Empty;
        }
        
        return string.Join(",", Array.ConvertAll(arr.ToArray(), x => x.ToString()));
    }
    
    public static List<int> StringToIntArray(string str)
    {
        if (str.Length == 0){
            return new List<int>();
        }
        
        // int.Parse throws on any non-numeric piece.
        int[] intArray = Array.ConvertAll(str.Split(','), x => int.Parse(x));
        return new List<int>(intArray);
    }

    public static string StringArrayToString(List<string> arr)
    {
        if (arr.Count == 0)
        {
            return string.Empty;
        }

        return string.Join(",", Array.ConvertAll(arr.ToArray(), x => x.ToString()));
    }

    public static List<string> StringToStringArray(string str)
    {
        if (str.Length == 0)
        {
            return new List<string>();
        }

        // Items that contain commas come back split into extra entries.
        string[] strings = str.Split(',');
        return new List<string>(strings);
    }

    public static string DateToString(DateTime date)
    {
        // MinValue is stored as an empty string, so it reads back as DateTime.Now, not MinValue.
        if (date == DateTime.MinValue) {
            return string.Empty;
        }
        
        // Uses the current culture's format, as the parse in StringToDate does.
        return date.ToString();
    }
    
    public static DateTime StringToDate(string str)
    {
        if (str == null || str.Length == 0) {
            return DateTime.Now;
        }
        
        DateTime returnDate;
        // If parsing fails, returnDate stays default(DateTime), which is DateTime.MinValue.
        DateTime.TryParse(str, out returnDate);
        return returnDate;
    }
}
