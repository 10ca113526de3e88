using System;

namespace Stubs.Processors
{
  /// <summary>
  /// The checks every stand-in decides a request by: the card number's Luhn digit, an expiry not past,
  /// a 9-digit routing number.
  /// </summary>
  public static class Checks
  {
    public static bool Luhn(string number)
    {
      if (string.IsNullOrEmpty(number) || number.Length < 12) return false;
      int sum = 0;
      bool twice = false;
      for (int i = number.Length - 1; i >= 0; i--)
      {
        if (!char.IsDigit(number[i])) return false;
        int d = number[i] - '0';
        if (twice) { d *= 2; if (d > 9) d -= 9; }
        sum += d;
        twice = !twice;
      }
      return sum % 10 == 0;
    }

    /// <summary>Month and year (two or four digits) not before this month.</summary>
    public static bool NotPast(int month, int year)
    {
      if (year < 100) year += 2000;
      if (month < 1 || month > 12) return false;
      DateTime now = DateTime.Now;
      return year > now.Year || (year == now.Year && month >= now.Month);
    }

    /// <summary>MMYY, MM/YY or MMYYYY.</summary>
    public static bool ExpiryNotPast(string expiry)
    {
      string digits = (expiry ?? "").Replace("/", "").Replace("-", "").Trim();
      int month, year;
      if (digits.Length < 4 || !int.TryParse(digits.Substring(0, 2), out month) || !int.TryParse(digits.Substring(2), out year)) return false;
      return NotPast(month, year);
    }

    public static bool RoutingNumber(string routing)
    {
      if (routing == null || routing.Length != 9) return false;
      foreach (char c in routing) if (!char.IsDigit(c)) return false;
      return true;
    }
  }
}
