using System;
using System.Collections.Specialized;

namespace Advanced.WebService.PaymentGateway
{
  public static class Utilities
  {
    public static string JustDigits(string value) { throw new NotImplementedException(); }
    public static string[] ExpiryMonthYear(string expiry) { throw new NotImplementedException(); }
    public static string BuildQueryString(NameValueCollection values) { throw new NotImplementedException(); }
    public static NameValueCollection ParseQueryString(string query) { throw new NotImplementedException(); }
    public static string NameValueCollectionToString(NameValueCollection values) { throw new NotImplementedException(); }
    public static string EncodeSpecialCharacters(string value) { throw new NotImplementedException(); }
    public static void SendEmail(SendEmailParameter parameter) { throw new NotImplementedException(); }
  }

  public class SendEmailParameter
  {
    public string Body { get; set; }
    public string FromAddress { get; set; }
    public string ToAddress { get; set; }
    public string Subject { get; set; }
    public string SMTPHost { get; set; }
    public string SMTPUser { get; set; }
    public string SMTPPassword { get; set; }
    public string SMTPDomain { get; set; }
    public int SMTPPort { get; set; }
    public bool UseDefaultCredentials { get; set; }
  }

  public static class Resources
  {
    public static string CreditCardPaymentConfirmationTemplate { get { throw new NotImplementedException(); } }
    public static string ECheckPaymentConfirmationTemplate { get { throw new NotImplementedException(); } }
  }

  public class Encryptor
  {
    public string DecryptValue(string value) { throw new NotImplementedException(); }
    public string EncryptValue(string value, string key) { throw new NotImplementedException(); }
  }
}
