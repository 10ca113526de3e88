namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  public class Oracle : ExternalAppDABase
  {
    public Oracle(string connectionString, string schema) : base(connectionString, schema) { }
  }
}
