/*
 * Shared helpers: FormatTimeSpan writes a duration as unit parts, and MailAddressValidation checks
 * only the shape of an email address.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class Utility
{
    /// <summary>Timestamps count milliseconds from here.</summary>
    public static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    static readonly Regex MailAddress = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static string FormatTimeSpan(TimeSpan span, TimeSpanFormat format = TimeSpanFormat.Full)
    {
        // Negative spans, e.g. from a timestamp ahead of the clock, show as 0s.
        if (span < TimeSpan.Zero)
        {
            span = TimeSpan.Zero;
        }
        var parts = new List<string>();
        if (span.Days > 0) parts.Add(span.Days + "d");
        if (span.Hours > 0) parts.Add(span.Hours + "h");
        if (span.Minutes > 0) parts.Add(span.Minutes + "m");
        // Zero units are skipped, but 0s is added when every part is zero, so parts[0] always
        // exists; e.g. 1h 0m 5s gives "1h 5s".
        if (span.Seconds > 0 || parts.Count == 0) parts.Add(span.Seconds + "s");
        return format == TimeSpanFormat.LargestUnit ? parts[0] : string.Join(" ", parts);
    }

    public static bool MailAddressValidation(string address)
    {
        return !string.IsNullOrEmpty(address) && MailAddress.IsMatch(address);
    }
}
