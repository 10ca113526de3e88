/*
 * Internal queries on the gateway database. They cover portal key checks, the processor and
 * customer-system connection rows, payment codes and card types, and stored credentials. They also
 * read the last and newest PAY006 rows and keep a parameter store of named values grouped by
 * portal, external source and a numeric identifier, with a per-portal, per-source counter. Values
 * go with each statement as name, value pairs after the SQL text rather than inside it. A null
 * external source is stored and matched as an empty string, except in GetNewPaymentSelections,
 * where null drops the source condition.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  /// <summary>
  /// The gateway-database reads and writes behind DataUtilities: portals, keys, connection info, payment
  /// codes, card types, PA defaults and the parameter store.
  /// </summary>
  public abstract partial class PaymentGatewayDABase
  {
    /// <summary>
    /// A null key is compared as an empty string. The result is true when at least one PORTAL row
    /// has this portal ID and key.
    /// </summary>
    internal bool IsValidKey(int portalID, string key)
    {
      return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + T("PORTAL") + " WHERE PortalID = " + P("portalID") + " AND C_KEY = " + P("key"),
        "portalID", portalID, "key", key ?? "")) > 0;
    }

    /// <summary>
    /// A count is never negative, so the result is true whenever the PORTAL query runs; it tests
    /// reachability, not content.
    /// </summary>
    internal bool IsAccessible()
    {
      return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + T("PORTAL"))) >= 0;
    }

    internal PaymentGatewayConnectionInfo GetPaymentGatewayConnectionInfo(int portalID)
    {
      PaymentGatewayConnectionInfo info = new PaymentGatewayConnectionInfo();
      // Only the first matching row is read. With no row, IsFilled is never set and the fields
      // stay as newly built.
      DataTable table = Fill("SELECT * FROM " + T("PAYMENTGATEWAYCONNECTION") + " WHERE PortalID = " + P("portalID"), "portalID", portalID).Tables[0];
      if (table.Rows.Count > 0)
      {
        DataRow row = table.Rows[0];
        // Only the processor name is trimmed; URLs and IDs are kept exactly as stored.
        info.ThirdParty = row["C_THIRDPARTY"].ToString().Trim();
        info.Url1 = row["C_URL1"].ToString();
        info.Url2 = row["C_URL2"].ToString();
        info.Url3 = row["C_URL3"].ToString();
        info.Url4 = row["C_URL4"].ToString();
        info.Url5 = row["C_URL5"].ToString();
        info.Id1 = row["C_ID1"].ToString();
        info.Id2 = row["C_ID2"].ToString();
        info.Id3 = row["C_ID3"].ToString();
        info.Id4 = row["C_ID4"].ToString();
        info.IsFilled = true;
      }
      return info;
    }

    internal ExternalConnectionInfo GetExternalConnectionInfo(int portalID)
    {
      ExternalConnectionInfo info = new ExternalConnectionInfo();
      DataTable table = Fill("SELECT * FROM " + T("EXTERNALCONNECTION") + " WHERE PortalID = " + P("portalID"), "portalID", portalID).Tables[0];
      // With no row, the object is returned as newly built.
      if (table.Rows.Count > 0)
      {
        // Trimmed and upper-cased, so " oracle " becomes "ORACLE".
        info.BackEndType = table.Rows[0]["C_BACKENDTYPE"].ToString().Trim().ToUpper();
        info.ConnectionString = table.Rows[0]["C_CONNECTIONSTRING"].ToString();
        info.Schema = table.Rows[0]["C_SCHEMA"].ToString();
      }
      return info;
    }

    /// <summary>The card type's payment code for the external source ("" = the portal-wide code); "" when none.</summary>
    internal string GetPaymentCode(string cardType, int portalID, string extSource)
    {
      // The card type is trimmed and upper-cased before matching, so " visa" finds "VISA". The
      // external source must match exactly, with no fallback to the portal-wide row.
      object code = Scalar("SELECT C_PAYMENTCODE FROM " + T("PAY005") + " WHERE PortalID = " + P("portalID") + " AND C_CARDTYPE = " + P("cardType") +
        " AND C_EXTSOURCE = " + P("extSource"), "portalID", portalID, "cardType", (cardType ?? "").Trim().ToUpper(), "extSource", extSource ?? "");
      // No row and a database NULL both become ""; a found code is trimmed.
      return code == null || code == DBNull.Value ? "" : code.ToString().Trim();
    }

    internal bool IsPAY005ExtSourceUsed(int portalID)
    {
      // True as soon as any PAY005 row of the portal has a non-empty external source.
      return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + T("PAY005") + " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE <> ''",
        "portalID", portalID)) > 0;
    }

    /// <summary>The portal's card type for the code a processor names the card by; "" when none.</summary>
    internal string GetCreditCardType(int portalID, string authorizationCardType)
    {
      // MIN returns the lowest card type when several map to the same processor code. It also
      // yields one NULL row, rather than no row, when none match.
      object cardType = Scalar("SELECT MIN(C_CARDTYPE) FROM " + T("CARDTYPE") + " WHERE PortalID = " + P("portalID") +
        " AND C_AUTHCARDTYPE = " + P("auth"), "portalID", portalID, "auth", authorizationCardType);
      return cardType == null || cardType == DBNull.Value ? "" : cardType.ToString().Trim();
    }

    internal bool GetPasswordAndKey(int portalID, List<string> encList)
    {
      DataTable table = Fill("SELECT C_PASSWORD, C_KEY1, C_KEY2 FROM " + T("PORTALCREDENTIAL") + " WHERE PortalID = " + P("portalID"),
        "portalID", portalID).Tables[0];
      // With no row, the caller's list is left untouched.
      if (table.Rows.Count == 0) return false;
      // The three values are appended after anything the list already holds, in fixed order:
      // password, then the two keys. Their positions therefore follow from the list's length
      // before the call.
      encList.Add(table.Rows[0]["C_PASSWORD"].ToString());
      encList.Add(table.Rows[0]["C_KEY1"].ToString());
      encList.Add(table.Rows[0]["C_KEY2"].ToString());
      return true;
    }

    /// <summary>The customer account's last approved payment (its PAY006 A row).</summary>
    internal DataSet GetLastPayment(int portalID, string customer, string account)
    {
      // The last payment is the highest PAY006 key among approved A rows with call code TRC or
      // TRQ. With none, the subquery is NULL and the table comes back empty.
      return Fill("SELECT * FROM " + T("PAY006") + " WHERE I_PAY006PK = (SELECT MAX(I_PAY006PK) FROM " + T("PAY006") +
        " WHERE PortalID = " + P("portalID") + " AND C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account") +
        " AND C_TYPE = 'A' AND C_CALLCODE IN ('TRC', 'TRQ') AND C_CONTROLCODE = " + P("approved") + ")",
        "portalID", portalID, "customer", customer, "account", account, "approved", Approved);
    }

    internal DataSet GetNewPAY006Recs(int portalID, int pay006PK)
    {
      // Returns rows with a key strictly greater than the given one, in key order, so passing the
      // last key seen returns only rows logged since. For example, 100 gives 101, 102 and on.
      return Fill("SELECT * FROM " + T("PAY006") + " WHERE PortalID = " + P("portalID") + " AND I_PAY006PK > " + P("pk") + " ORDER BY I_PAY006PK",
        "portalID", portalID, "pk", pay006PK);
    }

    /// <summary>The payment selections still in the parameter store (all external sources when extSource is null).</summary>
    internal DataSet GetNewPaymentSelections(int portalID, string extSource)
    {
      // Rows come grouped by external source, then identifier, then storing time.
      return Fill("SELECT * FROM " + T("PARAMETERSTORE") + " WHERE PortalID = " + P("portalID") +
        (extSource == null ? "" : " AND C_EXTSOURCE = " + P("extSource")) + " ORDER BY C_EXTSOURCE, N_IDENTIFIER, T_DATETIME",
        "portalID", portalID, "extSource", extSource);
    }

    internal bool AddParameter(int portalID, string extSource, double identifier, string name, string value)
    {
      // Each row is stamped with the server's local time, which RetrieveParameters orders by and
      // DeleteOldParameters ages against. The result is true only when exactly one row goes in.
      return Execute("INSERT INTO " + T("PARAMETERSTORE") + " (PortalID, C_EXTSOURCE, N_IDENTIFIER, C_NAME, C_VALUE, T_DATETIME) VALUES (" +
        P("portalID") + ", " + P("extSource") + ", " + P("id") + ", " + P("name") + ", " + P("value") + ", " + P("now") + ")",
        "portalID", portalID, "extSource", extSource ?? "", "id", identifier, "name", name, "value", value, "now", DateTime.Now) == 1;
    }

    /// <summary>The next identifier of the portal and external source (the first is 1).</summary>
    internal double GetCounter(int portalID, string extSource)
    {
      string where = " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE = " + P("extSource");
      object[] args = { "portalID", portalID, "extSource", extSource ?? "" };
      // Increments first and inserts only when no row existed. The first call therefore stores and
      // returns 1, and each later call returns one more: 1, 2, 3. The value is read back with a
      // separate SELECT.
      if (Execute("UPDATE " + T("PARAMETERCOUNTER") + " SET N_COUNTER = N_COUNTER + 1" + where, args) == 0)
        Execute("INSERT INTO " + T("PARAMETERCOUNTER") + " (PortalID, C_EXTSOURCE, N_COUNTER) VALUES (" + P("portalID") + ", " + P("extSource") + ", 1)", args);
      return Convert.ToDouble(Scalar("SELECT N_COUNTER FROM " + T("PARAMETERCOUNTER") + where, args));
    }

    internal bool DeleteParameters(int portalID, string extSource, double identifier)
    {
      // Returns true whenever the statement runs, including when no row matched.
      return Execute("DELETE FROM " + T("PARAMETERSTORE") + " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE = " + P("extSource") +
        " AND N_IDENTIFIER = " + P("id"), "portalID", portalID, "extSource", extSource ?? "", "id", identifier) >= 0;
    }

    internal bool DeleteOldParameters(int portalID, DateTime before)
    {
      // Removes rows stored strictly before the given time, for this portal only. Zero deleted
      // rows still counts as success.
      return Execute("DELETE FROM " + T("PARAMETERSTORE") + " WHERE PortalID = " + P("portalID") + " AND T_DATETIME < " + P("before"),
        "portalID", portalID, "before", before) >= 0;
    }

    internal List<PaymentParameterList> RetrieveParameters(int portalID, string extSource, double identifier)
    {
      List<PaymentParameterList> items = new List<PaymentParameterList>();
      // Returns name, value pairs in the order they were stored, or an empty list when none match.
      DataTable table = Fill("SELECT C_NAME, C_VALUE FROM " + T("PARAMETERSTORE") + " WHERE PortalID = " + P("portalID") +
        " AND C_EXTSOURCE = " + P("extSource") + " AND N_IDENTIFIER = " + P("id") + " ORDER BY T_DATETIME",
        "portalID", portalID, "extSource", extSource ?? "", "id", identifier).Tables[0];
      foreach (DataRow row in table.Rows)
        items.Add(new PaymentParameterList { Key = row["C_NAME"].ToString(), Value = row["C_VALUE"].ToString() });
      return items;
    }

    /// <summary>The card types of the external source ("" = the portal-wide list).</summary>
    internal DataTable GetCardTypes(int portalID, string extSource)
    {
      // Matches the source exactly and sorts by card type; no portal-wide rows are merged in.
      return Fill("SELECT C_CARDTYPE, C_DESCRIPTION FROM " + T("CARDTYPE") + " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE = " + P("extSource") +
        " ORDER BY C_CARDTYPE", "portalID", portalID, "extSource", extSource ?? "").Tables[0];
    }

    internal DataTable GetPADefaults(int portalID, string source)
    {
      // The table is returned as is and may be empty, so callers check Rows before reading SALT,
      // ENCKEY, ITERATION or VECTOR.
      return Fill("SELECT SALT, ENCKEY, ITERATION, VECTOR FROM " + T("PADEFAULT") + " WHERE PortalID = " + P("portalID") + " AND C_EXTSOURCE = " + P("source"),
        "portalID", portalID, "source", source ?? "").Tables[0];
    }
  }
}
