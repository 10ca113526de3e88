/*
 * Exercises the payment authorization from PFPPaymentFactory on portal 2. It covers card and check
 * sales, dual authorization, voids that become credits or voids, card tokens and recurring sales,
 * hosted-page returns, and how fees and donations are split. Card builds encrypted parameters with
 * a default CVV2. Void wraps VoidPayment. Utl045 reads one column of the cis.UTL045 row posted
 * under a reference. Return stores a hosted page's parameters under a GetCounter id before calling
 * ProcessReturn with the posted values. Tests that change IsPFPDualAuthorization or
 * FeesChargedByUtility set them back to "false" in finally, because the settings are process-wide.
 */
using System;
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

/// <summary>Payflow Pro (sample portal 2) through its factory, on the in-process SDK stand-in. Runs with the
/// other classes that change a setting (TestHost.SetAppSetting).</summary>
[Collection("Settings")]
public class PFPTests
{
  private const int Portal = 2;
  private const string Key = "PFP-TEST-KEY";
  private const string Source = "01";

  private static PaymentAuthorization Pfp { get { return new PFPPaymentFactory().PaymentAuthorization; } }

  /// <summary>
  /// The optional cvv2 lets the dual authorization test send a short value.
  /// </summary>
  private static CreditCardPaymentParameter Card(string number, string cvv2 = "123")
  {
    return new CreditCardPaymentParameter {
      PortalID = Portal, Key = Key, ThirdParty = "PFP", ExternalSource = Source, CustomerNumber = "100001",
      AccountNumber = "01", TransactionCode = "CC", Amount = 25.00, ZIPCode = "12345", Address = "1 Main St",
      CreditCardNumber = TestCrypto.Encrypt(number), ExpiryDate = TestCrypto.Encrypt("1230"),
      CardHolderName = TestCrypto.Encrypt("Pat Payer"), CVV2 = TestCrypto.Encrypt(cvv2) };
  }

  /// <summary>
  /// pkUtl045 defaults to 0 for payments that posted no UTL045 row.
  /// </summary>
  private static PaymentAuthorizationReturn Void(string pnref, int pkUtl045 = 0)
  {
    return Pfp.VoidPayment(new TransactionVoidParameter {
      PortalID = Portal, Key = Key, ThirdParty = "PFP", ExternalSource = Source, TransactionID = pnref, Amount = 25.00,
      PK_UTL045 = pkUtl045 });
  }

  private static object Utl045(string column, string pnref)
  {
    // Callers pass a fixed column name and the reference is bound as @p0; the declined return
    // tests expect null when no row carries the reference.
    return TestDb.Scalar("SELECT " + column + " FROM cis.UTL045 WHERE C_EXTREFERENCE = @p0", pnref);
  }

