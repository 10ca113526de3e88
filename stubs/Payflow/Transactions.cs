// Stand-in for the Payflow Pro SDK's transaction classes, written from what PFPPaymentAuthorization calls
// (not the vendor's code). SubmitTransaction hands the request to Processor, which decides it in-process.

using PayPal.Payments.DataObjects;

namespace PayPal.Payments.Transactions
{
  public class BaseTransaction
  {
    internal readonly string TrxType, OrigId;
    internal readonly UserInfo User;
    internal readonly PayflowConnectionData Connection;
    internal readonly Invoice Invoice;
    internal readonly BaseTender Tender;

    /// <summary>
    /// The request id is dropped, so a resubmitted request is decided again as a new transaction,
    /// while the real SDK sends the id so that a repeated id returns the first result.
    /// </summary>
    public BaseTransaction(string trxType, UserInfo user, PayflowConnectionData connection, Invoice invoice,
      BaseTender tender, string requestId)
      : this(trxType, null, user, connection, invoice, tender) { }

    internal BaseTransaction(string trxType, string origId, UserInfo user, PayflowConnectionData connection,
      Invoice invoice, BaseTender tender)
    {
      TrxType = trxType; OrigId = origId; User = user; Connection = connection; Invoice = invoice; Tender = tender;
    }

    public Response SubmitTransaction()
    {
      return new Response { TransactionResponse = Processor.Decide(this) };
    }
  }

  public class AuthorizationTransaction : BaseTransaction
  {
    public AuthorizationTransaction(UserInfo user, PayflowConnectionData connection, Invoice invoice,
      BaseTender tender, string requestId)
      : base("A", user, connection, invoice, tender, requestId) { }
  }

  public class SaleTransaction : BaseTransaction
  {
    public SaleTransaction(UserInfo user, PayflowConnectionData connection, Invoice invoice,
      BaseTender tender, string requestId)
      : base("S", user, connection, invoice, tender, requestId) { }
  }

  /// <summary>A new sale or authorization on the tender of an earlier transaction.</summary>
  public class ReferenceTransaction : BaseTransaction
  {
    public ReferenceTransaction(string trxType, string origId, UserInfo user, PayflowConnectionData connection,
      Invoice invoice, BaseTender tender, string requestId)
      : base(trxType, origId, user, connection, invoice, tender) { }
  }

  public class VoidTransaction : BaseTransaction
  {
    public VoidTransaction(string origId, UserInfo user, PayflowConnectionData connection, string requestId)
      : base("V", origId, user, connection, null, null) { }
  }

  public class CaptureTransaction : BaseTransaction
  {
    public CaptureTransaction(string origId, UserInfo user, PayflowConnectionData connection, string requestId)
      : base("D", origId, user, connection, null, null) { }
  }

  public class CreditTransaction : BaseTransaction
  {
    public CreditTransaction(string origId, UserInfo user, PayflowConnectionData connection, string requestId)
      : base("C", origId, user, connection, null, null) { }
  }

  public class InquiryTransaction : BaseTransaction
  {
    /// <summary>
    /// The stub never reads this field, so an inquiry gets the same reply whatever it holds.
    /// </summary>
    public string Verbosity;

    public InquiryTransaction(string origId, UserInfo user, PayflowConnectionData connection, string requestId)
      : base("I", origId, user, connection, null, null) { }
  }
}
