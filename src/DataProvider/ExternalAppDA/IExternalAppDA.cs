/*
 * Declares the customer-system calls the gateway makes. They cover writing, voiding and listing
 * UTL045 rows, finding a customer account's last payment in UTL045 or BIF956, and checking whether
 * a matching UTL045 row already exists. They also read account types, convenience-fee values and
 * SYS001 settings. The gateway database and two values of its own travel with each instance as
 * settable properties.
 */
using System;
using System.Data;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;

namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  /// <summary>
  /// A utility's customer system: UTL045 payments, BIF956 billing history, SYS001 settings.
  /// </summary>
  public interface IExternalAppDA
  {
    IPaymentGatewayDA PaymentGatewayDA { get; set; }
    string ExternalSource { get; set; }
    double ParameterId { get; set; }

    string InsertUTL045(int portalID, string key, string customer, string account, string transCode, double amount,
      string extReference, string ref2, string thirdParty, int transactionID, DateTime when);
    /// <summary>
    /// Takes the same arguments as InsertUTL045, plus the two flags at the end.
    /// </summary>
    string InsertUTL045_2(int portalID, string key, string customer, string account, string transCode, double amount,
      string extReference, string ref2, string thirdParty, int transactionID, DateTime when, bool paramedicFee, bool donation);
    bool UpdateUTL045(int pk, bool voided, string text);
    DataSet GetUTL045Recs(DateTime from, DateTime to);

    string GetAccountType(string customer, string account);
    string GetTransCodeForCCConvenienceFee(string transCode);
    SYS001Info GetSys001Info_V3();
    /// <summary>
    /// Takes an ExternalConnectionInfo instead of a portal ID; that is the record
    /// GetExternalConnectionInfo builds from the gateway database.
    /// </summary>
    bool InsertUTL045_V3_NoPayAuthorizer(ExternalConnectionInfo connInfo, string customer, string account, string transCode,
      double amount, string payProvider, string routing, string bankAccount, string accountType, string name);

    DataSet GetLastPaymentFromUTL045(int portalID, string customer, string account);
    DataSet GetLastPaymentFromBIF956(int portalID, string customer, string account);
    DataSet GetLastPaymentFromBIF956_Filtered(int portalID, string customer, string account, string transactionsFiltered);
    DataSet GetLastPaymentPKFromUTL045(string customer, string account);
    bool ExistInUTL045(string customer, string account, string transCode, double amount, string externalSource);
    bool ExistDownPaymentInUTL045(string customer, string account, string transCode, double amount);
    decimal GetCCConvenienceFee(string origin);
    bool CISDbAccessible(string connectionString);
  }
}
