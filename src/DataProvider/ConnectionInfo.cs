using System;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// Where a portal's customer system lives: back-end type ("ORACLE" | "SQLSERVER"), connection string and schema.
  /// </summary>
  public class ExternalConnectionInfo
  {
    public string BackEndType { get; set; }
    public string ConnectionString { get; set; }
    public string Schema { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// A portal's processor: its provider code, URLs and ids.
  /// </summary>
  public class PaymentGatewayConnectionInfo
  {
    public bool IsFilled { get; set; }
    public string ThirdParty { get; set; }
    public string Url1 { get; set; }
    public string Url2 { get; set; }
    public string Url3 { get; set; }
    public string Url4 { get; set; }
    public string Url5 { get; set; }
    public string Id1 { get; set; }
    public string Id2 { get; set; }
    public string Id3 { get; set; }
    public string Id4 { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }
}
