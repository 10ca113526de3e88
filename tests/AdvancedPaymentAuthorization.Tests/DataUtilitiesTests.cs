/*
 * Runs DataUtilities and the PaymentGatewayDA Oracle and SQLServer classes against the seeded
 * gateway database. It covers portal key checks, payment code lookup by card type and external
 * source, the parameter store, payment log entries, approved payments of a month, and the masked
 * log file. The parameter store test relies on GetCounter handing out consecutive ids per portal,
 * key and source, and on AddParameter refusing a key that belongs to another portal. The log entry
 * theory builds each family on the same connection string and deletes the row it inserts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Advanced.WebService.PaymentGateway.DataProvider;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;
using Xunit;

/// <summary>The gateway database through DataUtilities and both DA families (needs db/setup.sh).</summary>
public class DataUtilitiesTests
{
  [Fact]
  public void ChecksThePortalsKey()
  {
    Assert.True(DataUtilities.IsValidKey(1, "CSI-TEST-KEY"));
    // Portal 1 accepts its own key and refuses the key of another sample portal.
    Assert.False(DataUtilities.IsValidKey(1, "PFP-TEST-KEY"));
  }

  [Fact]
  public void PaymentCodeByExternalSourceOnlyWherePAY005HasOne()
  {
    Assert.True(DataUtilities.IsPAY005ExtSourceUsed(1));
    Assert.False(DataUtilities.IsPAY005ExtSourceUsed(2));
    // Without an external source VISA maps to CCV; GetPaymentCode2 with source "02" gives WCV
    // instead, and an unknown card type gives an empty string.
    Assert.Equal("CCV", DataUtilities.GetPaymentCode("VISA", 1));
    Assert.Equal("WCV", DataUtilities.GetPaymentCode2("VISA", 1, "02"));
    Assert.Equal("", DataUtilities.GetPaymentCode("NOCARD", 1));
  }

  [Fact]
  public void ParameterStoreRoundTrip()
  {
    double id = DataUtilities.GetCounter(4, "PUS-TEST-KEY", "T1");
    // Two calls with the same portal, key and source must differ by exactly one, for example 41
    // and then 42.
    Assert.Equal(id + 1, DataUtilities.GetCounter(4, "PUS-TEST-KEY", "T1"));
    Assert.True(DataUtilities.AddParameter(4, "PUS-TEST-KEY", "T1", id, "C_CUSTOMER", "100002"));
    // Same portal but another portal's key is refused, so only C_CUSTOMER ends up stored under the
    // id.
    Assert.False(DataUtilities.AddParameter(4, "CSI-TEST-KEY", "T1", id, "C_ACCOUNT", "01"));

    List<PaymentParameterList> stored = DataUtilities.RetrieveParameters(4, "PUS-TEST-KEY", "T1", id);
    // A PaymentParameterList renders as Key=Value.
    Assert.Equal("C_CUSTOMER=100002", Assert.Single(stored).ToString());
    Assert.True(DataUtilities.DeleteParameters(4, "PUS-TEST-KEY", "T1", id));
    Assert.Empty(DataUtilities.RetrieveParameters(4, "PUS-TEST-KEY", "T1", id));
  }

  [Theory]
  [InlineData("ORACLE")]
  [InlineData("SQLSERVER")]
  public void LogEntryIsStoredAndReadBack(string family)
  {
    string cn = ConfigurationManager.AppSettings["SqlConnectString"];
    // Both families get the same connection string and an empty second argument, so each family's
    // SQL is run against one database.
    IPaymentGatewayDA da = family == "ORACLE" ? (IPaymentGatewayDA)new Oracle(cn, "") : new SQLServer(cn, "");

    // The returned id is the new PAY006 key. The read-back checks that reference, amount 12.34 and
    // parent transaction 7 land in C_EXTREFERENCE, Y_AMOUNT and I_PARENTTRANS, and that the row is
    // the latest payment for T99999/01.
    int id = da.CreateLogEntry(1, "CSI-TEST-KEY", "T99999", "01", "A", "TRC", "CSI", "0", "[7] REF-" + family, 12.34, 7, "REF-" + family, "01");
    Assert.True(id > 0);

    DataRow row = da.GetPaymentByPK(id).Tables[0].Rows[0];
    Assert.Equal("REF-" + family, row["C_EXTREFERENCE"]);
    Assert.Equal(12.34m, row["Y_AMOUNT"]);
    Assert.Equal(7, row["I_PARENTTRANS"]);
    Assert.Equal(id, Convert.ToInt32(DataUtilities.GetLastPayment(1, "T99999", "01").Tables[0].Rows[0]["I_PAY006PK"]));
    // Removed so that later runs and the monthly queries do not see it.
    TestDb.Execute("DELETE FROM PAY006 WHERE I_PAY006PK = @p0", id);
  }

  [Fact]
  public void ApprovedPaymentsOfAMonth()
  {
    DataTable january = DataUtilities.GetNewPAY006Recs(1, 0).Tables[0];
    Assert.Contains(january.Rows.Cast<DataRow>(), r => (string)r["C_EXTREFERENCE"] == "SAMPLE-REF-1");

    // Exactly one approved payment of portal 1 is expected in the queried month: SAMPLE-REF-1, the
    // same seeded row GetNewPAY006Recs returns.
    DataRow approved = Assert.Single(new SQLServer(ConfigurationManager.AppSettings["SqlConnectString"], "")
      .GetApprovalPayByYearMonth(1, 2026, 1).Tables[0].Rows.Cast<DataRow>());
    Assert.Equal("SAMPLE-REF-1", approved["C_EXTREFERENCE"]);
  }

  [Fact]
  public void LogGoesToTheConfiguredFileWithSecretsMasked()
  {
    DataUtilities.WriteLog("card " + DataUtilities.Abbreviate("4111111111111111"), TraceEventType.Information, "Information");
    // Abbreviate keeps the last four digits and stars the rest, so 16 digits give 12 stars
    // followed by 1111; the file is read from the working directory.
    Assert.Contains("card ************1111", File.ReadAllText("AdvancedPaymentAuthorization.log"));
  }
}
