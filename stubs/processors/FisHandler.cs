// Stand-in for the FIS payment server (not FIS code): decides each posted form from what it carries and
// answers key=value&... with URL-encoded values, as the service's FIS submitter parses it.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Web;

namespace Stubs.Processors
{
  public class FisHandler : IHttpHandler
  {
    private class Issued
    {
      public double TransactionAmount, MerchantAmount, ConvenienceFee;
      public string Last4, PayMethod, AuthCode, DateStamp;
    }

    /// <summary>
    /// Transactions are held only in this process's memory, so after a restart a status or
    /// recurring request for an earlier id fails as unknown, whereas the FIS server keeps its
    /// transactions.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Issued> issued = new ConcurrentDictionary<string, Issued>();
    private static long lastId = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000000 * 100;

    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
      context.Response.ContentType = "text/plain";
      context.Response.Write(Answer(context.Request.QueryString["op"], context.Request.Form));
    }

    public static string Answer(string op, NameValueCollection form)
    {
      // Any merchant code and password pass here as long as both are non-empty; the FIS server
      // checks them against the merchant's account.
      if (string.IsNullOrEmpty(form["L2GMerchantCode"]) || string.IsNullOrEmpty(form["Password"]))
        return Decline("10", "Merchant code and password required");
      switch (op)
      {
        case "sale":
          if (!Checks.Luhn(form["AccountNumber"])) return Decline("11", "Invalid card number");
          int month, year;
          if (!int.TryParse(form["ExpirationMonth"], out month) || !int.TryParse(form["ExpirationYear"], out year)
              || !Checks.NotPast(month, year))
            return Decline("12", "Card expired");
          return Charge(form, "CC", Last4(form["AccountNumber"]));
        case "check":
          if (!Checks.RoutingNumber(form["RoutingNumber"])) return Decline("14", "Invalid routing number");
          if (string.IsNullOrEmpty(form["AccountNumber"])) return Decline("15", "Bank account number required");
          return Charge(form, "ACH", Last4(form["AccountNumber"]));
        case "recurring":
          Issued original;
          if (string.IsNullOrEmpty(form["OriginalTransactionId"]) || !issued.TryGetValue(form["OriginalTransactionId"], out original)
              || original.PayMethod != "CC")
            return Decline("16", "Unknown original transaction");
          return Charge(form, "CC", original.Last4);
        case "status":
          Issued found;
          string id = form["OriginalTransactionId"] ?? "";
          if (!issued.TryGetValue(id, out found)) return Reply("RC", "20", "RCString", "Transaction not found");
          return Reply("RC", "0", "RCString", "Transaction found", "TransactionID", id, "Status", "1",
            "ProcessorAuthCode", found.AuthCode, "TransDateStamp", found.DateStamp,
            "TransactionAmount", Money(found.TransactionAmount), "MerchantAmount", Money(found.MerchantAmount),
            "ConvenienceFee", Money(found.ConvenienceFee), "Last4", found.Last4, "PayMethod", found.PayMethod,
            "L2GClosed", "0", "LocalTransDateStamp", found.DateStamp);
        default:
          return Decline("30", "Unknown operation");
      }
    }

    /// <summary>Approves when the total is positive and equals merchant amount plus fee.</summary>
    private static string Charge(NameValueCollection form, string payMethod, string last4)
    {
      double total, merchant, fee;
      if (!Amount(form["TransactionAmount"], out total) || !Amount(form["MerchantAmount"], out merchant)
          || !Amount(form["ConvenienceFee"], out fee) || total <= 0 || Math.Abs(total - merchant - fee) > 0.005)
        return Decline("13", "Invalid amount");
      string id = Interlocked.Increment(ref lastId).ToString();
      Issued t = new Issued
      {
        TransactionAmount = total, MerchantAmount = merchant, ConvenienceFee = fee, Last4 = last4, PayMethod = payMethod,
        AuthCode = (long.Parse(id) * 7919 % 1000000).ToString("D6"), DateStamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
      };
      issued[id] = t;
      return Reply("Status", "1", "RC", "0", "RCString", "Approved", "TransactionID", id,
        "ProcessorAuthCode", t.AuthCode, "TransDateStamp", t.DateStamp, "UserPart1", form["UserPart1"] ?? "");
    }

    private static string Decline(string rc, string text)
    {
      return Reply("Status", "2", "RC", rc, "RCString", text);
    }

    private static string Reply(params string[] pairs)
    {
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < pairs.Length; i += 2)
        sb.Append(i == 0 ? "" : "&").Append(pairs[i]).Append('=').Append(HttpUtility.UrlEncode(pairs[i + 1]));
      return sb.ToString();
    }

    private static bool Amount(string text, out double value)
    {
      return double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
    }

    private static string Money(double value)
    {
      return value.ToString("F2", CultureInfo.InvariantCulture);
    }

    private static string Last4(string number)
    {
      return number.Length > 4 ? number.Substring(number.Length - 4) : number;
    }
  }
}
