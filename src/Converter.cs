using System;
using System.Globalization;

/// <summary>
/// Converts dates between the formats the ERP writes them in
/// </summary>
public class Converter
{
    /// <summary>
    /// Writes the date in the string in the format the second argument spells,
    /// where mm is the month, dd the day and yyyy the year (e.g. "mm/dd/yyyy")
    /// </summary>
    public string DateConverter_d_m_y(string date, string format)
    {
        // In .NET mm means minutes, so it becomes MM; invariant culture keeps / as separator.
        return Convert.ToDateTime(date).ToString(format.Replace("mm", "MM"), CultureInfo.InvariantCulture);
    }
}
