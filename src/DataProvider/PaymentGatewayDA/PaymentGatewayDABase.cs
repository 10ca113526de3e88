/*
 * Runs the gateway database's SQL for both back-ends. Each method builds its statement, passes
 * values as name, value pairs, and either maps rows onto the service's model objects or returns
 * the DataSet itself. PAY006 is the central log, and queries for approved payments keep to A rows
 * whose control code is the Approved constant. Payment splits and postback values are replaced by
 * deleting the old set and inserting the new one. Both steps run in one transaction on a
 * connection from OpenConnection, with Run tying each statement to it. Only CreateLogEntry and
 * InsertPaymentData catch and log exceptions; no other method here does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Advanced.WebService.PaymentGateway.DataProvider.DB;


namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  /// <summary>
  /// The SQL both back-ends share; Oracle and SQLServer differ in provider and parameter marker.
  /// </summary>
  public abstract partial class PaymentGatewayDABase : DbAccess, IPaymentGatewayDA
  {
    /// <summary>The result code the service logs for an approved transaction.</summary>
    private const string Approved = "0";

    protected PaymentGatewayDABase(string connectionString, string schema) : base(connectionString, schema) { }

    // The new row's id comes back through RETURNING (PostgreSQL, the back-end both families run on here).
    public virtual int CreateLogEntry(int portalID, string key, string customer, string account, string type, string callCode, string thirdParty, string resultCode, string browserInfo, double amount, int parentTransaction, string extReference, string extSource)
    {
      // Any exception is logged and turned into -1, so callers check for -1 before using the
      // result as a parent transaction.
      try
      {
        // The row's T_DATETIME is the server's local time at insert, not a time supplied by the
        // caller.
        string sql = "INSERT INTO " + T("PAY006") + " (PortalID, C_CUSTOMER, C_ACCOUNT, C_TYPE, T_DATETIME, C_CALLCODE, C_THIRDPARTY, " +
          "C_CONTROLCODE, C_BROWSERINFO, Y_AMOUNT, I_PARENTTRANS, C_EXTREFERENCE, C_EXTSOURCE) VALUES (" +
          P("portalID") + ", " + P("customer") + ", " + P("account") + ", " + P("type") + ", " + P("now") + ", " + P("callCode") + ", " +
          P("thirdParty") + ", " + P("resultCode") + ", " + P("browserInfo") + ", " + P("amount") + ", " + P("parent") + ", " +
          P("extReference") + ", " + P("extSource") + ") RETURNING I_PAY006PK";
        return Convert.ToInt32(Scalar(sql, "portalID", portalID, "customer", customer, "account", account, "type", type,
          "now", DateTime.Now, "callCode", callCode, "thirdParty", thirdParty, "resultCode", resultCode, "browserInfo", browserInfo,
          "amount", amount, "parent", parentTransaction, "extReference", extReference, "extSource", extSource));
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog("PaymentGatewayDA::CreateLogEntry Exception: " + ex.Message, TraceEventType.Error, "Error");
        return -1;
      }
    }

    /// <summary>The codes of a processor and their texts; English where the language has none.</summary>
    public virtual Dictionary<string, string> GetResponseCodes(string thirdParty, int portalID, string lang)
    {
      string sql = "SELECT C_CODE, C_DESCRIPTION FROM " + T("RESPONSECODE") + " WHERE C_THIRDPARTY = " + P("thirdParty") +
        " AND PortalID = " + P("portalID") + " AND C_LANG = " + P("lang");
      DataTable table = Fill(sql, "thirdParty", thirdParty, "portalID", portalID, "lang", lang).Tables[0];
      // Falls back to English only when the requested language has no rows at all. A null language
      // also falls back, since null differs from "EN". A language with some codes is not topped up
      // from English.
      if (table.Rows.Count == 0 && lang != "EN")
        table = Fill(sql, "thirdParty", thirdParty, "portalID", portalID, "lang", "EN").Tables[0];

      // Lookups ignore case and keys are trimmed; if two rows trim to the same code, the later row
      // wins.
      Dictionary<string, string> codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      foreach (DataRow row in table.Rows) codes[row["C_CODE"].ToString().Trim()] = row["C_DESCRIPTION"].ToString();
      return codes;
    }

    public virtual string GetResponseDesc(string thirdParty, int portalID, string lang, string code)
    {
      string description;
      // Loads the whole code table on every call. A null code is looked up as "", and a miss
      // returns "".
      return GetResponseCodes(thirdParty, portalID, lang).TryGetValue((code ?? "").Trim(), out description) ? description : "";
    }

    public virtual int GetCSIOrganizationID(int portalID)
    {
      object id = Scalar("SELECT I_ORGANIZATIONID FROM " + T("PAYMENTGATEWAYCONNECTION") + " WHERE PortalID = " + P("portalID"),
        "portalID", portalID);
      // Returns -1 when the portal has no connection row or the column is NULL.
      return id == null || id == DBNull.Value ? -1 : Convert.ToInt32(id);
    }

    /// <summary>The approved payments (A rows of card and check payments) logged between the two dates.</summary>
    public virtual DataSet GetPAY006Recs(int portalID, DateTime from, DateTime to)
    {
      // Both ends of the range are inclusive here, unlike Approvals, which excludes the end time.
      return Fill("SELECT * FROM " + T("PAY006") + " WHERE PortalID = " + P("portalID") + " AND C_TYPE = 'A'" +
        " AND C_CALLCODE IN ('TRC', 'TRQ') AND C_CONTROLCODE = " + P("approved") +
        " AND T_DATETIME >= " + P("from") + " AND T_DATETIME <= " + P("to") + " ORDER BY I_PAY006PK",
        "portalID", portalID, "approved", Approved, "from", from, "to", to);
    }

    public virtual ECheckPaymentProfile RetrieveECheckProfile(int profileId, SYS001Info sys001Info)
    {
      ECheckPaymentProfile profile = new ECheckPaymentProfile();
      DataTable table = Fill("SELECT C_ACCOUNTNUMBER, C_ROUTINGNUMBER FROM " + T("ECHECKPROFILE") + " WHERE I_PROFILEID = " + P("id"),
        "id", profileId).Tables[0];
      // Only the first row is read; IsFilled stays unset when the profile ID has no row.
      if (table.Rows.Count > 0)
      {
        profile.AccountNumber = table.Rows[0]["C_ACCOUNTNUMBER"].ToString();
        profile.RoutingNumber = table.Rows[0]["C_ROUTINGNUMBER"].ToString();
        profile.IsFilled = true;
      }
      return profile;
    }

    /// <summary>The customer accounts' shares stored for one payment (empty when none).</summary>
    public virtual List<CustomerAccountPayment> GetPaymentData(int portalID, string key, string extSource, double uniqueId)
    {
      List<CustomerAccountPayment> items = new List<CustomerAccountPayment>();
      DataTable table = Fill("SELECT C_CUSTOMER, C_ACCOUNT, Y_AMOUNT FROM " + T("PAYMENTSPLIT") + " WHERE PortalID = " + P("portalID") +
        " AND C_EXTSOURCE = " + P("extSource") + " AND N_UNIQUEID = " + P("uniqueId"),
        "portalID", portalID, "extSource", extSource ?? "", "uniqueId", uniqueId).Tables[0];
      foreach (DataRow row in table.Rows)
        items.Add(new CustomerAccountPayment { Customer = row["C_CUSTOMER"].ToString(), Account = row["C_ACCOUNT"].ToString(), Amount = Convert.ToDouble(row["Y_AMOUNT"]) });
      return items;
    }

    /// <summary>Stores a payment's split, replacing one stored before under the same unique id.</summary>
    public virtual bool InsertPaymentData(int portalID, string key, string extSource, double uniqueId, List<CustomerAccountPayment> items)
    {
      try
      {
        // The delete and the inserts share one transaction. If a step fails, Commit is never
        // reached, the transaction is disposed uncommitted, and the exception is logged, so the
        // earlier split is not replaced by a partial one.
        using (DbConnection cn = OpenConnection())
        using (DbTransaction tx = cn.BeginTransaction())
        {
          Run(cn, tx, "DELETE FROM " + T("PAYMENTSPLIT") + " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE = " + P("extSource") +
            " AND N_UNIQUEID = " + P("uniqueId"), "portalID", portalID, "extSource", extSource ?? "", "uniqueId", uniqueId);
          // A null or empty list only deletes, which clears the stored split.
          foreach (CustomerAccountPayment item in items ?? new List<CustomerAccountPayment>())
            Run(cn, tx, "INSERT INTO " + T("PAYMENTSPLIT") + " (PortalID, C_EXTSOURCE, N_UNIQUEID, C_CUSTOMER, C_ACCOUNT, Y_AMOUNT) VALUES (" +
              P("portalID") + ", " + P("extSource") + ", " + P("uniqueId") + ", " + P("customer") + ", " + P("account") + ", " + P("amount") + ")",
              "portalID", portalID, "extSource", extSource ?? "", "uniqueId", uniqueId, "customer", item.Customer, "account", item.Account, "amount", item.Amount);
          tx.Commit();
        }
        return true;
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog("PaymentGatewayDA::InsertPaymentData Exception: " + ex.Message, TraceEventType.Error, "Error");
        return false;
      }
    }

    /// <summary>
    /// Stores a payment method. The tokens arrive as the portal sends them (encrypted with its PA defaults,
    /// which come along) and are stored as given.
    /// </summary>
    public virtual bool AddCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item, string encKey, int iteration, string salt, string vector)
    {
      // The portal key is checked first; with a wrong key nothing is written and the result is
      // false.
      if (!IsValidKey(portalID, key)) return false;
      // True only when exactly one row is inserted; the stored time is the server's local time.
      return Execute("INSERT INTO " + T("PAYMENTHISTORY") + " (PortalID, C_CUSTOMER, C_ACCOUNT, C_CCTOKEN, C_ECTOKEN, C_INFO, T_DATETIME) VALUES (" +
        P("portalID") + ", " + P("customer") + ", " + P("account") + ", " + P("ccToken") + ", " + P("ecToken") + ", " + P("info") + ", " + P("now") + ")",
        "portalID", portalID, "customer", item.Customer, "account", item.Account, "ccToken", item.CCToken, "ecToken", item.ECToken,
        "info", item.Info, "now", DateTime.Now) == 1;
    }

    public virtual bool DeleteCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item)
    {
      // The row must match the ID together with the portal, customer and account. An ID from
      // another account therefore deletes nothing and gives false.
      return Execute("DELETE FROM " + T("PAYMENTHISTORY") + " WHERE I_PAYMENTHISTORYPK = " + P("id") + " AND PortalID = " + P("portalID") +
        " AND C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account"),
        "id", item.ID, "portalID", portalID, "customer", item.Customer, "account", item.Account) > 0;
    }

    public virtual List<PaymentHistoryItem> RetrieveCustomerPaymentHistoryItems(int portalID, string key, string customer, string account, SYS001Info sys001Info)
    {
      List<PaymentHistoryItem> items = new List<PaymentHistoryItem>();
      // Items come back in key order; an empty list when the account has none.
      DataTable table = Fill("SELECT * FROM " + T("PAYMENTHISTORY") + " WHERE PortalID = " + P("portalID") + " AND C_CUSTOMER = " + P("customer") +
        " AND C_ACCOUNT = " + P("account") + " ORDER BY I_PAYMENTHISTORYPK", "portalID", portalID, "customer", customer, "account", account).Tables[0];
      foreach (DataRow row in table.Rows)
        items.Add(new PaymentHistoryItem
        {
          ID = Convert.ToInt64(row["I_PAYMENTHISTORYPK"]),
          Customer = row["C_CUSTOMER"].ToString(),
          Account = row["C_ACCOUNT"].ToString(),
          CCToken = row["C_CCTOKEN"].ToString(),
          ECToken = row["C_ECTOKEN"].ToString(),
          Info = row["C_INFO"].ToString()
        });
      return items;
    }

    /// <summary>
    /// Stores a hosted page's posted values in order. The first four name them: customer, account,
    /// external source, settle code; a new set replaces the one stored before under the same names.
    /// </summary>
    public virtual bool StorePostbackParameters(int portalID, string[] parameters)
    {
      // A null array, or one with fewer than four values, is refused before any connection is
      // opened.
      if (parameters == null || parameters.Length < 4) return false;
      using (DbConnection cn = OpenConnection())
      using (DbTransaction tx = cn.BeginTransaction())
      {
        // The first four values fill the naming columns of every row. All values, those four
        // included, are also stored as rows numbered from 0; for example, five values give I_ORDER
        // 0 to 4.
        string names = " WHERE PortalID = " + P("portalID") + " AND C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account") +
          " AND C_EXTSOURCE = " + P("extSource") + " AND C_SETTLECODE = " + P("settleCode");
        Run(cn, tx, "DELETE FROM " + T("POSTBACKPARAMETER") + names,
          "portalID", portalID, "customer", parameters[0], "account", parameters[1], "extSource", parameters[2], "settleCode", parameters[3]);
        for (int i = 0; i < parameters.Length; i++)
          Run(cn, tx, "INSERT INTO " + T("POSTBACKPARAMETER") + " (PortalID, C_CUSTOMER, C_ACCOUNT, C_EXTSOURCE, C_SETTLECODE, I_ORDER, C_VALUE) VALUES (" +
            P("portalID") + ", " + P("customer") + ", " + P("account") + ", " + P("extSource") + ", " + P("settleCode") + ", " + P("i") + ", " + P("value") + ")",
            "portalID", portalID, "customer", parameters[0], "account", parameters[1], "extSource", parameters[2], "settleCode", parameters[3],
            "i", i, "value", parameters[i]);
        // Nothing is caught here: a database error propagates to the caller, and the transaction
        // is disposed without being committed.
        tx.Commit();
      }
      return true;
    }

    /// <summary>The values stored last under these names, in order; null when none.</summary>
    public virtual string[] RetrievePostbackParameters(int portalID, string customer, string account, string extSource, string settleCode)
    {
      DataTable table = Fill("SELECT C_VALUE FROM " + T("POSTBACKPARAMETER") + " WHERE PortalID = " + P("portalID") + " AND C_CUSTOMER = " + P("customer") +
        " AND C_ACCOUNT = " + P("account") + " AND C_EXTSOURCE = " + P("extSource") + " AND C_SETTLECODE = " + P("settleCode") + " ORDER BY I_ORDER",
        "portalID", portalID, "customer", customer, "account", account, "extSource", extSource, "settleCode", settleCode).Tables[0];
      // Returns null rather than an empty array when nothing is stored.
      if (table.Rows.Count == 0) return null;
      string[] values = new string[table.Rows.Count];
      for (int i = 0; i < values.Length; i++) values[i] = table.Rows[i]["C_VALUE"].ToString();
      return values;
    }

    /// <summary>The years that hold approved payments (column YEAR); EXTRACT is standard SQL.</summary>
    public virtual DataSet GetPayTransYears(int portalID)
    {
      // Counts every approved A row whatever its call code, unlike GetPAY006Recs and
      // GetLastPayment, which keep to TRC and TRQ.
      return Fill("SELECT DISTINCT EXTRACT(YEAR FROM T_DATETIME) AS YEAR FROM " + T("PAY006") + " WHERE PortalID = " + P("portalID") +
        " AND C_TYPE = 'A' AND C_CONTROLCODE = " + P("approved") + " ORDER BY 1", "portalID", portalID, "approved", Approved);
    }

    public virtual DataSet GetApprovalPayByYearMonth(int portalID, int year, int month)
    {
      // An invalid year or month throws from the DateTime constructor. Month 12 runs from the 1st
      // of December to the 1st of January of the next year, with the end excluded.
      DateTime from = new DateTime(year, month, 1);
      return Approvals(portalID, "", from, from.AddMonths(1));
    }

    public virtual DataSet GetApprovalPayByCustAcct(int portalID, string customer, string account, double amount, DateTime dateTime)
    {
      // Covers the whole calendar day of dateTime, ignoring its time of day, and compares the
      // amount exactly as a double.
      return Approvals(portalID, " AND C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account") + " AND Y_AMOUNT = " + P("amount"),
        dateTime.Date, dateTime.Date.AddDays(1), "customer", customer, "account", account, "amount", amount);
    }

    public virtual DataSet GetPaymentByPK(long pk)
    {
      // Returns any PAY006 row by key, whatever its type or result; the table is empty when the
      // key does not exist.
      return Fill("SELECT * FROM " + T("PAY006") + " WHERE I_PAY006PK = " + P("pk"), "pk", pk);
    }

    /// <summary>The portal's approved A rows in [from, to), narrowed by more conditions and their name, value pairs.</summary>
    private DataSet Approvals(int portalID, string conditions, DateTime from, DateTime to, params object[] args)
    {
      // The four fixed pairs go first and the extra pairs follow, so conditions may use only
      // markers whose pairs arrive in args.
      List<object> all = new List<object> { "portalID", portalID, "approved", Approved, "from", from, "to", to };
      all.AddRange(args);
      // The range is half-open: a row stamped exactly at "to" belongs to the next period, so
      // consecutive months never share a row.
      return Fill("SELECT * FROM " + T("PAY006") + " WHERE PortalID = " + P("portalID") + " AND C_TYPE = 'A' AND C_CONTROLCODE = " + P("approved") +
        " AND T_DATETIME >= " + P("from") + " AND T_DATETIME < " + P("to") + conditions + " ORDER BY I_PAY006PK", all.ToArray());
    }

    /// <summary>One statement of a transaction.</summary>
    private void Run(DbConnection cn, DbTransaction tx, string sql, params object[] args)
    {
      using (DbCommand cmd = Command(cn, sql, args))
      {
        // Providers such as SqlClient refuse a command on a connection with an open transaction
        // unless the command is enlisted in it.
        cmd.Transaction = tx;
        cmd.ExecuteNonQuery();
      }
    }
  }
}
