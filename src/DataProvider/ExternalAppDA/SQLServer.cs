using System.Data.Common;

namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  public class SQLServer : ExternalAppDABase
  {
    public SQLServer(string connectionString, string schema) : base(connectionString, schema) { }

    protected override string Marker { get { return "@"; } }

    protected override DbConnection CreateNativeConnection(string connectionString)
    {
      return new System.Data.SqlClient.SqlConnection(connectionString);
    }
  }
}
