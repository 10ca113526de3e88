/*
 * Covers two more providers: MockTransFirstPaymentFactory on portal 5, whose answers are fixed,
 * and HAMPaymentFactory on portal 8, whose hosted-page returns and void are checked. HamReturn
 * stores the parameters a hosted page would have been opened with under a fresh GetCounter id,
 * calls ProcessReturn with the posted pairs, and deletes the stored parameters in finally. Tests
 * that post to cis.utl045 delete their rows in finally too.
 */
using System;
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

/// <summary>The TF (mock TransFirst, portal 5) and HAM (Hamer, portal 8) providers through their factories.</summary>
public class ProviderTests
{
  [Fact]
  public void TfCardPaymentIsCannedApproval()
  {
    // Only portal, key, provider and amount are set, and a fixed approval is still expected.
    PaymentAuthorizationReturn r = new MockTransFirstPaymentFactory().PaymentAuthorization.ProcessCreditCard(
      new CreditCardPaymentParameter { PortalID = 5, Key = "TF-TEST-KEY", ThirdParty = "TF", Amount = 10 });
    Assert.Equal("0", r.ResultCode);
    Assert.True(r.WasApproved);
    // T-12345 is the fixed reference, followed by "(card)" for a card payment.
    Assert.Equal("T-12345(card)", r.AdditionalData);
  }

  [Fact]
  public void TfRecurringCardLogsAndPostsUtl045()
  {
    RecurringPaymentParameter p = new RecurringPaymentParameter
    {
      PortalID = 5, Key = "TF-TEST-KEY", ThirdParty = "TF", CustomerNumber = "100001", AccountNumber = "01",
      TransactionCode = "PAY", Amount = 21.5, InsertUTL045 = true, ExternalSource = "TEST", BrowserInfo = "xunit"
    };
    try
    {
      PaymentAuthorizationReturn r = new MockTransFirstPaymentFactory().PaymentAuthorization.ProcessRecurringCreditCard(p);
      Assert.True(r.WasApproved, r.ResultText);
      // The call writes the new transaction id back into p.TransactionID; the queries use it to
      // find the PAY006 approval row (type A, control code 0) and the UTL045 row.
      Assert.True(p.TransactionID > 0);
      Assert.Equal("T-12345", TestDb.Scalar("SELECT c_extreference FROM pay006 WHERE i_parenttrans = @p0 AND c_type = 'A' AND c_controlcode = '0'", p.TransactionID));
      Assert.Equal(-21.5m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE i_transactionid = @p0 AND c_extreference = 'T-12345'", p.TransactionID));
    }
    finally
    {
      // The reference is the same on every run, so the row is also matched by transaction id.
      TestDb.Execute("DELETE FROM cis.utl045 WHERE i_transactionid = @p0 AND c_extreference = 'T-12345'", p.TransactionID);
    }
  }

  // Stores the parameters the hosted page was opened with, then posts the processor's values back.
  private static PaymentAuthorizationReturn HamReturn(params string[] postback)
  {
    double id = DataUtilities.GetCounter(8, "HAM-TEST-KEY", "TEST");
    // Customer 100002 is stored here, and the approved test finds the posted row by that customer.
    string[] stored = { "C_CUSTOMER", "100002", "C_ACCOUNT", "01", "C_BROWSERINFO", "xunit", "C_USERID", "u1",
                        "L_INSERTUTL045", "True", "C_TRANSCODE", "PAY" };
    for (int i = 0; i < stored.Length; i += 2)
      Assert.True(DataUtilities.AddParameter(8, "HAM-TEST-KEY", "TEST", id, stored[i], stored[i + 1]));
    List<PaymentParameterList> values = new List<PaymentParameterList>();
    for (int i = 0; i < postback.Length; i += 2)
      values.Add(new PaymentParameterList { Key = postback[i], Value = postback[i + 1] });
    try
    {
      return new HAMPaymentFactory().PaymentAuthorization.ProcessReturn(new ProcessPayment
      {
        PortalID = 8, Key = "HAM-TEST-KEY", ExternalSource = "TEST", UniqueId = id, Amount = 33.25,
        TransactionID = 4242, AuthorizationValues = values
      });
    }
    finally
    {
      // Runs after the return, so the stored parameters do not outlive the call.
      DataUtilities.DeleteParameters(8, "HAM-TEST-KEY", "TEST", id);
    }
  }

  [Fact]
  public void HamApprovedReturnPostsUtl045()
  {
    string reference = "H-" + Guid.NewGuid().ToString("N").Substring(0, 8);
    try
    {
      PaymentAuthorizationReturn r = HamReturn("csts", "Approved", "txnid", reference);
      // csts "Approved" gives ResultCode "0", txnid becomes AdditionalData, and the stored amount
      // 33.25 posts negated.
      Assert.Equal("0", r.ResultCode);
      Assert.True(r.WasApproved);
      Assert.Equal(reference, r.AdditionalData);
      Assert.Equal(-33.25m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0 AND c_customer = '100002'", reference));
    }
    finally
    {
      TestDb.Execute("DELETE FROM cis.utl045 WHERE c_extreference = @p0", reference);
    }
  }

  [Fact]
  public void HamDeclinedReturnWithoutTransactionIsNotApproved()
  {
    PaymentAuthorizationReturn r = HamReturn("csts", "Declined");
    Assert.False(r.WasApproved);
    // A decline keeps the csts text as ResultCode; a txnid with no csts is not approved either.
    Assert.Equal("Declined", r.ResultCode);
    Assert.False(HamReturn("txnid", "H-NOSTATUS").WasApproved);
  }

  [Fact]
  public void HamVoidIsNotSupported()
  {
    PaymentAuthorizationReturn r = new HAMPaymentFactory().PaymentAuthorization.VoidPayment(
      new TransactionVoidParameter { PortalID = 8, Key = "HAM-TEST-KEY", TransactionID = "H-1", Amount = 5 });
    // The void answers "-900" and echoes the transaction id in AdditionalData.
    Assert.Equal("-900", r.ResultCode);
    Assert.Equal("H-1", r.AdditionalData);
  }
}
