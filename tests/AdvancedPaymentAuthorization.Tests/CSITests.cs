using System;
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

/// <summary>The CSI processor (sample portal 1) against the CSI stand-in served by the host.</summary>
public class CSITests
{
  const int Portal = 1;
  const string Key = "CSI-TEST-KEY";
  static readonly string Expiry = DateTime.Now.AddYears(2).ToString("MMyy");

  /// <summary>
  /// Each access builds a new factory, so no processor state carries from one call to the next.
  /// </summary>
  static PaymentAuthorization Csi { get { return new CSIPaymentFactory().PaymentAuthorization; } }

  static CreditCardPaymentParameter Card(string number, double amount, bool insertUTL045)
  {
    return new CreditCardPaymentParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "CSI", CustomerNumber = "100001", AccountNumber = "01",
      CardHolderName = TestCrypto.Encrypt("John Smith"), CreditCardNumber = TestCrypto.Encrypt(number),
      ExpiryDate = TestCrypto.Encrypt(Expiry), CVV2 = TestCrypto.Encrypt("123"), Address = "1 Main St", City = "Austin",
      State = "TX", ZIPCode = "78701", PhoneNumber = "5125550100", CardType = "VIS", TransactionCode = "PAY",
      ExternalSource = "01", BrowserInfo = "tests", Amount = amount, InsertUTL045 = insertUTL045
    };
  }

  static int Count(string sql, params object[] args) { return Convert.ToInt32(TestDb.Scalar(sql, args)); }

  /// <summary>
  /// The PRC comes back in AdditionalData and is stored as c_extreference; counting by it and the
  /// CSI source isolates the one row a call should post.
  /// </summary>
  static int UTL045Rows(string prc) { return Count("SELECT COUNT(*) FROM cis.utl045 WHERE c_extreference = @p0 AND c_extsource = 'CSI'", prc); }

  [Fact]
  public void ApprovedCardIsLoggedAndPosted()
  {
    PaymentAuthorizationReturn r = Csi.ProcessCreditCard(Card("4111111111111111", 25.50, true));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("0", r.ResultCode);
    // ResultValue is expected to be the key of the 'S' pay006 row, and AdditionalData the external
    // reference on the 'A' row with control code '0'.
    Assert.Equal(1, Count("SELECT COUNT(*) FROM pay006 WHERE i_pay006pk = @p0 AND c_type = 'S'", int.Parse(r.ResultValue)));
    Assert.Equal(1, Count("SELECT COUNT(*) FROM pay006 WHERE c_type = 'A' AND c_extreference = @p0 AND c_controlcode = '0'", r.AdditionalData));
    // The posted utl045 amount is the payment negated: 25.50 paid becomes -25.50.
    Assert.Equal(-25.50m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0", r.AdditionalData));
  }

  [Fact]
  public void AddressAndNotesWithXmlCharactersAreSent()
  {
    CreditCardPaymentParameter card = Card("4111111111111111", 14.20, false);
    card.Address = "1 Main St & <Annex>";
    card.Notes = "R&D";
    PaymentAuthorizationReturn r = Csi.ProcessCreditCard(card);
    Assert.True(r.WasApproved, r.ResultText);
  }

  [Fact]
  public void DeclinedCardIsLoggedNotPosted()
  {
    PaymentAuthorizationReturn r = Csi.ProcessCreditCard(Card("4111111111111112", 25.50, true));
    Assert.False(r.WasApproved);
    Assert.StartsWith("N", r.ResultCode);
    // A declined call is expected to log its transaction id in brackets, followed by a space, in
    // c_browserinfo, and to post no utl045 row even though InsertUTL045 is true.
    string browserInfo = "[" + r.ResultValue + "] ";
    Assert.Equal(1, Count("SELECT COUNT(*) FROM pay006 WHERE c_type = 'A' AND c_browserinfo = @p0 AND c_controlcode = @p1", browserInfo, r.ResultCode));
    Assert.Equal(0, Count("SELECT COUNT(*) FROM cis.utl045 WHERE i_transactionid = @p0 AND c_extsource = 'CSI'", int.Parse(r.ResultValue)));
  }

  [Fact]
  public void ECheckIsApprovedAndPosted()
  {
    PaymentAuthorizationReturn r = Csi.ProcessECheck(new ECheckPaymentParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "CSI", CustomerNumber = "100001", AccountNumber = "01", Name = "John Smith",
      AccountType = "C", CheckType = "P", RoutingNumber = "111000025", CheckAccountNumber = "123456789",
      TransactionCode = "PAY", ExternalSource = "01", Amount = 40.00, InsertUTL045 = true
    });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(1, UTL045Rows(r.AdditionalData));
  }

  [Fact]
  public void FeeIsQuotedAndLogged()
  {
    // Other runs may already have logged 3.00 fees, so the test counts matching rows before the
    // call and expects exactly one more after it.
    const string logged = "SELECT COUNT(*) FROM pay006 WHERE c_callcode = 'FEE' AND c_controlcode = '0' AND y_amount = 3.00";
    int before = Count(logged);
    PaymentAuthorizationReturn r = Csi.ProcessFee(new PaymentFeeParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "CSI", CustomerNumber = "100001", AccountNumber = "01",
      PaymentMethod = "0", CardType = "VIS", CollectionMode = "1", Amount = 100
    });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(3.00, double.Parse(r.ResultValue));
    Assert.Equal(before + 1, Count(logged));
  }

  [Fact]
  public void VoidCreditsAnApprovedPaymentAndMarksUTL045()
  {
    // AdditionalData from the approved payment is both the key for finding its utl045 row and the
    // TransactionID the void credits.
    PaymentAuthorizationReturn paid = Csi.ProcessCreditCard(Card("5555555555554444", 61.25, true));
    int pk = Convert.ToInt32(TestDb.Scalar("SELECT i_utl045pk FROM cis.utl045 WHERE c_extreference = @p0", paid.AdditionalData));
    PaymentAuthorizationReturn r = Csi.VoidPayment(new TransactionVoidParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "CSI", TransactionID = paid.AdditionalData, Amount = 61.25, PK_UTL045 = pk,
      ExternalSource = "01", BrowserInfo = "tests"
    });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(61.25, double.Parse(r.ResultValue));
    Assert.Equal("Y", TestDb.Scalar("SELECT l_voided FROM cis.utl045 WHERE i_utl045pk = @p0", pk).ToString());
  }

  [Fact]
  public void RecurringChargeOnACreatedToken()
  {
    PaymentAuthorizationReturn token = Csi.CreateCCRecurringToken(Card("4111111111111111", 0, false));
    Assert.True(token.WasApproved, token.ResultText);
    PaymentAuthorizationReturn r = Csi.ProcessRecurringCreditCard(new RecurringPaymentParameter
    {
      PortalID = Portal, Key = Key, ThirdParty = "CSI", RecurringID = token.ResultValue, CustomerNumber = "100001",
      AccountNumber = "01", TransactionCode = "PAY", ExternalSource = "01", Amount = 12.00, InsertUTL045 = true
    });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(1, UTL045Rows(r.AdditionalData));
  }

  [Fact]
  public void HostedPageReturnIsLoggedAndPosted()
  {
    // The counter gives the unique id under which the stored parameters are saved; ProcessReturn
    // is expected to read them back by that id, giving customer 100003 and 33.30.
    double id = DataUtilities.GetCounter(Portal, Key, "01");
    string[] stored = { "C_CUSTOMER", "100003", "C_ACCOUNT", "02", "C_BROWSERINFO", "tests", "C_USERID", "web",
      "L_INSERTUTL045", "True", "C_TRANSACTIONCODE", "PAY", "Y_SUBMITAMOUNT", "33.30" };
    for (int i = 0; i < stored.Length; i += 2) DataUtilities.AddParameter(Portal, Key, "01", id, stored[i], stored[i + 1]);
    // A random PRC keeps the utl045 lookup below from matching rows left by earlier runs.
    string prc = "RET" + Guid.NewGuid().ToString("N").Substring(0, 12);
    PaymentAuthorizationReturn r = Csi.ProcessReturn(new ProcessPayment
    {
      PortalID = Portal, Key = Key, ExternalSource = "01", UniqueId = id,
      AuthorizationValues = new List<PaymentParameterList>
      {
        new PaymentParameterList { Key = "responsecode", Value = "2" }, new PaymentParameterList { Key = "prc", Value = prc }
      }
    });
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(-33.30m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0 AND c_customer = '100003'", prc));
  }

  [Fact]
  public void FixMissingUTL045RecsPostsAnApprovedPayment()
  {
    // InsertUTL045 false leaves the approved payment without a utl045 row, which the first
    // assertion confirms before the repair runs.
    PaymentAuthorizationReturn paid = Csi.ProcessCreditCard(Card("4111111111111111", 18.75, false));
    Assert.Equal(0, UTL045Rows(paid.AdditionalData));
    PaymentAuthorizationReturn r = Csi.FixMissingUTL045Recs(Portal, Key, DateTime.Now, DateTime.Now, "PAY");
    Assert.Equal(1, UTL045Rows(paid.AdditionalData));
    // The repair covers all of today's payments, so it may also post rows for other approved
    // payments; the test therefore asks for at least one.
    Assert.True(int.Parse(r.AdditionalData) >= 1);
  }
}
