/*
 * PaymentGatewayDABase implements every member here with shared SQL, and the Oracle class adds
 * only the driver and marker.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  /// <summary>
  /// The gateway's own database: the PAY006 log, response codes, payment split, stored payment methods,
  /// postback parameters and payment queries.
  /// </summary>
  public interface IPaymentGatewayDA
  {
    /// <summary>
    /// Returns the new PAY006 key, or -1 when the insert fails.
    /// </summary>
    int CreateLogEntry(int portalID, string key, string customer, string account, string type, string callCode,
      string thirdParty, string resultCode, string browserInfo, double amount, int parentTransaction,
      string extReference, string extSource);

    Dictionary<string, string> GetResponseCodes(string thirdParty, int portalID, string lang);
    string GetResponseDesc(string thirdParty, int portalID, string lang, string code);

    int GetCSIOrganizationID(int portalID);
    DataSet GetPAY006Recs(int portalID, DateTime from, DateTime to);
    /// <summary>
    /// The returned object keeps IsFilled unset when the profile ID has no row.
    /// </summary>
    ECheckPaymentProfile RetrieveECheckProfile(int profileId, SYS001Info sys001Info);

    List<CustomerAccountPayment> GetPaymentData(int portalID, string key, string extSource, double uniqueId);
    /// <summary>
    /// Replaces any split stored before under the same portal, external source and unique ID.
    /// </summary>
    bool InsertPaymentData(int portalID, string key, string extSource, double uniqueId, List<CustomerAccountPayment> items);

    bool AddCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item, string encKey, int iteration, string salt, string vector);
    bool DeleteCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item);
    List<PaymentHistoryItem> RetrieveCustomerPaymentHistoryItems(int portalID, string key, string customer, string account, SYS001Info sys001Info);

    /// <summary>
    /// Needs at least four values; the first four name the set.
    /// </summary>
    bool StorePostbackParameters(int portalID, string[] parameters);
    /// <summary>
    /// Returns the values in stored order, with the four naming values first, or null when none are
    /// stored.
    /// </summary>
    string[] RetrievePostbackParameters(int portalID, string customer, string account, string extSource, string settleCode);

    DataSet GetPayTransYears(int portalID);
    DataSet GetApprovalPayByYearMonth(int portalID, int year, int month);
    DataSet GetApprovalPayByCustAcct(int portalID, string customer, string account, double amount, DateTime dateTime);
    DataSet GetPaymentByPK(long pk);
  }
}
