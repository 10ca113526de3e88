namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  public class SQLServer : ExternalAppDABase
  {
    public SQLServer(string connectionString, string schema) : base(connectionString, schema) { }
  }
}
