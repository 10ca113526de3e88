/*
 * Builds one line of Name=value pairs, joined by ", ", from the public instance properties of an
 * object, so payment models can print themselves in logs. Collections are shown as their items,
 * each in brackets.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// Writes a model object's public values for the log, secrets masked.
  /// </summary>
  internal static class ModelText
  {
    private static readonly string[] Secrets = { "Key", "CreditCardNumber", "CVV2", "CheckAccountNumber", "SS", "DL", "CCToken", "ECToken", "Token" };

    internal static string Describe(object o)
    {
      StringBuilder text = new StringBuilder();
      foreach (PropertyInfo p in o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
      {
        // Indexers are skipped, because reading one without index arguments would throw.
        if (p.GetIndexParameters().Length > 0) continue;
        object value = p.GetValue(o, null);
        string shown;
        // Only string values of the listed names go to DataUtilities.Abbreviate. A null secret
        // falls through to Convert.ToString and shows as empty.
        if (value is string && Array.IndexOf(Secrets, p.Name) >= 0)
          shown = DataUtilities.Abbreviate((string)value);
        else if (value is IEnumerable && !(value is string))
        {
          StringBuilder items = new StringBuilder();
          foreach (object item in (IEnumerable)value) items.Append("[").Append(item).Append("]");
          shown = items.ToString();
        }
        else
          shown = Convert.ToString(value);
        if (text.Length > 0) text.Append(", ");
        text.Append(p.Name).Append("=").Append(shown);
      }
      return text.ToString();
    }
  }
}
