using System;
using System.Text.RegularExpressions;

public static class Utility
{
    /// <summary>Timestamps count milliseconds from here.</summary>
    public static readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    static readonly Regex MailAddress = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    public static bool MailAddressValidation(string address)
    {
        return !string.IsNullOrEmpty(address) && MailAddress.IsMatch(address);
    }
}
