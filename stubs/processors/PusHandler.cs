// Stand-in for the Paymentus XML API (not the processor's code): answers the gateway's Paymentus requests
// in the shapes of Paymentus.Domain.PaymentResponse / ProfileResponse, deciding each from what it carries.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Xml;

namespace Stubs.Processors
{
  /// <summary>
  /// POST client=&lt;key&gt;&amp;xmlPayment=&lt;xml&gt; to pus.ashx?op=payment[&amp;type=CO|RE] (cc-payment, echeck-payment,
  /// recurring-payment, fee-request) or pus.ashx?op=profile (cc-profile, ec-profile).
  /// </summary>
  public class PusHandler : IHttpHandler
  {
    /// <summary>Issued profile tokens and their kind ("CC" or "EC").</summary>
    private static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();
    private static readonly string Run = DateTime.Now.ToString("yyMMddHHmmss");
    private static int counter;

    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
      string op = context.Request.QueryString["op"];
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(context.Request.Unvalidated.Form["xmlPayment"] ?? "");
      XmlElement root = doc.DocumentElement;

      List<string> errors = new List<string>();
      // Only the presence of the client key, user and password is checked here; Paymentus verifies
      // them against the biller's account.
      if (string.IsNullOrEmpty(context.Request.Unvalidated.Form["client"])) errors.Add("INVALID_CLIENT");
      if (Text(root, "login/user") == "" || Text(root, "login/password") == "") errors.Add("INVALID_LOGIN");

      context.Response.ContentType = "text/xml";
      XmlWriter w = XmlWriter.Create(context.Response.Output);
      if (op == "profile")
        Profile(root, errors, w);
      else if (op == "payment")
        Payment(root, errors, context.Request.QueryString["type"], w);
      else
        throw new HttpException(404, "unknown op");
      w.Flush();
    }

    private static void Payment(XmlElement root, List<string> errors, string type, XmlWriter w)
    {
      decimal amount;
      if (!decimal.TryParse(Text(root, "payment-amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
        errors.Add("INVALID_AMOUNT");
      string description = "Payment accepted" + (string.IsNullOrEmpty(type) ? "" : " (" + type + " accounts)");
      if (root.Name == "fee-request")
      {
        decimal fee = errors.Count == 0 ? Math.Round(amount * 0.03m, 2, MidpointRounding.AwayFromZero) : 0;
        w.WriteStartElement("payment-response");
        w.WriteElementString("status", errors.Count == 0 ? "ACCEPTED" : "DECLINED");
        w.WriteElementString("fee", errors.Count == 0 ? Money(fee) : "");
        if (errors.Count == 0) w.WriteElementString("total-amount", Money(amount + fee));
        Errors(errors, w);
        w.WriteEndElement();
        return;
      }
      if (root.Name == "cc-payment") CardChecks(root, errors);
      else if (root.Name == "echeck-payment") CheckChecks(root, errors);
      else if (root.Name == "recurring-payment")
      {
        string kind;
        lock (Tokens)
          if (!Tokens.TryGetValue(Text(root, "token"), out kind)) errors.Add("UNKNOWN_TOKEN");
        description = "Recurring payment accepted on a " + kind + " profile";
      }
      else errors.Add("UNSUPPORTED_REQUEST");

      w.WriteStartElement("payment-response");
      if (errors.Count == 0)
      {
        w.WriteElementString("status", "ACCEPTED");
        w.WriteElementString("description", description);
        w.WriteElementString("total-amount", Money(amount));
        w.WriteElementString("ref-number", Next("R"));
      }
      else
      {
        w.WriteElementString("status", "DECLINED");
        w.WriteElementString("description", "Payment declined");
        Errors(errors, w);
      }
      w.WriteEndElement();
    }

    private static void Profile(XmlElement root, List<string> errors, XmlWriter w)
    {
      string kind = root.Name == "cc-profile" ? "CC" : root.Name == "ec-profile" ? "EC" : null;
      if (kind == "CC") CardChecks(root, errors);
      else if (kind == "EC") CheckChecks(root, errors);
      else errors.Add("UNSUPPORTED_REQUEST");

      w.WriteStartElement("profile-response");
      if (errors.Count == 0)
      {
        string token = Next("T");
        // Profile tokens live only in this process's memory, so after a restart a recurring
        // payment on an earlier token is declined with UNKNOWN_TOKEN, while Paymentus keeps stored
        // profiles.
        lock (Tokens) Tokens[token] = kind;
        string number = Text(root, kind == "CC" ? "card-number" : "bank-account-number");
        w.WriteElementString("status", "PROCESSED");
        w.WriteElementString("token", token);
        w.WriteElementString("type", kind);
        w.WriteElementString("card-number", new string('*', Math.Max(0, number.Length - 4)) + number.Substring(Math.Max(0, number.Length - 4)));
        if (kind == "CC")
        {
          w.WriteStartElement("exp-date");
          w.WriteElementString("month", Text(root, "exp-date/month"));
          w.WriteElementString("year", Text(root, "exp-date/year"));
          w.WriteEndElement();
        }
      }
      else
      {
        w.WriteElementString("status", "DECLINED");
        Errors(errors, w);
      }
      w.WriteEndElement();
    }

    private static void CardChecks(XmlElement root, List<string> errors)
    {
      if (!Checks.Luhn(Text(root, "card-number"))) errors.Add("INVALID_CARD_NUMBER");
      int month, year;
      if (!int.TryParse(Text(root, "exp-date/month"), out month) || !int.TryParse(Text(root, "exp-date/year"), out year)
          || !Checks.NotPast(month, year))
        errors.Add("CARD_EXPIRED");
    }

    private static void CheckChecks(XmlElement root, List<string> errors)
    {
      if (!Checks.RoutingNumber(Text(root, "routing-number"))) errors.Add("INVALID_ROUTING_NUMBER");
      if (Text(root, "bank-account-number") == "") errors.Add("INVALID_BANK_ACCOUNT");
    }

    private static void Errors(List<string> errors, XmlWriter w)
    {
      w.WriteStartElement("errors");
      foreach (string key in errors)
      {
        w.WriteStartElement("error");
        w.WriteAttributeString("key", key);
        w.WriteEndElement();
      }
      w.WriteEndElement();
    }

    private static string Text(XmlElement root, string path)
    {
      XmlNode node = root.SelectSingleNode(path);
      return node == null ? "" : node.InnerText.Trim();
    }

    private static string Money(decimal value)
    {
      return value.ToString("F2", CultureInfo.InvariantCulture);
    }

    private static string Next(string prefix)
    {
      return prefix + Run + Interlocked.Increment(ref counter).ToString("D5");
    }
  }
}
