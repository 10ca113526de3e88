/*
 * Holds the customer-system SQL that the Oracle and SQL Server subclasses share, built with the
 * DbAccess helpers: T adds the schema, P adds the back-end's marker, and values go in as
 * parameters. Subclasses supply the provider, the marker and OnConnection. Amounts are written
 * negated and rounded to cents by Money, and flags as 'Y' or 'N'. Posting goes through InsertRows
 * in one transaction and reports errors as text, while the other queries except CISDbAccessible
 * let exceptions reach the caller. InsertUTL045 splits a payment only when PaymentGatewayDA,
 * ExternalSource and ParameterId were set beforehand.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Advanced.WebService.PaymentGateway.DataProvider.DB;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;

namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  /// <summary>
  /// The SQL both back-ends share; Oracle and SQLServer differ in provider and parameter marker.
  /// UTL045 holds payments posted from outside (Y_AMOUNT negative: a payment credits the account, C_EXTSOURCE
  /// the payment provider), BIF956 the billing history, SYS001 the settings, CUSTACCOUNT the account types and
  /// CCFEE the card convenience fee by origin.
  /// </summary>
  public abstract class ExternalAppDABase : DbAccess, IExternalAppDA
  {
    protected ExternalAppDABase(string connectionString, string schema) : base(connectionString, schema) { }

    /// <summary>The same class on another connection (CISDbAccessible).</summary>
    protected abstract ExternalAppDABase OnConnection(string connectionString);

    /// <summary>
    /// Set by the caller before InsertUTL045: the split lookup runs only when this is non-null,
    /// ExternalSource is non-empty and ParameterId is non-zero.
    /// </summary>
    public IPaymentGatewayDA PaymentGatewayDA { get; set; }
    public string ExternalSource { get; set; }
    public double ParameterId { get; set; }

    /// <summary>
    /// Shared by GetUTL045Recs and GetLastPaymentFromUTL045 so both return the same columns, whose
    /// names Fill upper-cases.
    /// </summary>
    private const string UTL045Columns = "I_UTL045PK, C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, Y_AMOUNT, T_DATE, C_EXTSOURCE, C_EXTREFERENCE, "
      + "C_EXTREFERENCE2, I_TRANSACTIONID, L_PARAMEDICFEE, L_DONATION, L_VOIDED, C_VOIDTEXT";
    /// <summary>
    /// The standard OFFSET/FETCH row limit, appended after each ORDER BY below so that only the
    /// first ordered row comes back.
    /// </summary>
    private const string Latest = " OFFSET 0 ROWS FETCH NEXT 1 ROWS ONLY";

    /// <summary>
    /// Posts a payment. When the payment was split over several customer/accounts (payment data stored under
    /// ExternalSource and ParameterId), each part is posted to its own account and any rest to the payer's.
    /// </summary>
    public virtual string InsertUTL045(int portalID, string key, string customer, string account, string transCode, double amount, string extReference, string ref2, string thirdParty, int transactionID, DateTime when)
    {
      List<CustomerAccountPayment> parts = null;
      if (PaymentGatewayDA != null && ParameterId != 0 && !string.IsNullOrEmpty(ExternalSource))
        parts = PaymentGatewayDA.GetPaymentData(portalID, key, ExternalSource, ParameterId);
      // With no split data, or with the lookup not enabled, the whole amount goes to the payer's
      // own customer and account as a single row.
      if (parts == null || parts.Count == 0)
        return InsertRows(new[] { new CustomerAccountPayment { Customer = customer, Account = account, Amount = amount } },
          transCode, extReference, ref2, thirdParty, transactionID, when, false, false);

      List<CustomerAccountPayment> rows = new List<CustomerAccountPayment>(parts);
      double rest = amount;
      foreach (CustomerAccountPayment part in parts) rest -= part.Amount;
      // The rest goes to the payer only when it rounds to at least a cent. Amount 100 with parts
      // 30 and 50 gives rest 20 and three rows; parts of 60 and 50 give rest -10, so no payer row
      // is added and the parts are posted as stored; a rest of 0.004 rounds to 0 and is dropped.
      if (Math.Round(rest, 2) > 0) rows.Add(new CustomerAccountPayment { Customer = customer, Account = account, Amount = rest });
      return InsertRows(rows, transCode, extReference, ref2, thirdParty, transactionID, when, false, false);
    }

    public virtual string InsertUTL045_2(int portalID, string key, string customer, string account, string transCode, double amount, string extReference, string ref2, string thirdParty, int transactionID, DateTime when, bool paramedicFee, bool donation)
    {
      return InsertRows(new[] { new CustomerAccountPayment { Customer = customer, Account = account, Amount = amount } },
        transCode, extReference, ref2, thirdParty, transactionID, when, paramedicFee, donation);
    }

    /// <summary>Inserts the rows in one transaction: "" on success, else the error.</summary>
    private string InsertRows(IEnumerable<CustomerAccountPayment> rows, string transCode, string extReference, string ref2,
      string thirdParty, int transactionID, DateTime when, bool paramedicFee, bool donation)
    {
      // Built once and reused for every row; L_VOIDED is always written as 'N', and the key column
      // I_UTL045PK is not supplied by this insert.
      string sql = "INSERT INTO " + T("UTL045") + " (C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, Y_AMOUNT, T_DATE, C_EXTSOURCE, C_EXTREFERENCE, "
        + "C_EXTREFERENCE2, I_TRANSACTIONID, L_PARAMEDICFEE, L_DONATION, L_VOIDED) VALUES (" + P("customer") + ", " + P("account") + ", "
        + P("transCode") + ", " + P("amount") + ", " + P("tdate") + ", " + P("extSource") + ", " + P("extReference") + ", "
        + P("ref2") + ", " + P("transactionID") + ", " + P("paramedic") + ", " + P("donation") + ", 'N')";
      try
      {
        using (DbConnection cn = OpenConnection())
        using (DbTransaction tx = cn.BeginTransaction())
        {
          // All rows share one transaction: if any insert throws, Commit is never reached and
          // leaving the using blocks rolls back the rows already inserted, so a split payment is
          // posted whole or not at all.
          foreach (CustomerAccountPayment row in rows)
            using (DbCommand cmd = Command(cn, sql, "customer", row.Customer, "account", row.Account, "transCode", transCode,
              "amount", -Money(row.Amount), "tdate", when, "extSource", thirdParty, "extReference", extReference, "ref2", ref2,
              "transactionID", transactionID, "paramedic", Flag(paramedicFee), "donation", Flag(donation)))
            {
              // A command on a connection with an open transaction must be enlisted in it; SQL
              // Server's provider rejects the command otherwise.
              cmd.Transaction = tx;
              cmd.ExecuteNonQuery();
            }
          tx.Commit();
        }
        return "";
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog("InsertUTL045 Error: " + ex.Message, TraceEventType.Error, "Error");
        return ex.Message;
      }
    }

    public virtual bool UpdateUTL045(int pk, bool voided, string text)
    {
      // True only when exactly one row changed, so an unknown pk answers false.
      return Execute("UPDATE " + T("UTL045") + " SET L_VOIDED = " + P("voided") + ", C_VOIDTEXT = " + P("text")
        + " WHERE I_UTL045PK = " + P("pk"), "voided", Flag(voided), "text", text, "pk", pk) == 1;
    }

    public virtual DataSet GetUTL045Recs(DateTime from, DateTime to)
    {
      // Both bounds are inclusive and compare full date-times, so a to-date at midnight leaves out
      // the rest of that day.
      return Fill("SELECT " + UTL045Columns + " FROM " + T("UTL045") + " WHERE T_DATE >= " + P("fromDate")
        + " AND T_DATE <= " + P("toDate"), "fromDate", from, "toDate", to);
    }

    public virtual string GetAccountType(string customer, string account)
    {
      object type = Scalar("SELECT C_ACCOUNTTYPE FROM " + T("CUSTACCOUNT") + " WHERE C_CUSTOMER = " + P("customer")
        + " AND C_ACCOUNT = " + P("account"), "customer", customer, "account", account);
      return type == null || type == DBNull.Value ? "" : type.ToString().Trim();
    }

    /// <summary>The transaction code the card convenience fee of an origin is posted with.</summary>
    public virtual string GetTransCodeForCCConvenienceFee(string transCode)
    {
      // The argument is matched against C_ORIGIN, not against a transaction code; with several
      // matching rows, ExecuteScalar returns the first row's value.
      object code = Scalar("SELECT C_TRANSCODE FROM " + T("CCFEE") + " WHERE C_ORIGIN = " + P("origin"), "origin", transCode);
      return code == null || code == DBNull.Value ? "" : code.ToString().Trim();
    }

    public virtual SYS001Info GetSys001Info_V3()
    {
      SYS001Info info = new SYS001Info();
      // IsFilled is true when SYS001 has at least one row; CISDbAccessible uses this as its probe
      // of a database.
      info.IsFilled = Fill("SELECT I_SYS001PK FROM " + T("SYS001")).Tables[0].Rows.Count > 0;
      return info;
    }

    /// <summary>Stores an e-check payment, with its bank details, for the utility to draft itself.</summary>
    public virtual bool InsertUTL045_V3_NoPayAuthorizer(ExternalConnectionInfo connInfo, string customer, string account, string transCode, double amount, string payProvider, string routing, string bankAccount, string accountType, string name)
    {
      // True when one row was inserted; unlike InsertRows, this runs without a transaction, dates
      // the row with the current local time and lets exceptions through.
      return Execute("INSERT INTO " + T("UTL045") + " (C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, Y_AMOUNT, T_DATE, C_EXTSOURCE, "
        + "C_ROUTING, C_BANKACCOUNT, C_BANKACCTTYPE, C_PAYERNAME) VALUES (" + P("customer") + ", " + P("account") + ", "
        + P("transCode") + ", " + P("amount") + ", " + P("tdate") + ", " + P("payProvider") + ", " + P("routing") + ", "
        + P("bankAccount") + ", " + P("accountType") + ", " + P("name") + ")",
        "customer", customer, "account", account, "transCode", transCode, "amount", -Money(amount), "tdate", DateTime.Now,
        "payProvider", payProvider, "routing", routing, "bankAccount", bankAccount, "accountType", accountType, "name", name) == 1;
    }

    /// <summary>The account's latest payment in UTL045 that is not voided.</summary>
    public virtual DataSet GetLastPaymentFromUTL045(int portalID, string customer, string account)
    {
      // Voided rows are excluded, and among rows with the same T_DATE the highest key counts as
      // the latest.
      return Fill("SELECT " + UTL045Columns + " FROM " + T("UTL045") + " WHERE C_CUSTOMER = " + P("customer")
        + " AND C_ACCOUNT = " + P("account") + " AND L_VOIDED = 'N' ORDER BY T_DATE DESC, I_UTL045PK DESC" + Latest,
        "customer", customer, "account", account);
    }

    /// <summary>The account's latest payment (a credit) in the billing history.</summary>
    public virtual DataSet GetLastPaymentFromBIF956(int portalID, string customer, string account)
    {
      // Only negative amounts, the credits, qualify.
      return LastFromBIF956(customer, account, " AND Y_AMOUNT < 0", new object[0]);
    }

    /// <summary>The account's latest billing-history transaction with one of the codes (comma-separated).</summary>
    public virtual DataSet GetLastPaymentFromBIF956_Filtered(int portalID, string customer, string account, string transactionsFiltered)
    {
      // Each non-blank code gets its own parameter, code0, code1 and so on: "PAY, ADJ,," yields
      // code0 = PAY and code1 = ADJ, with blanks skipped. A null or all-blank list falls back to
      // the plain payment query, and this filter does not require a negative amount.
      List<object> args = new List<object>();
      List<string> markers = new List<string>();
      foreach (string code in (transactionsFiltered ?? "").Split(','))
      {
        if (code.Trim() == "") continue;
        markers.Add(P("code" + markers.Count));
        args.Add("code" + (markers.Count - 1));
        args.Add(code.Trim());
      }
      if (markers.Count == 0) return GetLastPaymentFromBIF956(portalID, customer, account);
      return LastFromBIF956(customer, account, " AND C_TRANSCODE IN (" + string.Join(", ", markers) + ")", args.ToArray());
    }

    private DataSet LastFromBIF956(string customer, string account, string filter, object[] filterArgs)
    {
      List<object> args = new List<object> { "customer", customer, "account", account };
      args.AddRange(filterArgs);
      return Fill("SELECT I_BIF956PK, C_CUSTOMER, C_ACCOUNT, C_TRANSCODE, C_DESCRIPTION, Y_AMOUNT, D_DATE FROM " + T("BIF956")
        + " WHERE C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account") + filter
        + " ORDER BY D_DATE DESC, I_BIF956PK DESC" + Latest, args.ToArray());
    }

    public virtual DataSet GetLastPaymentPKFromUTL045(string customer, string account)
    {
      // Unlike GetLastPaymentFromUTL045, voided rows count here too.
      return Fill("SELECT I_UTL045PK FROM " + T("UTL045") + " WHERE C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = "
        + P("account") + " ORDER BY T_DATE DESC, I_UTL045PK DESC" + Latest, "customer", customer, "account", account);
    }

    /// <summary>Whether this payment (same account, code and amount) was already posted today and not voided.</summary>
    public virtual bool ExistInUTL045(string customer, string account, string transCode, double amount, string externalSource)
    {
      // Matches on the stored form of the amount, negated and rounded, and on rows dated from
      // local midnight today onward.
      string sql = "SELECT COUNT(*) FROM " + T("UTL045") + " WHERE C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = " + P("account")
        + " AND C_TRANSCODE = " + P("transCode") + " AND Y_AMOUNT = " + P("amount") + " AND T_DATE >= " + P("today") + " AND L_VOIDED = 'N'";
      List<object> args = new List<object> { "customer", customer, "account", account, "transCode", transCode, "amount", -Money(amount), "today", DateTime.Today };
      // The source narrows the match only when given; without it, a posting from any source
      // counts.
      if (!string.IsNullOrEmpty(externalSource))
      {
        sql += " AND C_EXTSOURCE = " + P("extSource");
        args.AddRange(new object[] { "extSource", externalSource });
      }
      return Convert.ToInt32(Scalar(sql, args.ToArray())) > 0;
    }

    /// <summary>Whether a down payment of at least the amount was posted with the code and not voided.</summary>
    public virtual bool ExistDownPaymentInUTL045(string customer, string account, string transCode, double amount)
    {
      // Because payments are stored negated, Y_AMOUNT <= -amount means paid at least the amount:
      // for 50, a row of -60 matches and -40 does not. There is no date limit.
      return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM " + T("UTL045") + " WHERE C_CUSTOMER = " + P("customer") + " AND C_ACCOUNT = "
        + P("account") + " AND C_TRANSCODE = " + P("transCode") + " AND Y_AMOUNT <= " + P("amount") + " AND L_VOIDED = 'N'",
        "customer", customer, "account", account, "transCode", transCode, "amount", -Money(amount))) > 0;
    }

    public virtual decimal GetCCConvenienceFee(string origin)
    {
      object fee = Scalar("SELECT Y_FEE FROM " + T("CCFEE") + " WHERE C_ORIGIN = " + P("origin"), "origin", origin);
      return fee == null || fee == DBNull.Value ? 0m : Convert.ToDecimal(fee);
    }

    public virtual bool CISDbAccessible(string connectionString)
    {
      try
      {
        // OnConnection builds the same subclass on the given connection string; a failure is
        // logged and answers false, as does an empty SYS001.
        return OnConnection(connectionString).GetSys001Info_V3().IsFilled;
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog("CISDbAccessible Error: " + ex.Message, TraceEventType.Error, "Error");
        return false;
      }
    }

    private static decimal Money(double amount)
    {
      // Converting to decimal before rounding keeps cent values exact; Math.Round rounds midpoints
      // to even, so 2.345 becomes 2.34 and 2.355 becomes 2.36.
      return Math.Round((decimal)amount, 2);
    }

    private static string Flag(bool value)
    {
      return value ? "Y" : "N";
    }
  }
}
