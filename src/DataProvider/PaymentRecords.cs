using System;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// A stored payment method of a customer account.
  /// </summary>
  public class PaymentHistoryItem
  {
    public long ID { get; set; }
    public string Customer { get; set; }
    public string Account { get; set; }
    public string CCToken { get; set; }
    public string ECToken { get; set; }
    public string Info { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// One customer account's share of a split payment.
  /// </summary>
  public class CustomerAccountPayment
  {
    public string Customer { get; set; }
    public string Account { get; set; }
    public double Amount { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// A stored bank account profile.
  /// </summary>
  public class ECheckPaymentProfile
  {
    public string AccountNumber { get; set; }
    public string RoutingNumber { get; set; }
    public bool IsFilled { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// The customer system's settings (SYS001) that the stored profiles are read with.
  /// </summary>
  public class SYS001Info
  {
    public bool IsFilled { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// One row of the PAY006 log.
  /// </summary>
  public class PAY006Info
  {
    public int PAY006PK { get; set; }
    public int PortalID { get; set; }
    public string CustomerNumber { get; set; }
    public string AccountNumber { get; set; }
    public string Type { get; set; }
    public string CallCode { get; set; }
    public string ThirdParty { get; set; }
    public string ControlCode { get; set; }
    public string BrowserInfo { get; set; }
    public string ExternalReference { get; set; }
    public DateTime PaymentDate { get; set; }
    public double Amount { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }
}
