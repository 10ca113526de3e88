/*
 * Drives the payment authorization from FISPaymentFactory on portal 7 through card and check
 * sales, a recurring sale against an earlier sale, a status lookup, hosted-page returns, a fee
 * quote and an unreachable processor. Card builds encrypted card parameters with InsertUTL045 set.
 * Return stores the parameters a hosted page leaves under a fresh GetCounter id and builds the
 * matching ProcessPayment. Utl045 reads and then deletes the row a posted payment left. The
 * unreachable test rewrites the portal's URLs in paymentgatewayconnection and restores them in
 * finally. One test skips the factory and submits a CCPayment through Submitter directly.
 */
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using Advanced.WebService.PaymentGateway.FIS.Domain;
using Advanced.WebService.PaymentGateway.Http.FIS;
using Xunit;

public class FISTests
{
  const int Portal = 7;
  const string Key = "FIS-TEST-KEY";
  const string Source = "02";

  /// <summary>
  /// A property, so every use creates a new factory and authorization.
  /// </summary>
  static PaymentAuthorization FIS { get { return new FISPaymentFactory().PaymentAuthorization; } }

  /// <summary>A card payment for customer 100001/01 with its card fields encrypted as a portal sends them.</summary>
  internal static CreditCardPaymentParameter Card(int portal, string key, string thirdParty, string number)
  {
    return new CreditCardPaymentParameter
    {
      PortalID = portal, Key = key, ThirdParty = thirdParty, CustomerNumber = "100001", AccountNumber = "01",
      CardHolderName = TestCrypto.Encrypt("Pat Sample"), CreditCardNumber = TestCrypto.Encrypt(number),
      ExpiryDate = TestCrypto.Encrypt("12/30"), CVV2 = TestCrypto.Encrypt("123"), Address = "1 Main St", City = "Springfield",
      State = "IL", ZIPCode = "62701", PhoneNumber = "(217) 555-0100", Notes = "SETTLE-7", TransactionCode = "PAY",
      BrowserInfo = "test", ExternalSource = Source, Amount = 10.50, FeeAmount = 1.25, InsertUTL045 = true
    };
  }

  /// <summary>Stores the parameters a hosted page leaves before its postback and answers a return carrying the given values,
  /// built as the ProcessReturn web method builds it: the customer and account come only from the stored parameters.</summary>
  internal static ProcessPayment Return(int portal, string key, params string[] values)
  {
    // The counter id links the stored parameters to the return through UniqueId.
    double id = DataUtilities.GetCounter(portal, key, Source);
    string[] stored = { "C_CUSTOMER", "100001", "C_ACCOUNT", "01", "C_BROWSERINFO", "test", "C_USERID", "tester",
      "L_INSERTUTL045", "true", "C_TRANSACTIONCODE", "PAY" };
    // The array holds name, value pairs, so the loop steps by two and needs an even count.
    for (int i = 0; i < stored.Length; i += 2) DataUtilities.AddParameter(portal, key, Source, id, stored[i], stored[i + 1]);
    List<PaymentParameterList> posted = new List<PaymentParameterList>();
    // The posted values follow the same pairing, so an even number of arguments is needed.
    for (int i = 0; i < values.Length; i += 2) posted.Add(new PaymentParameterList { Key = values[i], Value = values[i + 1] });
    return new ProcessPayment
    {
      PortalID = portal, Key = key, ExternalSource = Source, UniqueId = id, Amount = 10.50, TransactionID = 0,
      AuthorizationValues = posted
    };
  }

  /// <summary>The amount of the UTL045 row a payment posted under the reference; the row is removed.</summary>
  internal static object Utl045(string reference)
  {
    // Read before the delete; null means no row was posted under the reference.
    object amount = TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0", reference);
    TestDb.Execute("DELETE FROM cis.utl045 WHERE c_extreference = @p0", reference);
    return amount;
  }

  [Fact]
  public void CardApproved()
  {
    PaymentAuthorizationReturn r = FIS.ProcessCreditCard(Card(Portal, Key, "FIS", "4111111111111111"));
    Assert.True(r.WasApproved, r.ResultText);
    // Amount 10.50 with a 1.25 fee posts -10.5, so the fee is left out of the UTL045 row.
    Assert.Equal(-10.5m, Utl045(r.AdditionalData));
    Assert.Equal("0", r.ResultCode);
    Assert.NotEmpty(r.AuthCode);
  }

  [Fact]
  public void AnsweredValueKeepsItsEncodedCharacters()
  {
    // the stand-in echoes UserPart1 (the account) URL-encoded: "&", "=" and "+" must come back as sent
    CreditCardPaymentParameter card = Card(Portal, Key, "FIS", "4111111111111111");
    // Plain number and expiry are set here because CCPayment.Build is called directly rather than
    // through ProcessCreditCard.
    card.CreditCardNumber = "4111111111111111";
    card.ExpiryDate = "12/30";
    card.AccountNumber = "01 & A=B+C";
    CCPayment payment = CCPayment.Build(card);
    // Merchant code and password are set by hand, and the URL is read straight from portal 7's
    // c_url1.
    payment.L2GMerchantCode = "merchant";
    payment.Password = "password";
    Submitter submitter = new Submitter
    {
      Url = TestDb.Scalar("SELECT c_url1 FROM paymentgatewayconnection WHERE portalid = 7").ToString(),
      paymentData = payment.AsNameValueCollection()
    };
    // Response.Build parses the raw answer of Submit, and UserPart1 must equal the account
    // exactly.
    Assert.Equal("01 & A=B+C", Response.Build(submitter.Submit()).UserPart1);
  }

