/*
 * Runs the payment authorization that CyberSourcePaymentFactory builds for portal 3 through card
 * and check payments, check and card tokens, a void of a posted charge, and a token update
 * followed by a charge. Each test gets a new PaymentAuthorization from CS(). Card encrypts the
 * holder, number and expiry with TestCrypto so they arrive in the form a portal sends. The void
 * test relies on the charge having posted a cis.UTL045 row, whose key it reads with TestDb before
 * voiding. The token test chains its calls: the created token's AdditionalData becomes the
 * update's Comment2 and then the charge's RecurringID.
 */
using System;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

// CyberSource (sample portal 3) through the first commit's own code; the SDK is the in-process stand-in.
public class CyberSourceTests
{
  /// <summary>
  /// Computed once when the class is first used: the current month two years ahead, formatted MMyy
  /// (two-digit month, then two-digit year), so the approving tests send an expiry that has not
  /// passed.
  /// </summary>
  static readonly string Expiry = DateTime.Today.AddYears(2).ToString("MMyy");

  /// <summary>
  /// A new factory on every call, so no authorization state carries from one test into another.
  /// </summary>
  static PaymentAuthorization CS() { return new CyberSourcePaymentFactory().PaymentAuthorization; }

  /// <summary>
  /// Everything except the three encrypted fields is a fixed portal-3 value; callers change
  /// InsertUTL045 or Comment2 on the returned object when they need to.
  /// </summary>
  static CreditCardPaymentParameter Card(string number, string expiry)
  {
    return new CreditCardPaymentParameter
    {
      PortalID = 3, Key = "CS-TEST-KEY", ThirdParty = "CS", CustomerNumber = "100001", AccountNumber = "01",
      ExternalSource = "01", BrowserInfo = "xunit", TransactionCode = "PAY", CardType = "VIS", Amount = 25.00,
      CardHolderName = TestCrypto.Encrypt("Jane Doe"), CreditCardNumber = TestCrypto.Encrypt(number),
      ExpiryDate = TestCrypto.Encrypt(expiry)
    };
  }

  [Fact]
  public void CardPaymentIsAccepted()
  {
    PaymentAuthorizationReturn ret = CS().ProcessCreditCard(Card("4111111111111111", Expiry));
    Assert.True(ret.WasApproved, ret.ResultText);
    // The same accepting code the check payment and check token tests expect.
    Assert.Equal("100", ret.ResultCode);
  }

  [Fact]
  public void CardFailingLuhnAndExpiryIsRejectedWithTheFields()
  {
    // The number differs from the accepted one only in its last digit, which makes it fail the
    // Luhn check, and "0120" in MMyy form names a month already past; ResultText must name both
    // faults by their request field names.
    PaymentAuthorizationReturn ret = CS().ProcessCreditCard(Card("4111111111111112", "0120"));
    Assert.False(ret.WasApproved);
    Assert.Contains("card_accountNumber", ret.ResultText);
    Assert.Contains("card_expirationYear", ret.ResultText);
  }

  [Fact]
  public void ECheckIsAccepted()
  {
    PaymentAuthorizationReturn ret = CS().ProcessECheck(new ECheckPaymentParameter
    {
      PortalID = 3, Key = "CS-TEST-KEY", ThirdParty = "CS", CustomerNumber = "100001", AccountNumber = "01",
      ExternalSource = "01", BrowserInfo = "xunit", TransactionCode = "PAY", Amount = 40.00, Name = "Jane Doe",
      RoutingNumber = "021000021", CheckAccountNumber = "123456789", CheckNumber = "1001"
    });
    Assert.True(ret.WasApproved, ret.ResultText);
    Assert.Equal("100", ret.ResultCode);
  }

