// Stand-in for the CSI processing gateway (a SOAP service outside this project), written from what
// CSIPaymentAuthorization sends and reads. It decides each request from what it carries and keeps the
// references and tokens it issued in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Services;
using System.Xml;

namespace Stubs.Processors
{
  /// <summary>
  /// Response codes: Y0000000 approved; N0000001 card number fails the Luhn check; N0000002 card expired;
  /// N0000003 routing number not 9 digits; N0000004 amount not a positive plain number (no currency sign or grouping); N0000005 token not issued here;
  /// N0000006 PRC not issued here; N0000007 credit above what is left of the payment; N0000008 no client key.
  /// </summary>
  [WebService(Namespace = "http://tempuri.org/")]
  [WebServiceBinding(Name = "ProcessingGatewaySoap", Namespace = "http://tempuri.org/")]
  public class CsiService : WebService
  {
    const string Approved = "Y0000000";

    /// <summary>PRC -> amount still creditable.</summary>
    static readonly Dictionary<string, decimal> Payments = new Dictionary<string, decimal>();
    /// <summary>TOKEN -> card expiry.</summary>
    static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();

    [WebMethod]
    public XmlNode calculateFee(XmlNode xmlDoc)
    {
      decimal amount = Amount(xmlDoc, "AMOUNT");
      string code = Field(xmlDoc, "CLIENTKEY") == "" ? "N0000008" : amount <= 0 ? "N0000004" : Approved;
      // 3% of the amount, at least 2.00
      decimal fee = code == Approved ? Math.Max(2.00m, Math.Round(amount * 0.03m, 2)) : 0m;
      return Reply("FEE", "FEEAMOUNT", fee.ToString("0.00", CultureInfo.InvariantCulture), "RESPONSECODE", code);
    }

    [WebMethod]
    public XmlNode processTransaction(XmlNode xmlDoc)
    {
      string code;
      if (Field(xmlDoc, "PAYMENTMETHOD") == "1")
        code = Checks.RoutingNumber(Field(xmlDoc, "ROUTINGNUMBER")) ? Approved : "N0000003";
      else
        code = CardCode(xmlDoc);
      return Charge(xmlDoc, code);
    }

    [WebMethod]
    public XmlNode processRecurringTransaction_ByToken(XmlNode xmlDoc)
    {
      string expiry;
      string code;
      lock (Tokens)
        code = !Tokens.TryGetValue(Field(xmlDoc, "TOKEN"), out expiry) ? "N0000005"
          : Checks.ExpiryNotPast(expiry) ? Approved : "N0000002";
      return Charge(xmlDoc, code);
    }

    [WebMethod]
    public XmlNode recurringTransaction_TokenCreation(XmlNode xmlDoc)
    {
      string code = CardCode(xmlDoc);
      string token = "";
      if (code == Approved)
      {
        token = "T" + Fresh();
        lock (Tokens) Tokens[token] = Field(xmlDoc, "EXPDATE");
      }
      return Reply("RECURRINGTOKEN", "RESPONSECODE", code, "TOKEN", token, "TOKENID", Field(xmlDoc, "TOKENID"));
    }

    [WebMethod]
    public XmlNode processCredit(XmlNode xmlDoc)
    {
      string prc = Field(xmlDoc, "PRC");
      decimal amount = Amount(xmlDoc, "AMOUNT");
      decimal left;
      string code, credit = "";
      lock (Payments)
      {
        if (!Payments.TryGetValue(prc, out left)) code = "N0000006";
        else if (amount <= 0) code = "N0000004";
        else if (amount > left) code = "N0000007";
        else
        {
          code = Approved;
          Payments[prc] = left - amount;
          credit = "C" + Fresh();
        }
      }
      return Reply("CREDIT", "AMOUNTCREDITED", (code == Approved ? amount : 0m).ToString("0.00", CultureInfo.InvariantCulture),
        "RESPONSECODE", code, "PRC", credit);
    }

    /// <summary>Approves a positive amount of a known client with the code given, issuing a PRC.</summary>
    static XmlNode Charge(XmlNode request, string code)
    {
      decimal amount = Amount(request, "AMOUNT");
      if (Field(request, "CLIENTKEY") == "") code = "N0000008";
      else if (amount <= 0) code = "N0000004";
      string prc = "";
      if (code == Approved)
      {
        prc = "P" + Fresh();
        lock (Payments) Payments[prc] = amount;
      }
      return Reply("TRANSACTION", "RESPONSECODE", code, "PRC", prc);
    }

    static string CardCode(XmlNode request)
    {
      if (!Checks.Luhn(Field(request, "CCNUMBER"))) return "N0000001";
      return Checks.ExpiryNotPast(Field(request, "EXPDATE")) ? Approved : "N0000002";
    }

    static string Fresh()
    {
      return Guid.NewGuid().ToString("N").Substring(0, 15).ToUpperInvariant();
    }

    static string Field(XmlNode request, string name)
    {
      XmlNode node = request == null ? null : request.SelectSingleNode("descendant-or-self::" + name);
      return node == null ? "" : node.InnerText.Trim();
    }

    /// <summary>A plain amount ("25.5"); 0 when it is anything else.</summary>
    static decimal Amount(XmlNode request, string name)
    {
      decimal amount;
      return decimal.TryParse(Field(request, name), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
        CultureInfo.InvariantCulture, out amount) ? amount : 0m;
    }

    /// <summary>One element whose children are flat text elements (name, value, name, value...).</summary>
    static XmlNode Reply(string root, params string[] fields)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement element = doc.CreateElement(root);
      for (int i = 0; i < fields.Length; i += 2)
        element.AppendChild(doc.CreateElement(fields[i])).InnerText = fields[i + 1];
      doc.AppendChild(element);
      return element;
    }
  }
}
