namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  public class Oracle : PaymentGatewayDABase
  {
    public Oracle(string connectionString, string schema) : base(connectionString, schema) { }
  }
}
