/*
 * SQL Server back-end of the customer-system access. ExternalAppDABase holds the shared SQL; this
 * class supplies the '@' parameter marker and a SqlClient connection.
 */
using System.Data.Common;

namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  public class SQLServer : ExternalAppDABase
  {
    public SQLServer(string connectionString, string schema) : base(connectionString, schema) { }

    protected override string Marker { get { return "@"; } }

    /// <summary>
    /// A copy made for another connection string keeps this schema.
    /// </summary>
    protected override ExternalAppDABase OnConnection(string connectionString)
    {
      return new SQLServer(connectionString, Schema);
    }

    protected override DbConnection CreateNativeConnection(string connectionString)
    {
      return new System.Data.SqlClient.SqlConnection(connectionString);
    }
  }
}
