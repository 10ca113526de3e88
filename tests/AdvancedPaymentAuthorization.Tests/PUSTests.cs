/*
 * Runs the payment authorization from PUSPaymentFactory on portal 4 through card and check
 * payments, a fee quote, card and check tokens with charges against them, and the choice between
 * per-account-type URLs. Card, Check and Recurring build the three parameter kinds from fixed
 * portal-4 values. Card takes the customer so the URL test can pick either account. The URL test
 * turns UseSeparateUrlsForCOandREAccounts on and restores it to "false" in finally.
 */
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

/// <summary>
/// Paymentus through its factory on sample portal 4, against the stand-in pus.ashx on the host. Runs alone:
/// it changes a setting of the process (TestHost.SetAppSetting), which other classes read meanwhile.
/// </summary>
[Collection("Settings")]
public class PUSTests
{
  private static PaymentAuthorization Pus { get { return new PUSPaymentFactory().PaymentAuthorization; } }

  private static CreditCardPaymentParameter Card(string number, string expiry, string customer = "100001")
  {
    return new CreditCardPaymentParameter
    {
      PortalID = 4, Key = "PUS-TEST-KEY", ThirdParty = "PUS", CustomerNumber = customer, AccountNumber = "01",
      ExternalSource = "01", CardHolderName = TestCrypto.Encrypt("Pat Payer"), CreditCardNumber = TestCrypto.Encrypt(number),
      ExpiryDate = TestCrypto.Encrypt(expiry), CVV2 = TestCrypto.Encrypt("123"), CardType = "VISA",
      Address = "1 Main St", City = "Springfield", State = "IL", ZIPCode = "62701-0001", PhoneNumber = "(217) 555-0100",
      TransactionCode = "PAY", Amount = 25.00
    };
  }

  private static ECheckPaymentParameter Check(string routing)
  {
    return new ECheckPaymentParameter
    {
      PortalID = 4, Key = "PUS-TEST-KEY", ThirdParty = "PUS", CustomerNumber = "100001", AccountNumber = "01",
      Name = "Pat Payer", RoutingNumber = routing, CheckAccountNumber = "987654321", AccountType = "CHECKING",
      ZIPCode = "62701", PhoneNumber = "2175550100", TransactionCode = "PAY", Amount = 40.00
    };
  }

  private static RecurringPaymentParameter Recurring(string token)
  {
    return new RecurringPaymentParameter
    {
      PortalID = 4, Key = "PUS-TEST-KEY", ThirdParty = "PUS", CustomerNumber = "100001", AccountNumber = "01",
      RecurringID = token, TransactionCode = "PAY", Amount = 15.00
    };
  }

  [Fact]
  public void CardPaymentAccepted()
  {
    PaymentAuthorizationReturn r = Pus.ProcessCreditCard(Card("4111111111111111", "1230"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("0", r.ResultCode);
    // ResultValue is the amount with two decimals, 25.00. With separate URLs off, ResultText must
    // not carry the "(... accounts)" tag that the URL test looks for.
    Assert.Equal("25.00", r.ResultValue);
    Assert.False(string.IsNullOrEmpty(r.AdditionalData));
    Assert.DoesNotContain("accounts)", r.ResultText);
  }

  [Fact]
  public void SeparateUrlsSendCommercialAndResidentialAccountsToUrl3AndUrl4()
  {
    TestHost.SetAppSetting("UseSeparateUrlsForCOandREAccounts", "true");
    try
    {
      // Customer 100002 is the CO account read in the account type test, so its payment goes to
      // the CO URL, while 100001 goes to the RE one.
      Assert.Contains("(CO accounts)", Pus.ProcessCreditCard(Card("4111111111111111", "1230", "100002")).ResultText);
      Assert.Contains("(RE accounts)", Pus.ProcessCreditCard(Card("4111111111111111", "1230", "100001")).ResultText);
    }
    finally
    {
      TestHost.SetAppSetting("UseSeparateUrlsForCOandREAccounts", "false");
    }
  }

  [Fact]
  public void CardPaymentDeclinedNamesItsErrors()
  {
    PaymentAuthorizationReturn r = Pus.ProcessCreditCard(Card("4111111111111112", "0120"));
    Assert.False(r.WasApproved);
    Assert.Equal("-1", r.ResultCode);
    // Each error name is followed by "; " and the list ends with ")", so both card faults appear
    // in this order.
    Assert.Contains("INVALID_CARD_NUMBER; CARD_EXPIRED; )", r.ResultText);
  }

  [Fact]
  public void ECheckAcceptedOnlyWithNineDigitRouting()
  {
    PaymentAuthorizationReturn r = Pus.ProcessECheck(Check("021000021"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("40.00", r.ResultValue);
    // A four-digit routing number is refused.
    r = Pus.ProcessECheck(Check("0210"));
    Assert.False(r.WasApproved);
    Assert.Contains("INVALID_ROUTING_NUMBER", r.ResultText);
  }

  [Fact]
  public void FeeQuoted()
  {
    PaymentAuthorizationReturn r = Pus.ProcessFee(new PaymentFeeParameter
    {
      PortalID = 4, Key = "PUS-TEST-KEY", ThirdParty = "PUS", CustomerNumber = "100001", AccountNumber = "01",
      PaymentMethod = "CC", CardType = "VISA", Amount = 100.00
    });
    Assert.True(r.WasApproved, r.ResultText);
    // A 100.00 VISA payment is quoted a 3.00 fee, and AdditionalData carries the total, 100 + 3 =
    // 103.00.
    Assert.Equal("3.00", r.ResultValue);
    Assert.Equal("103.00", r.AdditionalData);
  }

  [Fact]
  public void CardTokenCreatedThenCharged()
  {
    PaymentAuthorizationReturn token = Pus.CreateCCRecurringToken(Card("4111111111111111", "1230"));
    Assert.True(token.WasApproved, token.ResultText);
    // The token answer describes the card: its kind, the number masked to its last four digits,
    // and the expiry 1230 reordered as year then month, 30-12.
    Assert.Equal("CC", token.AdditionalData);
    Assert.Equal("************1111", token.AdditionalData2);
    Assert.Equal("30-12", token.AuthCode);

    PaymentAuthorizationReturn r = Pus.ProcessRecurringCreditCard(Recurring(token.ResultValue));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("15.00", r.ResultValue);
    // A token that was never issued must not be charged.
    Assert.False(Pus.ProcessRecurringCreditCard(Recurring("T-NEVER-ISSUED")).WasApproved);
  }

  [Fact]
  public void CheckTokenCreatedThenCharged()
  {
    PaymentAuthorizationReturn token = Pus.CreateCheckRecurringToken(Check("021000021"));
    Assert.True(token.WasApproved, token.ResultText);
    Assert.Equal("EC", token.AdditionalData);
    // The check account 987654321 is masked to its last four digits behind five stars.
    Assert.Equal("*****4321", token.AdditionalData2);

    PaymentAuthorizationReturn r = Pus.ProcessRecurringCheck(Recurring(token.ResultValue));
    Assert.True(r.WasApproved, r.ResultText);
    // The charge against a check token names the EC profile in ResultText.
    Assert.Contains("EC profile", r.ResultText);
  }
}
