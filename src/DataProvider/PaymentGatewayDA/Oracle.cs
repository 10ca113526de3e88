/*
 * Oracle back-end of the gateway database. All SQL comes from PaymentGatewayDABase; this class
 * supplies only the ':' marker and an OracleClient connection.
 */
using System.Data.Common;

namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  public class Oracle : PaymentGatewayDABase
  {
    public Oracle(string connectionString, string schema) : base(connectionString, schema) { }

    protected override string Marker { get { return ":"; } }

    protected override DbConnection CreateNativeConnection(string connectionString)
    {
      return new System.Data.OracleClient.OracleConnection(connectionString);
    }
  }
}
