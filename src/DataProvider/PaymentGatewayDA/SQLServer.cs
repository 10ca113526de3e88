namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  public class SQLServer : PaymentGatewayDABase
  {
    public SQLServer(string connectionString, string schema) : base(connectionString, schema) { }
  }
}
