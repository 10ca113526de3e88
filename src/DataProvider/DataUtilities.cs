using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// The gateway database's portal-level reads and writes, the log, and the parameter store.
  /// </summary>
  public static class DataUtilities
  {
    public static void WriteLog(string message, TraceEventType type, string category) { throw new NotImplementedException(); }
    public static string Abbreviate(string value) { throw new NotImplementedException(); }
    public static bool IsValidKey(int portalID, string key) { throw new NotImplementedException(); }
    public static PaymentGatewayConnectionInfo GetPaymentGatewayConnectionInfo(int portalID) { throw new NotImplementedException(); }
    public static ExternalConnectionInfo GetExternalConnectionInfo(int portalID) { throw new NotImplementedException(); }
    public static string GetPaymentCode(string cardType, int portalID) { throw new NotImplementedException(); }
    public static string GetPaymentCode2(string cardType, int portalID, string extSource) { throw new NotImplementedException(); }
    public static bool IsPAY005ExtSourceUsed(int portalID) { throw new NotImplementedException(); }
    public static string GetPaymentProvider(int portalID) { throw new NotImplementedException(); }
    public static string GetCreditCardType(int portalID, string authorizationCardType) { throw new NotImplementedException(); }
    public static bool GetPasswordAndKey(int portalID, List<string> encList) { throw new NotImplementedException(); }
    public static DataSet GetLastPayment(int portalID, string customer, string account) { throw new NotImplementedException(); }
    public static DataSet GetNewPAY006Recs(int portalID, int pay006PK) { throw new NotImplementedException(); }
    public static DataSet GetNewPaymentSelections(int portalID) { throw new NotImplementedException(); }
    public static DataSet GetNewPaymentSelections2(int portalID, string extSource) { throw new NotImplementedException(); }
    public static string InsertUTL045_External(int portalID, string key, string customer, string account, string transCode,
      double amount, string extReference, string token, string extSource, int paymentGatewayID, DateTime paymentDate) { throw new NotImplementedException(); }
    public static bool AddParameter(int portalID, string key, string extSource, double identifier, string name, string value) { throw new NotImplementedException(); }
    public static double GetCounter(int portalID, string key, string extSource) { throw new NotImplementedException(); }
    public static bool DeleteParameters(int portalID, string key, string extSource, double identifier) { throw new NotImplementedException(); }
    public static bool DeleteOldParameters(int portalID, string key) { throw new NotImplementedException(); }
    public static List<PaymentParameterList> RetrieveParameters(int portalID, string key, string extSource, double identifier) { throw new NotImplementedException(); }
    public static DataTable GetCardTypes(int portalID, string key) { throw new NotImplementedException(); }
    public static DataTable GetCardTypes2(int portalID, string key, string extSource) { throw new NotImplementedException(); }
    public static DataTable GetPADefaults(int portalID, string key, string source) { throw new NotImplementedException(); }
    public static bool PAManagerDbAccessible() { throw new NotImplementedException(); }
    public static bool PaymentQueueDbAccessible() { throw new NotImplementedException(); }
  }
}