  [Fact]
  public void CardFailingLuhnDeclined()
  {
    PaymentAuthorizationReturn r = FIS.ProcessCreditCard(Card(Portal, Key, "FIS", "4111111111111112"));
    Assert.False(r.WasApproved);
    Assert.NotEqual("0", r.ResultCode);
  }

  [Fact]
  public void ECheckApproved()
  {
    PaymentAuthorizationReturn r = FIS.ProcessECheck(new ECheckPaymentParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "FIS", CustomerNumber = "100001", AccountNumber = "01",
      CheckAccountNumber = "123456789", RoutingNumber = "011000015", CheckNumber = "1001", PhoneNumber = "217-555-0100",
      Notes = "a:b:c:SETTLE-7", TransactionCode = "PAY", BrowserInfo = "test", ExternalSource = Source,
      Amount = 20, FeeAmount = 0.5, InsertUTL045 = true
    });
    Assert.True(r.WasApproved, r.ResultText);
    // The 20 check with a 0.5 fee posts -20, again without the fee.
    Assert.Equal(-20m, Utl045(r.AdditionalData));
  }

  [Fact]
  public void RecurringCardChargesAgainstAnEarlierSale()
  {
    PaymentAuthorizationReturn sale = FIS.ProcessCreditCard(Card(Portal, Key, "FIS", "4111111111111111"));
    PaymentAuthorizationReturn r = FIS.ProcessRecurringCreditCard(new RecurringPaymentParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "FIS", RecurringID = sale.AdditionalData, CustomerNumber = "100001",
      AccountNumber = "01", Notes = "a:b:c:SETTLE-7", TransactionCode = "PAY", BrowserInfo = "test", ExternalSource = Source,
      Amount = 15, FeeAmount = 1, InsertUTL045 = true
    });
    // Removes the earlier sale's row; the recurring charge posted its own row under its own
    // reference.
    Utl045(sale.AdditionalData);
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(-15m, Utl045(r.AdditionalData));
  }

  [Fact]
  public void StatusOfAnApprovedPayment()
  {
    PaymentAuthorizationReturn sale = FIS.ProcessCreditCard(Card(Portal, Key, "FIS", "4111111111111111"));
    Utl045(sale.AdditionalData);
    PaymentAuthorizationReturn r = FIS.GetTransactionStatus(Portal, sale.AdditionalData);
    Assert.True(r.WasApproved, r.ResultText);
    // For an approved card sale, the status answer carries "1111", "CC" and the sale's reference
    // back in AdditionalData.
    Assert.Equal("1111", r.ResultCode);
    Assert.Equal("CC", r.ResultValue);
    Assert.Equal(sale.AdditionalData, r.AdditionalData);
  }

  [Fact]
  public void UnreachableProcessorIsASubmitError()
  {
    object sale = TestDb.Scalar("SELECT c_url1 FROM paymentgatewayconnection WHERE portalid = 7");
    object status = TestDb.Scalar("SELECT c_url5 FROM paymentgatewayconnection WHERE portalid = 7");
    // Both the sale URL (c_url1) and the status URL (c_url5) point at port 1 on the loopback
    // address, and a failed submit must come back as ResultCode "-2" on both paths.
    TestDb.Execute("UPDATE paymentgatewayconnection SET c_url1 = @p0, c_url5 = @p0 WHERE portalid = 7", "http://127.0.0.1:1/fis");
    try
    {
      Assert.Equal("-2", FIS.ProcessCreditCard(Card(Portal, Key, "FIS", "4111111111111111")).ResultCode);
      Assert.Equal("-2", FIS.GetTransactionStatus(Portal, "1").ResultCode);
    }
    finally
    {
      // Puts back the values read before the change, even when an assertion failed.
      TestDb.Execute("UPDATE paymentgatewayconnection SET c_url1 = @p0, c_url5 = @p1 WHERE portalid = 7", sale, status);
    }
  }

  [Fact]
  public void ReturnApproved()
  {
    // The posted names are lower case; returncode "0" approves and processorauthcode becomes
    // AuthCode.
    PaymentAuthorizationReturn r = FIS.ProcessReturn(Return(Portal, Key, "transactionid", "FIS-901", "returncode", "0",
      "returnmessage", "APPROVED", "processorauthcode", "A1B2C3"));
    // The return posts the amount set in Return, 10.50, under the posted transactionid.
    Assert.Equal(-10.5m, Utl045("FIS-901"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("0", r.ResultCode);
    Assert.Equal("A1B2C3", r.AuthCode);
  }

  [Fact]
  public void ReturnDeclinedKeepsTheProcessorCode()
  {
    PaymentAuthorizationReturn r = FIS.ProcessReturn(Return(Portal, Key, "transactionid", "FIS-902", "returncode", "05",
      "returnmessage", "DECLINED"));
    // A declined return posts no row, and ResultCode keeps the processor's "05" as sent.
    Assert.Null(Utl045("FIS-902"));
    Assert.False(r.WasApproved);
    Assert.Equal("05", r.ResultCode);
  }

  [Fact]
  public void FeeIsTheConfiguredDefault()
  {
    PaymentAuthorizationReturn r = FIS.ProcessFee(new PaymentFeeParameter { PortalID = Portal, Key = Key, Amount = 10 });
    // The quoted fee is compared with the configured default in its ToString form.
    Assert.Equal(Manager.GetDefaultFeeAmount().ToString(), r.ResultValue);
  }
}
