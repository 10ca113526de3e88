/*
 * Runs the VIM processor directly through its factory, without the web methods, for card sales,
 * hosted-page returns and the fee. It reuses the request builders and the Utl045 lookup of
 * FISTests, so an approved sale or return is also checked by the payment row it posts.
 */
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using Xunit;

public class VIMTests
{
  const int Portal = 6;
  const string Key = "VIM-TEST-KEY";

  /// <summary>
  /// Each access builds a new factory and processor, so no processor instance is shared between
  /// tests.
  /// </summary>
  static PaymentAuthorization VIM { get { return new VIMPaymentFactory().PaymentAuthorization; } }

  [Fact]
  public void CardApproved()
  {
    PaymentAuthorizationReturn r = VIM.ProcessCreditCard(FISTests.Card(Portal, Key, "VIM", "4111111111111111"));
    Assert.True(r.WasApproved, r.ResultText);
    // The posted row is found by the transaction id returned in AdditionalData, and its amount is
    // stored negated.
    Assert.Equal(-10.5m, FISTests.Utl045(r.AdditionalData));
    Assert.Equal("0", r.ResultCode);
    Assert.NotEmpty(r.AuthCode);
  }

  [Fact]
  public void CardFailingLuhnDeclined()
  {
    // The number differs from the approved one only in its last digit, which breaks the Luhn check
    // digit.
    PaymentAuthorizationReturn r = VIM.ProcessCreditCard(FISTests.Card(Portal, Key, "VIM", "4111111111111112"));
    Assert.False(r.WasApproved);
    Assert.Equal("DECLINED", r.ResultCode);
  }

  [Fact]
  public void ReturnApproved()
  {
    PaymentAuthorizationReturn r = VIM.ProcessReturn(FISTests.Return(Portal, Key, "ssl_result", "0",
      "ssl_result_message", "APPROVAL", "ssl_approval_code", "CVI123", "ssl_txn_id", "131226A901"));
    // The posting is looked up by the ssl_txn_id sent in the return.
    Assert.Equal(-10.5m, FISTests.Utl045("131226A901"));
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("CVI123", r.AuthCode);
  }

  [Fact]
  public void ReturnDeclined()
  {
    PaymentAuthorizationReturn r = VIM.ProcessReturn(FISTests.Return(Portal, Key, "ssl_result", "1",
      "ssl_result_message", "DECLINED", "ssl_txn_id", "131226A902"));
    Assert.False(r.WasApproved);
    Assert.Equal("DECLINED", r.ResultCode);
  }

  [Fact]
  public void FeeIsTheConfiguredDefault()
  {
    PaymentAuthorizationReturn r = VIM.ProcessFee(new PaymentFeeParameter { PortalID = Portal, Key = Key, Amount = 10 });
    // The amount of 10 does not change the fee: it equals Manager's default fee, compared as the
    // text that ToString gives.
    Assert.Equal(Manager.GetDefaultFeeAmount().ToString(), r.ResultValue);
  }
}