  [Fact]
  public void CheckTokenIsCreated()
  {
    // Token creation sends no Amount, ExternalSource or TransactionCode and is still expected to
    // approve.
    PaymentAuthorizationReturn ret = CS().CreateCheckRecurringToken(new ECheckPaymentParameter
    {
      PortalID = 3, Key = "CS-TEST-KEY", ThirdParty = "CS", CustomerNumber = "100001", AccountNumber = "01",
      Name = "Jane Doe", RoutingNumber = "021000021", CheckAccountNumber = "123456789"
    });
    Assert.True(ret.WasApproved, ret.ResultText);
    Assert.Equal("100", ret.ResultCode);
  }

  [Fact]
  public void VoidCreditsTheChargeOnce()
  {
    CreditCardPaymentParameter card = Card("5555555555554444", Expiry);
    // Asks the charge to post a cis.UTL045 row, which gives the key the void needs below.
    card.InsertUTL045 = true;
    PaymentAuthorizationReturn paid = CS().ProcessCreditCard(card);
    // TransactionID and Token are the charge's AdditionalData and AdditionalData2; PK_UTL045 is
    // found by matching C_EXTREFERENCE against that same AdditionalData.
    TransactionVoidParameter credit = new TransactionVoidParameter
    {
      PortalID = 3, Key = "CS-TEST-KEY", ThirdParty = "CS", ExternalSource = "01", BrowserInfo = "xunit",
      TransactionID = paid.AdditionalData, Token = paid.AdditionalData2, Amount = 25.00,
      PK_UTL045 = Convert.ToInt32(TestDb.Scalar("SELECT I_UTL045PK FROM cis.UTL045 WHERE C_EXTREFERENCE = @p0", paid.AdditionalData))
    };
    PaymentAuthorizationReturn ret = CS().VoidPayment(credit);
    Assert.True(ret.WasApproved, ret.ResultText);
    // The void must flag the row L_VOIDED = 'Y', and repeating the same void afterwards must be
    // refused.
    Assert.Equal("Y", TestDb.Scalar("SELECT L_VOIDED FROM cis.UTL045 WHERE I_UTL045PK = @p0", credit.PK_UTL045));
    Assert.False(CS().VoidPayment(credit).WasApproved);
  }

  [Fact]
  public void TokenIsCreatedUpdatedAndCharged()
  {
    PaymentAuthorizationReturn created = CS().CreateCCRecurringToken(Card("4111111111111111", Expiry));
    Assert.True(created.WasApproved, created.ResultText);

    CreditCardPaymentParameter update = Card("378282246310005", Expiry);
    // Comment2 carries the created token into the update, and the update's ResultValue must echo
    // that same token.
    update.Comment2 = created.AdditionalData;
    PaymentAuthorizationReturn updated = CS().UpdateCCRecurringToken(update);
    Assert.True(updated.WasApproved, updated.ResultText);
    Assert.Equal(created.AdditionalData, updated.ResultValue);

    // The charge names the token only through RecurringID and sends no card fields.
    PaymentAuthorizationReturn charged = CS().ProcessRecurringCreditCard(new RecurringPaymentParameter
    {
      PortalID = 3, Key = "CS-TEST-KEY", ThirdParty = "CS", CustomerNumber = "100001", AccountNumber = "01",
      ExternalSource = "01", BrowserInfo = "xunit", TransactionCode = "PAY", Amount = 12.50,
      RecurringID = created.AdditionalData
    });
    Assert.True(charged.WasApproved, charged.ResultText);
  }

  [Fact]
  public void UpdateOfAnUnknownTokenIsRejected()
  {
    CreditCardPaymentParameter update = Card("4111111111111111", Expiry);
    // A token that was never issued; the rejection must name
    // recurringSubscriptionInfo_subscriptionID.
    update.Comment2 = "0000000000000000";
    PaymentAuthorizationReturn ret = CS().UpdateCCRecurringToken(update);
    Assert.False(ret.WasApproved);
    Assert.Contains("recurringSubscriptionInfo_subscriptionID", ret.ResultText);
  }
}
