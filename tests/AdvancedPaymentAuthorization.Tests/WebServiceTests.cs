/*
 * Calls each web method of AdvancedPaymentAuthorization as a portal would, using the portal
 * numbers and keys of the sample database: portal 5 with the TF key for most jobs, and portals 1,
 * 4, 7, 8 and 9 for other providers. The private builders fill the long positional argument lists,
 * so each test spells out only the values it varies. Tests that post payments, store parameters or
 * change a provider mostly undo it in finally blocks, and they use a random reference where they
 * can so that the cleanup hits only their own rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;
using Xunit;

/// <summary>
/// Each job of JOBS.md through the web methods of AdvancedPaymentAuthorization, created as the host creates it,
/// on the sample data (TF is canned; PUS, FIS and HAM reach their stand-ins on the host), then the web methods' rules.
/// </summary>
public class WebServiceTests
{
  /// <summary>
  /// Key of portal 5, whose provider is TF (Job01 asserts this); its replies are fixed strings such
  /// as T-12345(card).
  /// </summary>
  const string TF = "TF-TEST-KEY";
  /// <summary>
  /// Built with no arguments and shared by every test in the class; every call passes its own
  /// portal and key.
  /// </summary>
  static readonly AdvancedPaymentAuthorization Web = new AdvancedPaymentAuthorization();

  /// <summary>ProcessCreditCard3 of a card for customer/account with its card fields encrypted as a portal sends them.</summary>
  static PaymentAuthorizationReturn Card(int portal, string key, double amount, string customer = "100004", string source = "01", double uniqueId = 0)
  {
    // Name, CVV, card number and expiry are encrypted with the sample PA defaults, so the service
    // must decrypt them with the same values (Job02 reads the stored ENCKEY back). Callers pass
    // uniqueId only to tie the payment to a split stored by InsertPaymentData.
    return Web.ProcessCreditCard3(portal, key, "", 0, amount, 0, TestCrypto.Encrypt("Pat Sample"), "1 Main St", "Springfield", "", "IL",
      "62701", "pat@example.com", "(217) 555-0100", TestCrypto.Encrypt("123"), TestCrypto.Encrypt("4111111111111111"), TestCrypto.Encrypt("12/30"),
      "SETTLE-7", customer, "01", "PAY", "tests", "VIS", "", "", source, false, "US", false, 0, false, 0, "", "", uniqueId);
  }

  static PaymentAuthorizationReturn Check4(double amount, double uniqueId)
  {
    // Version 4 eCheck on portal 5, with routing and account numbers in clear text, unlike the
    // card fields; uniqueId plays the same role as in Card.
    return Web.ProcessCheck4(5, TF, "", 0, amount, 0, "Pat Sample", "1 Main St", "Springfield", "", "IL", "62701", "", "2175550100",
      "C", "P", "021000021", "987654321", "", "100004", "01", "PAY", "", "01", "tests", false, "", "", "", uniqueId);
  }

  static List<PaymentParameterList> Pairs(params string[] kv)
  {
    List<PaymentParameterList> list = new List<PaymentParameterList>();
    // Reads the arguments two at a time as key, then value; an empty call gives an empty list.
    for (int i = 0; i < kv.Length; i += 2) list.Add(new PaymentParameterList { Key = kv[i], Value = kv[i + 1] });
    return list;
  }

  /// <summary>
  /// Throws if the first table has no rows, so every use also asserts that the query found
  /// something.
  /// </summary>
  static object First(DataSet ds, string column) { return ds.Tables[0].Rows[0][column]; }

  [Fact]
  public void Job01ServiceAnswersAndReadsItsConfiguration()
  {
    Assert.Equal("Hello World", Web.HelloWorld());
    // Only a success code is checked here, and that the returned connection string names the apg
    // database.
    PaymentAuthorizationReturn conn = Web.WhatConnStr(5, TF);
    Assert.Equal("0", conn.ResultCode);
    Assert.Contains("Database=apg", conn.ResultValue);
    // ModeK runs for portal 1 with that portal's own key; only its success code is checked.
    Assert.Equal("0", Web.ModeK(1, "CSI-TEST-KEY").ResultCode);
    Assert.Equal("TF", Web.GetGatewayConnectionInfo(5, TF).ThirdParty);
    // The three database probes return plain booleans, not a result object.
    Assert.True(Web.PAManagerDbAccessible(5, TF));
    Assert.True(Web.PaymentQueueDbAccessible(5, TF));
    Assert.True(Web.CISDbAccessible(5, TF));
  }

  [Fact]
  public void Job02Lookups()
  {
    Assert.Equal("CCV", Web.GetPaymentCode(5, TF, "VIS").ResultValue);
    // The same card name and source map to WCV on portal 1 but to CCV on portal 5, so payment
    // codes are looked up per portal.
    Assert.Equal("WCV", Web.GetPaymentCode2(1, "CSI-TEST-KEY", "VISA", "02").ResultValue);
    Assert.Equal("CCV", Web.GetPaymentCode2(5, TF, "VISA", "02").ResultValue);
    Assert.Equal("TF", Web.GetPaymentProvider(5, TF).ResultValue);
    // The PAY005 external source is available for portal 1 and not for portal 5.
    Assert.True(Web.IsPAY005ExtSourceAvailable(1, "CSI-TEST-KEY"));
    Assert.False(Web.IsPAY005ExtSourceAvailable(5, TF));
    Assert.Equal(4, Web.GetCardTypes(5, TF).Rows.Count);
    Assert.Equal(2, Web.GetCardTypes2(1, "CSI-TEST-KEY", "02").Rows.Count);
    // Ties TestCrypto to the database: the ENCKEY stored for portal 5, source 01, is the key
    // TestCrypto encrypts with.
    Assert.Equal(TestCrypto.EncKey, Web.GetPADefaults(5, TF, "01").Rows[0]["ENCKEY"]);
    Assert.Equal(2.95m, Web.GetCCConvenienceFee(5, TF, "LNK"));
  }

  [Fact]
  public void Job03CardPaymentOfEachVersion()
  {
    // Encrypted once and reused by all three versions of the call.
    string n = TestCrypto.Encrypt("4111111111111111"), e = TestCrypto.Encrypt("12/30"), c = TestCrypto.Encrypt("123");
    PaymentAuthorizationReturn v1 = Web.ProcessCreditCard(5, TF, "", 0, 10, 0, "Pat", "", "", "", "", "", "", "", c, n, e, "",
      "100004", "01", "", "tests", "VIS", "", "", "01", false, "US");
    PaymentAuthorizationReturn v2 = Web.ProcessCreditCard2(5, TF, "", 0, 10, 0, "Pat", "", "", "", "", "", "", "", c, n, e, "",
      "100004", "01", "", "tests", "VIS", "", "", "01", false, "US", false, 0, false, 0, "", "");
    // Versions 1 and 2, and version 3 through Card, must all reach TF and get its fixed card
    // reply.
    foreach (PaymentAuthorizationReturn r in new[] { v1, v2, Card(5, TF, 10) })
    {
      Assert.True(r.WasApproved, r.ResultText);
      Assert.Equal("T-12345(card)", r.AdditionalData);
    }
  }

  [Fact]
  public void Job04ECheckOfEachVersion()
  {
    // Versions 1, 2 and 4 of ProcessCheck and ProcessECheck3 are each sent 20 with the same bank
    // details.
    PaymentAuthorizationReturn[] all =
    {
      Web.ProcessCheck(5, TF, "", 0, 20, 0, "Pat", "", "", "", "", "", "", "", "C", "P", "021000021", "987654321", "", "100004", "01", "PAY", "", "01", "tests", false),
      Web.ProcessCheck2(5, TF, "", 0, 20, 0, "Pat", "", "", "", "", "", "", "", "C", "P", "021000021", "987654321", "", "100004", "01", "PAY", "", "01", "tests", false, "", "", "1001"),
      Check4(20, 0),
      Web.ProcessECheck3(5, TF, "", 0, 20, 0, "Pat", "", "", "", "", "", "", "", "C", "P", "021000021", "987654321", "", "100004", "01", "PAY", "", "01", "tests", false, "", "", "1001",
        false, 0, false, 0, "", "")
    };
    foreach (PaymentAuthorizationReturn r in all)
    {
      Assert.True(r.WasApproved, r.ResultText);
      // Whatever extra arguments a version adds, each must reach TF and get the same fixed check
      // reply.
      Assert.Equal("T-12345(check)", r.AdditionalData);
    }
  }

  [Fact]
  public void Job05FeeIsTheProcessorsFixedFee()
  {
    // The fee for 100 on VIS comes back as the text 0.00 in ResultValue, TF's fixed fee.
    PaymentAuthorizationReturn r = Web.ProcessFee(5, TF, "100004", "01", "", "0", "VIS", "1", 100);
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("0.00", r.ResultValue);
  }

  [Fact]
  public void Job06Void()
  {
    // Voids the reference of a TF card reply; TF answers with its fixed void reference.
    PaymentAuthorizationReturn r = Web.ProcessTransactionVoid(5, TF, "", DateTime.Today, 10, "T-12345(card)", "", "01", "tests", 0);
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal("T-12345(void)", r.AdditionalData);
  }

  [Fact]
  public void Job07HostedPageReturnUsesTheStoredParameters()
  {
    // A random eight-character reference keeps this run apart from others and lets cleanup delete
    // only this posting.
    string reference = "W-" + Guid.NewGuid().ToString("N").Substring(0, 8);
    // Stores, for portal 8 and source TEST, the fields the hosted page does not send back
    // (customer, account, user, transcode and L_INSERTUTL045 set to True) under a newly allocated
    // id.
    double id = Web.AddParameter3(8, "HAM-TEST-KEY", "TEST", Pairs("C_CUSTOMER", "100004", "C_ACCOUNT", "01", "C_BROWSERINFO", "tests",
      "C_USERID", "web", "L_INSERTUTL045", "True", "C_TRANSCODE", "PAY"));
    try
    {
      // The return carries only a status and txnid, so a posting of -33.25 for customer 100004 can
      // only come from the parameters stored under the id.
      PaymentAuthorizationReturn r = Web.ProcessReturn(8, "HAM-TEST-KEY", id, "TEST", 33.25, Pairs("csts", "Approved", "txnid", reference));
      Assert.True(r.WasApproved, r.ResultText);
      Assert.Equal(reference, r.AdditionalData);
      Assert.Equal(-33.25m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = @p0 AND c_customer = '100004'", reference));
    }
    finally
    {
      // Parameters and posting are removed even when an assertion fails.
      Web.DeleteParameters(8, "HAM-TEST-KEY", "TEST", id);
      TestDb.Execute("DELETE FROM cis.utl045 WHERE c_extreference = @p0", reference);
    }
  }

  [Fact]
  public void Job08StatusOfAFisSale()
  {
    // A FIS sale on portal 7; its AdditionalData is the transaction id that GetTransactionStatus
    // looks up and echoes back.
    PaymentAuthorizationReturn sale = Card(7, "FIS-TEST-KEY", 10.50, "100001", "02");
    Assert.True(sale.WasApproved, sale.ResultText);
    PaymentAuthorizationReturn r = Web.GetTransactionStatus(7, "FIS-TEST-KEY", sale.AdditionalData);
    Assert.True(r.WasApproved, r.ResultText);
    Assert.Equal(sale.AdditionalData, r.AdditionalData);
  }

  [Fact]
  public void Job09CardTokens()
  {
    string n = TestCrypto.Encrypt("4111111111111111"), e = TestCrypto.Encrypt("12/30"), c = TestCrypto.Encrypt("123");
    // TF answers each token call with a fixed token string; the amounts are zero because no charge
    // is made.
    Assert.Equal("T-token-new", Web.CreateCCRecurringToken(5, TF, "", 0, 0, 0, "Pat", "", "", "", "", "", "", "", c, n, e, "",
      "100004", "01", "PAY", "tests", "VIS", "", "", "01", false, "US").ResultValue);
    Assert.Equal("T-token-updated", Web.UpdateCCRecurringToken(5, TF, "", 0, 0, 0, "Pat", "", "", "", "", "", "", "", c, n, e, "",
      "100004", "01", "PAY", "tests", "VIS", "", "", "01", false, "US").ResultValue);
    Assert.Equal("T-token-deleted", Web.DeleteCCRecurringToken(5, TF, "", 0, 0, 0, "Pat", "", "", "", "", "", "", "", c, n, e, "",
      "100004", "01", "PAY", "tests", "VIS", "", "", "01", false, "US").ResultValue);
  }

  [Fact]
  public void Job10And11CheckTokenCreatedUpdatedAndCharged()
  {
    const string K = "PUS-TEST-KEY";
    // PUS on portal 4: the token from Create is passed to Update, and the token Update returns is
    // charged 15, so each step depends on the one before.
    PaymentAuthorizationReturn token = Web.CreateCheckRecurringToken(4, K, "", 0, 0, 0, "Pat Payer", "", "", "", "", "62701", "", "2175550100",
      "CHECKING", "P", "021000021", "987654321", "", "100001", "01", "PAY", "", "01", "tests", false);
    Assert.True(token.WasApproved, token.ResultText);
    PaymentAuthorizationReturn updated = Web.UpdateCheckRecurringToken(4, K, "", token.ResultValue, 0, 0, 0, "Pat Payer", "", "", "", "", "62701", "",
      "2175550100", "CHECKING", "P", "021000021", "987654321", "", "100001", "01", "PAY", "", "01", "tests", false);
    Assert.True(updated.WasApproved, updated.ResultText);
    PaymentAuthorizationReturn r = Web.ProcessRecurringCheck(4, K, "", updated.ResultValue, "100001", "01", 0, "PAY", "", 15, 0, "", "", "", "01", false, "tests");
    Assert.True(r.WasApproved, r.ResultText);
  }

  [Fact]
  public void Job11RecurringCardIsLoggedAndPosted()
  {
    // Charges TF's fixed token 21.5 with the posting flag set; the posting is found by TF's fixed
    // reference T-12345 and stored negated as -21.5.
    PaymentAuthorizationReturn r = Web.ProcessRecurringCreditCard(5, TF, "", "T-token-new", "100004", "01", 0, "PAY", "VIS", 21.5, 0, "", "", "", "01", true, "tests");
    try
    {
      Assert.True(r.WasApproved, r.ResultText);
      Assert.Equal(-21.5m, TestDb.Scalar("SELECT y_amount FROM cis.utl045 WHERE c_extreference = 'T-12345' AND c_customer = '100004'"));
    }
    finally
    {
      // Deletes by customer, since T-12345 is shared by every TF reply and is not unique to this
      // test.
      TestDb.Execute("DELETE FROM cis.utl045 WHERE c_customer = '100004'");
    }
  }

  [Fact]
  public void Job12PaymentRecordsAndLog()
  {
    string reference = "W-" + Guid.NewGuid().ToString("N").Substring(0, 8);
    try
    {
      // An empty string means success; errors come back as text, such as Invalid Key.
      Assert.Equal("", Web.InsertUTL045_External(5, TF, "100004", "01", "PAY", 12.34, reference, "", "TF", 77, DateTime.Now));
      // The amount must match exactly: 12.34 is found and 12.35 is not.
      Assert.True(Web.ExistInUTL045(5, TF, "TF", "", 12.34, "100004", "01", "PAY", "01"));
      Assert.False(Web.ExistInUTL045(5, TF, "TF", "", 12.35, "100004", "01", "PAY", "01"));
      Assert.True(Web.ExistDownPaymentInUTL045(5, TF, "TF", "", 10, "100004", "01", "PAY", "01"));
      // The row just inserted is the customer's last payment, recognised by its random reference.
      Assert.Equal(reference, First(Web.GetLastPaymentFromUTL045(5, TF, "100004", "01"), "C_EXTREFERENCE"));
      Assert.NotNull(First(Web.GetLastPaymentPKFromUTL045(5, TF, "100004", "01"), "I_UTL045PK"));

      Assert.True(Web.StoreECheckPayInfo(5, TF, "TF", "CHECK", 40, "Pat", "C", "021000021", "987654321", "100004", "01", "", "01"));
      // StoreECheckPayInfo writes a posting with transcode ECK, found here by its routing number.
      Assert.Equal("ECK", TestDb.Scalar("SELECT c_transcode FROM cis.utl045 WHERE c_customer = '100004' AND c_routing = '021000021'"));

      // Returns the new pay006 key, positive on success (InvalidKeyIsRefused shows -1 for a wrong
      // key); the row keeps the reference and TF as the third party.
      int pk = Web.CreateLogEntry(5, TF, "100004", "01", "S", "TRC", "", "tests", 12.34, -1, reference, "01");
      Assert.True(pk > 0);
      Assert.Equal(reference, TestDb.Scalar("SELECT c_extreference FROM pay006 WHERE i_pay006pk = @p0 AND c_thirdparty = 'TF'", pk));
    }
    finally
    {
      // Clears all postings of 100004, including the ECK row; the pay006 log row stays.
      TestDb.Execute("DELETE FROM cis.utl045 WHERE c_customer = '100004'");
    }
  }

  [Fact]
  public void Job13ParameterStoreAndPaymentSplit()
  {
    // AddParameter3 allocates an id and stores the first pair; the counter read afterwards has
    // moved past that id.
    double id = Web.AddParameter3(5, TF, "01", Pairs("C_CUSTOMER", "100004"));
    Assert.True(id > 0);
    Assert.True(Web.GetCounter(5, TF, "01") > id);
    Assert.True(Web.AddParameter(5, TF, "01", id, "C_ACCOUNT", "01"));
    Assert.True(Web.AddParameter2(5, TF, "01", id, Pairs("C_TRANSCODE", "PAY")));
    // The pairs from the three add calls come back in the order they were stored, each formatted
    // as KEY=VALUE.
    Assert.Equal(new[] { "C_CUSTOMER=100004", "C_ACCOUNT=01", "C_TRANSCODE=PAY" },
      Web.RetrieveParameters(5, TF, "01", id).Select(p => p.ToString()).ToArray());
    Assert.True(Web.DeleteParameters(5, TF, "01", id));
    Assert.Empty(Web.RetrieveParameters(5, TF, "01", id));
    Assert.True(Web.DeleteOldParameters(5, TF));

    // A one-row split stored under the same id is read back by portal and id with amount 7.5.
    Assert.True(Web.InsertPaymentData(5, TF, "01", id, new List<CustomerAccountPayment> { new CustomerAccountPayment { Customer = "100004", Account = "01", Amount = 7.5 } }));
    Assert.Equal(7.5m, TestDb.Scalar("SELECT y_amount FROM paymentsplit WHERE portalid = 5 AND n_uniqueid = @p0", id));
    // An empty list is accepted; the other tests use it to clear a split.
    Assert.True(Web.InsertPaymentData(5, TF, "01", id, new List<CustomerAccountPayment>()));
  }

  [Fact]
  public void Job14StoredPaymentMethods()
  {
    // The random suffix lets Single find only this item among those left by earlier runs.
    string info = "Visa ending " + Guid.NewGuid().ToString("N").Substring(0, 6);
    // The token is sent encrypted, together with the PA defaults that were used to encrypt it.
    Assert.True(Web.AddCustomerPaymentHistoryItem(5, TF, "100004", "01", TestCrypto.Encrypt("TOKEN-1"), "", info,
      TestCrypto.EncKey, TestCrypto.Iterations, TestCrypto.Salt, TestCrypto.Vector));
    PaymentHistoryItem item = Web.RetrieveCustomerPaymentHistoryItems(5, TF, "100004", "01").Single(i => i.Info == info);
    Assert.True(Web.DeleteCustomerPaymentHistoryItem(5, TF, "100004", "01", item.ID));
    Assert.DoesNotContain(Web.RetrieveCustomerPaymentHistoryItems(5, TF, "100004", "01"), i => i.Info == info);
  }

  [Fact]
  public void Job15PostbackParameters()
  {
    // The fourth value is a random settle code, used both as the lookup key and for cleanup.
    string[] posted = { "100004", "01", "01", "S-" + Guid.NewGuid().ToString("N").Substring(0, 6), "Approved", "12.34" };
    Assert.True(Web.StorePostbackParameters(5, TF, posted));
    // The array comes back equal, element by element and in order, to the one stored.
    Assert.Equal(posted, Web.RetrievePostbackParameters(5, TF, "100004", "01", "01", posted[3]));
    TestDb.Execute("DELETE FROM postbackparameter WHERE c_settlecode = @p0", posted[3]);
  }

  [Fact]
  public void Job16PaymentQueries()
  {
    const string K = "CSI-TEST-KEY";
    // In the portal 1 sample data, the last payment of 100002/01 has reference SAMPLE-REF-2; its
    // key drives the lookups that follow.
    DataSet last = Web.GetLastPayment(1, K, "100002", "01");
    Assert.Equal("SAMPLE-REF-2", First(last, "C_EXTREFERENCE"));
    long pk = Convert.ToInt64(First(last, "I_PAY006PK"));
    Assert.Equal("SAMPLE-REF-2", First(Web.GetPaymentByPK(1, K, pk), "C_EXTREFERENCE"));
    // Asking for records after pk - 1 returns that same payment first.
    Assert.Equal(pk, Convert.ToInt64(First(Web.GetNewPAY006Recs(1, K, (int)pk - 1), "I_PAY006PK")));
    // The year list must include the year of the sample payments.
    Assert.Contains(Web.GetPayTransYears(1, K).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToInt32(r[0]) == 2026);
    Assert.Single(Web.GetApprovalPayByYearMonth(1, K, 2026, 2).Tables[0].Rows);
    Assert.Single(Web.GetApprovalPayByCustAcct(1, K, "100002", "01", 80.50, new DateTime(2026, 2, 10)).Tables[0].Rows);
    // Unfiltered, the last BIF956 amount is -5.00; counting only PAY and DEP it is -82.40, so the
    // filter excludes the -5.00 row.
    Assert.Equal(-5.00m, First(Web.GetLastPaymentFromBIF956(1, K, "100001", "01"), "Y_AMOUNT"));
    Assert.Equal(-82.40m, First(Web.GetLastPaymentFromBIF956_Filtered(1, K, "100001", "01", "PAY,DEP"), "Y_AMOUNT"));

    // A fresh parameter set under source 03 must appear as a new payment selection, both without
    // and with the source filter.
    double id = Web.AddParameter3(5, TF, "03", Pairs("C_CUSTOMER", "100004"));
    try
    {
      Assert.Contains(Web.GetNewPaymentSelections(5, TF).Tables[0].Rows.Cast<DataRow>(), r => Convert.ToDouble(r["N_IDENTIFIER"]) == id);
      Assert.Contains(Web.GetNewPaymentSelections2(5, TF, "03").Tables[0].Rows.Cast<DataRow>(), r => Convert.ToDouble(r["N_IDENTIFIER"]) == id);
    }
    finally
    {
      Web.DeleteParameters(5, TF, "03", id);
    }
  }

  [Fact]
  public void Job17NonCsiProviderOnlyLogsMissingRecords()
  {
    // Takes the TF processor from the factory directly; over a one-day range its
    // FixMissingUTL045Recs returns null.
    PaymentAuthorization tf = new PaymentAuthorizationFactories().GetFactory("TF").PaymentAuthorization;
    Assert.Null(tf.FixMissingUTL045Recs(5, TF, DateTime.Today.AddDays(-1), DateTime.Today, "PAY"));
  }

  [Fact]
  public void InvalidKeyIsRefused()
  {
    // Each method refuses a wrong key in its own way: -3 as result code, the text Invalid Key, -1,
    // false or null.
    Assert.Equal("-3", Card(5, "WRONG", 10).ResultCode);
    Assert.Equal("-3", Web.ProcessFee(5, "WRONG", "100004", "01", "", "0", "VIS", "1", 100).ResultCode);
    Assert.Equal("-3", Web.GetPaymentCode(5, "WRONG", "VIS").ResultCode);
    Assert.Equal("Invalid Key", Web.WhatConnStr(5, "WRONG").ResultValue);
    Assert.Equal("Invalid Key", Web.ModeK(1, "WRONG").ResultValue);
    Assert.Equal("Invalid Key", Web.InsertUTL045_External(5, "WRONG", "100004", "01", "PAY", 1, "X", "", "TF", 1, DateTime.Now));
    Assert.Equal(-1, Web.CreateLogEntry(5, "WRONG", "100004", "01", "S", "TRC", "", "tests", 1, -1, "", "01"));
    Assert.False(Web.InsertPaymentData(5, "WRONG", "01", 1, new List<CustomerAccountPayment>()));
    Assert.Null(Web.RetrievePostbackParameters(5, "WRONG", "100004", "01", "01", "S"));
  }

  [Fact]
  public void UnknownProviderCodeIsReported()
  {
    // Gives portal 9 the unknown provider XX; finally restores HPG so other tests see the sample
    // data.
    TestDb.Execute("UPDATE paymentgatewayconnection SET c_thirdparty = 'XX' WHERE portalid = 9");
    try
    {
      PaymentAuthorizationReturn r = Card(9, "HPG-TEST-KEY", 10);
      Assert.False(r.WasApproved);
      // The card call reports -2 with the code in its text, the fee reports -1, and ProcessReturn
      // throws instead of returning a result.
      Assert.Equal("-2", r.ResultCode);
      Assert.Contains("Invalid Payment Provider: XX", r.ResultText);
      Assert.Equal("-1", Web.ProcessFee(9, "HPG-TEST-KEY", "100004", "01", "", "0", "VIS", "1", 100).ResultCode);
      Assert.Throws<InvalidPaymentProviderException>(() => Web.ProcessReturn(9, "HPG-TEST-KEY", 1, "01", 1, Pairs()));
    }
    finally
    {
      TestDb.Execute("UPDATE paymentgatewayconnection SET c_thirdparty = 'HPG' WHERE portalid = 9");
    }
  }

  [Fact]
  public void CardWithoutCustomerIsOnlyApprovedForInternalSource02()
  {
    // With no customer, source 01 is declined and source 02 is approved.
    Assert.False(Card(5, TF, 10, "").WasApproved);
    Assert.True(Card(5, TF, 10, "", "02").WasApproved);
  }

  [Fact]
  public void Version3ChecksTheStoredPaymentSplit()
  {
    // The current counter value serves as uniqueId without allocating a parameter set.
    double id = Web.GetCounter(5, TF, "01");
    // The split totals 30 + 25 = 55.
    Assert.True(Web.InsertPaymentData(5, TF, "01", id, new List<CustomerAccountPayment>
    {
      new CustomerAccountPayment { Customer = "100004", Account = "01", Amount = 30 },
      new CustomerAccountPayment { Customer = "100001", Account = "01", Amount = 25 }
    }));
    try
    {
      // 50 differs from the 55 split and gives -2; 55 matches and is approved, and the check path
      // gives the user-friendly text for 50.
      PaymentAuthorizationReturn over = Card(5, TF, 50, uniqueId: id);
      Assert.False(over.WasApproved);
      Assert.Equal("-2", over.ResultCode);
      Assert.True(Card(5, TF, 55, uniqueId: id).WasApproved);
      Assert.Equal("Total payments do not equal amount to be authorized", Check4(50, id).UserFriendlyResultText);
      Assert.True(Check4(55, id).WasApproved);
    }
    finally
    {
      // An empty list clears the split, even if an assertion failed.
      Web.InsertPaymentData(5, TF, "01", id, new List<CustomerAccountPayment>());
    }
  }
}
