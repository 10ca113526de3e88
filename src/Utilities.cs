using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using System.Security;
using System.Text;

namespace Advanced.WebService.PaymentGateway
{
  public static class Utilities
  {
    /// <summary>
    /// The digits of value, everything else dropped ("(555) 123-4567" gives "5551234567").
    /// </summary>
    public static string JustDigits(string value)
    {
      if (value == null) return null;
      StringBuilder digits = new StringBuilder();
      foreach (char c in value)
      {
        if (char.IsDigit(c)) digits.Append(c);
      }
      return digits.ToString();
    }

    /// <summary>
    /// Splits an expiry date ("MMYY", "MM/YY", "MMYYYY", "MM/YYYY") into [0] month, [1] year as given.
    /// </summary>
    public static string[] ExpiryMonthYear(string expiry)
    {
      string digits = JustDigits(expiry) ?? "";
      // An odd digit count means a one-digit month ("MYY", "MYYYY").
      int monthLength = digits.Length % 2 == 1 ? 1 : 2;
      if (digits.Length < monthLength) return new string[] { digits.PadLeft(2, '0'), "" };
      return new string[] { digits.Substring(0, monthLength).PadLeft(2, '0'), digits.Substring(monthLength) };
    }

    /// <summary>
    /// "key=value&amp;key=value" with keys and values URL-encoded.
    /// </summary>
    public static string BuildQueryString(NameValueCollection values)
    {
      StringBuilder query = new StringBuilder();
      foreach (string key in values.AllKeys)
      {
        if (query.Length > 0) query.Append('&');
        query.Append(WebUtility.UrlEncode(key)).Append('=').Append(WebUtility.UrlEncode(values[key]));
      }
      return query.ToString();
    }

    /// <summary>
    /// The pairs of "key=value&amp;key=value", URL-decoded; a pair is split at its first '='.
    /// </summary>
    public static NameValueCollection ParseQueryString(string query)
    {
      NameValueCollection values = new NameValueCollection();
      if (string.IsNullOrEmpty(query)) return values;
      foreach (string pair in query.Split('&'))
      {
        if (pair.Length == 0) continue;
        int index = pair.IndexOf('=');
        string key = index < 0 ? pair : pair.Substring(0, index);
        string value = index < 0 ? "" : pair.Substring(index + 1);
        values.Add(WebUtility.UrlDecode(key), WebUtility.UrlDecode(value));
      }
      return values;
    }

    /// <summary>
    /// "key=value, key=value" for the logs.
    /// </summary>
    public static string NameValueCollectionToString(NameValueCollection values)
    {
      if (values == null) return "";
      StringBuilder text = new StringBuilder();
      foreach (string key in values.AllKeys)
      {
        if (text.Length > 0) text.Append(", ");
        text.Append(key).Append('=').Append(values[key]);
      }
      return text.ToString();
    }

    /// <summary>
    /// Escapes &amp; &lt; &gt; " ' for use in XML text.
    /// </summary>
    public static string EncodeSpecialCharacters(string value)
    {
      return SecurityElement.Escape(value);
    }

    /// <summary>
    /// Sends the message through SmtpClient. The configuration's mailSettings come first: when they name a
    /// pickup directory the message is written there; otherwise the parameter's SMTP server and credentials
    /// are used. The section is read here because Mono's SmtpClient does not apply its delivery method.
    /// </summary>
    public static void SendEmail(SendEmailParameter parameter)
    {
      SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
      using (MailMessage message = new MailMessage(parameter.FromAddress, parameter.ToAddress, parameter.Subject, parameter.Body))
      using (SmtpClient client = new SmtpClient())
      {
        if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory
            && !string.IsNullOrEmpty(smtp.SpecifiedPickupDirectory.PickupDirectoryLocation))
        {
          client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
          client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
        }
        else
        {
          client.DeliveryMethod = SmtpDeliveryMethod.Network;
          client.Host = parameter.SMTPHost;
          client.Port = parameter.SMTPPort;
          // Default credentials are the client's own (none are set); Mono refuses UseDefaultCredentials = true.
          if (!parameter.UseDefaultCredentials)
            client.Credentials = new NetworkCredential(parameter.SMTPUser, parameter.SMTPPassword, parameter.SMTPDomain);
        }
        client.Send(message);
      }
    }
  }
}
