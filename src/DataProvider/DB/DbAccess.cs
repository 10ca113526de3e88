using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Advanced.WebService.PaymentGateway.DataProvider.DB
{
  /// <summary>
  /// What the Oracle and SQL Server classes of both data-access families share: the connection, the
  /// parameter marker and the schema prefix. AppSetting DbProvider = "Npgsql" runs both families on
  /// PostgreSQL; without it each class uses its own provider.
  /// </summary>
  public abstract class DbAccess
  {
    protected readonly string ConnectionString;
    protected readonly string Schema;

    protected DbAccess(string connectionString, string schema)
    {
      ConnectionString = connectionString;
      Schema = schema;
    }

    /// <summary>"@" for SQL Server, ":" for Oracle.</summary>
    protected abstract string Marker { get; }

    /// <summary>The back-end's own provider.</summary>
    protected abstract DbConnection CreateNativeConnection(string connectionString);

    protected DbConnection OpenConnection()
    {
      DbConnection cn = "Npgsql".Equals(ConfigurationManager.AppSettings["DbProvider"], StringComparison.OrdinalIgnoreCase)
        ? new NpgsqlConnection(ConnectionString)
        : CreateNativeConnection(ConnectionString);
      cn.Open();
      return cn;
    }

    /// <summary>A parameter's name with the back-end's marker.</summary>
    protected string P(string name)
    {
      return Marker + name;
    }

    /// <summary>A table's name with the schema, where one is set.</summary>
    protected string T(string table)
    {
      return string.IsNullOrEmpty(Schema) ? table : Schema + "." + table;
    }

    /// <summary>A command over an open connection; args are name, value pairs (names without marker).</summary>
    protected DbCommand Command(DbConnection cn, string sql, params object[] args)
    {
      DbCommand cmd = cn.CreateCommand();
      cmd.CommandText = sql;
      for (int i = 0; i + 1 < args.Length; i += 2)
      {
        DbParameter p = cmd.CreateParameter();
        p.ParameterName = (string)args[i];
        p.Value = args[i + 1] ?? DBNull.Value;
        cmd.Parameters.Add(p);
      }
      return cmd;
    }

    protected DataSet Fill(string sql, params object[] args)
    {
      using (DbConnection cn = OpenConnection())
      using (DbCommand cmd = Command(cn, sql, args))
      {
        DataSet ds = new DataSet();
        DataTable table = new DataTable("Table");
        using (DbDataReader reader = cmd.ExecuteReader()) table.Load(reader);
        // column names as the callers read them (PostgreSQL returns unquoted names in lower case)
        foreach (DataColumn column in table.Columns) column.ColumnName = column.ColumnName.ToUpperInvariant();
        ds.Tables.Add(table);
        return ds;
      }
    }

    protected object Scalar(string sql, params object[] args)
    {
      using (DbConnection cn = OpenConnection())
      using (DbCommand cmd = Command(cn, sql, args))
        return cmd.ExecuteScalar();
    }

    protected int Execute(string sql, params object[] args)
    {
      using (DbConnection cn = OpenConnection())
      using (DbCommand cmd = Command(cn, sql, args))
        return cmd.ExecuteNonQuery();
    }
  }
}
