// Stand-in for the Payflow Pro SDK's data objects, written from what PFPPaymentAuthorization calls
// (not the vendor's code). A request is built from these and decided by Processor.

namespace PayPal.Payments.DataObjects
{
  public class UserInfo
  {
    internal readonly string User, Partner, Vendor, Password;

    public UserInfo(string user, string partner, string vendor, string password)
    {
      User = user; Partner = partner; Vendor = vendor; Password = password;
    }
  }

  public class PayflowConnectionData
  {
    internal readonly string HostAddress;

    public PayflowConnectionData(string hostAddress) { HostAddress = hostAddress; }
  }

  public class Currency
  {
    internal readonly decimal Value;

    public Currency(decimal value) { Value = value; }
  }

  public class BillTo
  {
    public string Street, City, Zip, Email, State, FirstName, LastName;
  }

  public class Invoice
  {
    public Currency Amt;
    public BillTo BillTo;
    public string Comment1, Comment2, PoNum, InvNum;
  }

  public class CreditCard
  {
    internal readonly string Acct, ExpDate;
    public string Cvv2, Name;

    public CreditCard(string acct, string expDate) { Acct = acct; ExpDate = expDate; }
  }

  public class CheckPayment
  {
    internal readonly string Micr;
    public string Name;

    public CheckPayment(string micr) { Micr = micr; }
  }

  /// <summary>The tender: "C" card or "K" check, with its card or check (null on a reference transaction).</summary>
  public class BaseTender
  {
    internal readonly string Tender;
    internal readonly object Payment;

    public BaseTender(string tender, object payment) { Tender = tender; Payment = payment; }
  }

  public class CardTender : BaseTender
  {
    public CardTender(CreditCard card) : base("C", card) { }
  }

  public class CheckTender : BaseTender
  {
    public string ChkNum, ChkType, SS, DL;

    public CheckTender(CheckPayment check) : base("K", check) { }
  }

  /// <summary>
  /// Holds only the transaction response, while the SDK's Response also carries other parts, such
  /// as the fraud and recurring responses.
  /// </summary>
  public class Response
  {
    public TransactionResponse TransactionResponse { get; internal set; }
  }

  public class TransactionResponse
  {
    public int Result { get; internal set; }
    public string Pnref { get; internal set; }
    public string RespMsg { get; internal set; }
    public string AuthCode { get; internal set; }
    public string AVSAddr { get; internal set; }
    public string AVSZip { get; internal set; }
    public string CVV2Match { get; internal set; }
    public string OrigResult { get; internal set; }
    public string DateToSettle { get; internal set; }
    public string SettleDate { get; internal set; }
  }
}