  [Fact]
  public void SaleOfAValidCardIsApproved()
  {
    PaymentAuthorizationReturn r = Pfp.ProcessCreditCard(Card("4111111111111111"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("0", r.ResultCode);
    Assert.False(string.IsNullOrEmpty(r.AdditionalData));
    Assert.False(string.IsNullOrEmpty(r.AuthCode));
  }

  [Fact]
  public void SaleOfACardFailingLuhnIsDeclined()
  {
    PaymentAuthorizationReturn r = Pfp.ProcessCreditCard(Card("4111111111111112"));
    Assert.False(r.WasApproved);
    Assert.Equal("23", r.ResultCode);
  }

  [Fact]
  public void DualAuthorizationCapturesAndVoidsAFailingCvv2()
  {
    TestHost.SetAppSetting("IsPFPDualAuthorization", "true");
    try
    {
      // a passing CVV2 is captured; a failing one is voided (void result 0) and not approved
      Assert.True(Pfp.ProcessCreditCard(Card("4111111111111111")).WasApproved);
      // A two-digit CVV2 is the failing case.
      PaymentAuthorizationReturn voided = Pfp.ProcessCreditCard(Card("4111111111111111", "12"));
      // ResultCode is the void's own result, so "0" here means the void went through, not the
      // sale.
      Assert.Equal("0", voided.ResultCode);
      Assert.False(voided.WasApproved);
      Assert.Contains("voided", voided.ResultText);
    }
    finally
    {
      TestHost.SetAppSetting("IsPFPDualAuthorization", "false");
    }
  }

  [Fact]
  public void ECheckSaleIsApproved()
  {
    PaymentAuthorizationReturn r = Pfp.ProcessECheck(new ECheckPaymentParameter {
      PortalID = Portal, Key = Key, ThirdParty = "PFP", ExternalSource = Source, CustomerNumber = "100001",
      AccountNumber = "01", TransactionCode = "CK", Amount = 30.00, Name = "Pat Payer", CheckType = "1",
      RoutingNumber = "011000015", CheckAccountNumber = "123456789", CheckNumber = "1001", SS = "123456789" });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.False(string.IsNullOrEmpty(r.AdditionalData));
  }

  [Fact]
  public void VoidOfASettledSaleIsCredited()
  {
    // a sale settles at once: the inquiry leads to a credit (a void of it would be refused)
    CreditCardPaymentParameter card = Card("4111111111111111");
    card.InsertUTL045 = true;
    PaymentAuthorizationReturn sale = Pfp.ProcessCreditCard(card);
    // The UTL045 key comes from the row the sale posted. The answer carries a new reference for
    // the credit, and the sale's row is flagged L_VOIDED = 'Y'.
    PaymentAuthorizationReturn r = Void(sale.AdditionalData, Convert.ToInt32(Utl045("I_UTL045PK", sale.AdditionalData)));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.NotEqual(sale.AdditionalData, r.AdditionalData);
    Assert.Equal("Y", Utl045("L_VOIDED", sale.AdditionalData));
  }

  [Fact]
  public void VoidOfAnUnsettledAuthorizationIsVoided()
  {
    // the token's zero-amount authorization stays unsettled: the inquiry leads to a void (a credit would be refused)
    PaymentAuthorizationReturn token = Pfp.CreateCCRecurringToken(Card("4111111111111111"));
    // The token's ResultValue is the reference that gets voided; a second void of the same
    // reference must fail.
    Assert.True(Void(token.ResultValue).WasApproved);
    Assert.False(Void(token.ResultValue).WasApproved);
  }

  [Fact]
  public void VoidOfAnUnknownReferenceFails()
  {
    Assert.False(Void("PNOSUCHREF01").WasApproved);
  }

  [Fact]
  public void TokenCreateValidatesTheCard()
  {
    PaymentAuthorizationReturn r = Pfp.CreateCCRecurringToken(Card("4111111111111111"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.False(string.IsNullOrEmpty(r.ResultValue));
    // A number failing the Luhn check gets no token.
    Assert.False(Pfp.CreateCCRecurringToken(Card("4111111111111112")).WasApproved);
  }

  [Fact]
  public void RecurringSaleReferencesTheToken()
  {
    string token = Pfp.CreateCCRecurringToken(Card("5555555555554444")).ResultValue;
    RecurringPaymentParameter p = new RecurringPaymentParameter {
      PortalID = Portal, Key = Key, ThirdParty = "PFP", ExternalSource = Source, CustomerNumber = "100001",
      AccountNumber = "01", TransactionCode = "CC", Amount = 12.50, RecurringID = token };
    PaymentAuthorizationReturn r = Pfp.ProcessRecurringCreditCard(p);
    Assert.True(r.WasApproved, r.ResultText);
    Assert.False(string.IsNullOrEmpty(r.AuthCode));
    // A reference that was never issued must not be charged.
    p.RecurringID = "PNOSUCHREF01";
    Assert.False(Pfp.ProcessRecurringCreditCard(p).WasApproved);
  }

  /// <summary>
  /// Stores customer, account, browser, user, the UTL045 flag and C_TRANSCODE under a fresh id,
  /// then returns with the posted pairs; the 40.00 amount is what the approved test looks for.
  /// </summary>
  private static PaymentAuthorizationReturn Return(params string[] posted)
  {
    double id = DataUtilities.GetCounter(Portal, Key, Source);
    string[] stored = { "C_CUSTOMER", "100001", "C_ACCOUNT", "01", "C_BROWSERINFO", "token", "C_USERID", "web",
      "L_INSERTUTL045", "true", "C_TRANSCODE", "CC" };
    for (int i = 0; i < stored.Length; i += 2) DataUtilities.AddParameter(Portal, Key, Source, id, stored[i], stored[i + 1]);
    List<PaymentParameterList> values = new List<PaymentParameterList>();
    for (int i = 0; i < posted.Length; i += 2) values.Add(new PaymentParameterList { Key = posted[i], Value = posted[i + 1] });
    return Pfp.ProcessReturn(new ProcessPayment {
      PortalID = Portal, Key = Key, ExternalSource = Source, UniqueId = id, Amount = 40.00, TransactionID = 1,
      AuthorizationValues = values });
  }

  [Fact]
  public void HostedPageReturnApproved()
  {
    // "R" followed by eleven hex digits gives a fresh twelve-character reference per run, so rows
    // never collide.
    string pnref = "R" + Guid.NewGuid().ToString("N").Substring(0, 11);
    PaymentAuthorizationReturn r = Return("result", "0", "pnref", pnref, "authcode", "123456");
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(pnref, r.AdditionalData);
    // Only the size of the posted amount is checked, not its sign.
    Assert.Equal(40.00m, Math.Abs(Convert.ToDecimal(Utl045("Y_AMOUNT", pnref))));
  }

  [Fact]
  public void HostedPageReturnDeclinedWithoutAuthCode()
  {
    string pnref = "R" + Guid.NewGuid().ToString("N").Substring(0, 11);
    // result "12" declines and posts no row; the second return sends only a pnref with no result
    // and is not approved either.
    PaymentAuthorizationReturn r = Return("result", "12", "pnref", pnref);
    Assert.False(r.WasApproved);
    Assert.Equal("12", r.ResultCode);
    Assert.Null(Utl045("I_UTL045PK", pnref));
    pnref = "R" + Guid.NewGuid().ToString("N").Substring(0, 11);
    Assert.False(Return("pnref", pnref).WasApproved);
    Assert.Null(Utl045("I_UTL045PK", pnref));
  }

  [Fact]
  public void FeesChargedByTheUtilityLeaveTheDonationOutOfThePayment()
  {
    TestHost.SetAppSetting("FeesChargedByUtility", "true");
    try
    {
      // The same sale runs with dual authorization off and then on, and both paths must post the
      // same amount.
      foreach (string dual in new[] { "false", "true" })
      {
        TestHost.SetAppSetting("IsPFPDualAuthorization", dual);
        CreditCardPaymentParameter card = Card("4111111111111111");
        card.InsertUTL045 = true;
        card.FeeAmount = 2.00;
        card.DonationAmount = 5.00;
        card.DebitTransCode = "DDB";
        card.CreditTransCode = "DCR";
        PaymentAuthorizationReturn r = Pfp.ProcessCreditCard(card);
        Assert.True(r.WasApproved, r.ResultText);
        // -22.00 matches 25.00 with the 5.00 donation taken out and the 2.00 fee kept, 25 - 5 + 2
        // = 22, negated; only the CC-coded row is read.
        Assert.Equal(-22.00m, TestDb.Scalar("SELECT Y_AMOUNT FROM cis.UTL045 WHERE C_EXTREFERENCE = @p0 AND C_TRANSCODE = 'CC'", r.AdditionalData));
      }
    }
    finally
    {
      TestHost.SetAppSetting("IsPFPDualAuthorization", "false");
      TestHost.SetAppSetting("FeesChargedByUtility", "false");
    }
  }
}
