// Stand-in for the Converge (VirtualMerchant) XML server (not Elavon code): reads the sale from the xmldata
// form field, decides it from what it carries and answers an XML txn reply.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;

namespace Stubs.Processors
{
  public class VimHandler : IHttpHandler
  {
    private static readonly string[] required =
      { "ssl_merchant_id", "ssl_user_id", "ssl_pin", "ssl_transaction_type", "ssl_card_number", "ssl_exp_date", "ssl_amount" };
    private static long lastId = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000000;

    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
      context.Response.ContentType = "text/xml";
      // The form is read from the body: Request.Form would refuse the XML as a potentially dangerous value.
      string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
      context.Response.Write(Answer(HttpUtility.ParseQueryString(body)["xmldata"]));
    }

    public static string Answer(string xmldata)
    {
      XmlDocument request = new XmlDocument();
      try
      {
        request.LoadXml(xmldata ?? "");
      }
      catch (XmlException)
      {
        return Reply("errorCode", "5000", "errorName", "Invalid XML", "errorMessage", "The xmldata field holds no valid XML");
      }
      // Merchant id, user id and PIN only need to be present here; Converge checks them against
      // the merchant account.
      foreach (string name in required)
      {
        if (Field(request, name) == "")
          return Reply("errorCode", "5001", "errorName", "Missing field", "errorMessage", name + " is required");
      }
      // Only ccsale is accepted here, while Converge also takes other transaction types such as
      // ccreturn and ccvoid.
      if (Field(request, "ssl_transaction_type") != "ccsale")
        return Reply("errorCode", "5002", "errorName", "Invalid transaction type", "errorMessage", "Only ccsale is offered");
      double amount;
      if (!double.TryParse(Field(request, "ssl_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
        return Reply("errorCode", "5021", "errorName", "Invalid amount", "errorMessage", "ssl_amount must be a positive amount");

      long n = Interlocked.Increment(ref lastId);
      string txnId = DateTime.Now.ToString("ddMMyy") + "A" + n;
      string time = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
      // AVS and CVV results here depend only on whether the fields are present, not on matching
      // them against the card's records.
      string avs = Field(request, "ssl_avs_zip") != "" ? "Y" : "N";
      string cvv = Field(request, "ssl_cvv2cvc2") != "" ? "M" : "P";
      string message = !Checks.Luhn(Field(request, "ssl_card_number")) ? "DECLINED"
        : !Checks.ExpiryNotPast(Field(request, "ssl_exp_date")) ? "EXPIRED CARD" : "APPROVAL";
      if (message != "APPROVAL")
        return Reply("ssl_result", "1", "ssl_result_message", message, "ssl_txn_id", txnId, "ssl_txn_time", time,
          "ssl_avs_response", avs, "ssl_cvv2_response", cvv);
      return Reply("ssl_result", "0", "ssl_result_message", message, "ssl_txn_id", txnId, "ssl_txn_time", time,
        "ssl_approval_code", (n * 7919 % 1000000).ToString("D6"), "ssl_avs_response", avs, "ssl_cvv2_response", cvv);
    }

    private static string Field(XmlDocument doc, string name)
    {
      XmlNode node = doc.DocumentElement == null ? null : doc.DocumentElement.SelectSingleNode(name);
      return node == null ? "" : node.InnerText.Trim();
    }

    private static string Reply(params string[] pairs)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement root = doc.CreateElement("txn");
      doc.AppendChild(root);
      for (int i = 0; i < pairs.Length; i += 2)
        root.AppendChild(doc.CreateElement(pairs[i])).InnerText = pairs[i + 1];
      return doc.OuterXml;
    }
  }
}
