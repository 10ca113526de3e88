/*
 * Checks IExternalAppDA on both the Oracle and the SQLServer class, each built over one connection
 * string with "cis" as the second argument. It inserts a payment into cis.utl045, finds it until
 * it is voided, and reads an account type and the last BIF956 credits. Families feeds each theory
 * the two family names, and Build picks the class from them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA;
using Xunit;

/// <summary>The customer system's data access (schema cis), on both families: ":" (Oracle) and "@" (SQLServer) markers.</summary>
public class ExternalAppDATests
{
  public static IEnumerable<object[]> Families()
  {
    yield return new object[] { "ORACLE" };
    yield return new object[] { "SQLSERVER" };
  }

  private static IExternalAppDA Build(string family)
  {
    string cs = ConfigurationManager.AppSettings["SqlConnectString"];
    return family == "ORACLE" ? (IExternalAppDA)new Oracle(cs, "cis") : new SQLServer(cs, "cis");
  }

  [Theory, MemberData(nameof(Families))]
  public void PostedPaymentIsFoundUntilVoided(string family)
  {
    IExternalAppDA da = Build(family);
    // A random suffix keeps the two families and repeated runs apart; the finally block deletes
    // the row by this reference.
    string reference = "T-" + family + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
    try
    {
      // An empty string means the insert succeeded; the 12.34 payment is stored negated, as
      // -12.34.
      Assert.Equal("", da.InsertUTL045(1, "K", "100003", "02", "PAY", 12.34, reference, "", "CSI", 77, DateTime.Now));
      Assert.Equal(-12.34m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0 AND c_extsource = 'CSI'", reference));
      Assert.True(da.ExistInUTL045("100003", "02", "PAY", 12.34, ""));
      // The lookup matches the amount exactly, so 12.35 is not found.
      Assert.False(da.ExistInUTL045("100003", "02", "PAY", 12.35, ""));

      int pk = Convert.ToInt32(da.GetLastPaymentPKFromUTL045("100003", "02").Tables[0].Rows[0]["I_UTL045PK"]);
      // Once the row is voided, ExistInUTL045 no longer counts it.
      Assert.True(da.UpdateUTL045(pk, true, "Voided"));
      Assert.False(da.ExistInUTL045("100003", "02", "PAY", 12.34, ""));
    }
    finally
    {
      TestDb.Execute("DELETE FROM cis.utl045 WHERE c_extreference = @p0", reference);
    }
  }

  [Theory, MemberData(nameof(Families))]
  public void ReadsAccountTypeAndLastPayments(string family)
  {
    IExternalAppDA da = Build(family);
    Assert.Equal("CO", da.GetAccountType("100002", "01"));

    // Unfiltered, the latest credit row is an ADJ; filtering to PAY and DEP gives the latest
    // payment, -82.40.
    DataRow anyCredit = da.GetLastPaymentFromBIF956(1, "100001", "01").Tables[0].Rows[0];
    DataRow payment = da.GetLastPaymentFromBIF956_Filtered(1, "100001", "01", "PAY,DEP").Tables[0].Rows[0];
    Assert.Equal("ADJ", anyCredit["C_TRANSCODE"]);
    Assert.Equal(-82.40m, payment["Y_AMOUNT"]);
  }
}
