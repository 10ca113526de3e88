using System.Configuration;
using System.Data;
using Npgsql;

/// <summary>
/// Reads and writes the test database directly (the connection of App.config), to check what a call stored.
/// Arguments are bound in order as @p0, @p1, ...
/// </summary>
public static class TestDb
{
  public static object Scalar(string sql, params object[] args)
  {
    using (NpgsqlConnection cn = Open())
    using (NpgsqlCommand cmd = Command(cn, sql, args))
      return cmd.ExecuteScalar();
  }

  public static int Execute(string sql, params object[] args)
  {
    using (NpgsqlConnection cn = Open())
    using (NpgsqlCommand cmd = Command(cn, sql, args))
      return cmd.ExecuteNonQuery();
  }

  public static DataTable Table(string sql, params object[] args)
  {
    using (NpgsqlConnection cn = Open())
    using (NpgsqlCommand cmd = Command(cn, sql, args))
    {
      DataTable table = new DataTable();
      new NpgsqlDataAdapter(cmd).Fill(table);
      return table;
    }
  }

  private static NpgsqlConnection Open()
  {
    NpgsqlConnection cn = new NpgsqlConnection(ConfigurationManager.AppSettings["SqlConnectString"]);
    cn.Open();
    return cn;
  }

  private static NpgsqlCommand Command(NpgsqlConnection cn, string sql, object[] args)
  {
    NpgsqlCommand cmd = new NpgsqlCommand(sql, cn);
    for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
    return cmd;
  }
}
