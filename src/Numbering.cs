using System.Globalization;

/// <summary>
/// Formats amounts for labels: comma groups below a million (1234 gives "1,234"), then a unit
/// with up to two decimals (1234567 gives "1.23M", 45600000000 gives "45.6B").
/// </summary>
public static class Numbering
{
    private static readonly string[] units = { "K", "M", "B", "T", "Q" };

    public static string Convert(long number)
    {
        if (number < 0)
        {
            // long.MinValue cannot be negated, so it is clamped first.
            return "-" + Convert(number == long.MinValue ? long.MaxValue : -number);
        }

        if (number < 1000000)
        {
            return number.ToString("#,0", CultureInfo.InvariantCulture);
        }

        double value = number;
        int unit = -1;
        while (value >= 1000d && unit < units.Length - 1)
        {
            value /= 1000d;
            unit++;
        }

        // Decimals are cut, not rounded, so 999,999,999 shows "999.99M" rather than "1000M".
        double cut = System.Math.Floor(value * 100d) / 100d;
        return cut.ToString("0.##", CultureInfo.InvariantCulture) + units[unit];
    }
}
