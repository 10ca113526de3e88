using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Advanced.WebService.PaymentGateway.DataProvider.DB;


namespace Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA
{
  /// <summary>
  /// The SQL both back-ends share; Oracle and SQLServer differ in provider and parameter marker.
  /// </summary>
  public abstract class PaymentGatewayDABase : DbAccess, IPaymentGatewayDA
  {
    protected PaymentGatewayDABase(string connectionString, string schema) : base(connectionString, schema) { }

    public virtual int CreateLogEntry(int portalID, string key, string customer, string account, string type, string callCode, string thirdParty, string resultCode, string browserInfo, double amount, int parentTransaction, string extReference, string extSource) { throw new NotImplementedException(); }
    public virtual Dictionary<string, string> GetResponseCodes(string thirdParty, int portalID, string lang) { throw new NotImplementedException(); }
    public virtual string GetResponseDesc(string thirdParty, int portalID, string lang, string code) { throw new NotImplementedException(); }
    public virtual int GetCSIOrganizationID(int portalID) { throw new NotImplementedException(); }
    public virtual DataSet GetPAY006Recs(int portalID, DateTime from, DateTime to) { throw new NotImplementedException(); }
    public virtual ECheckPaymentProfile RetrieveECheckProfile(int profileId, SYS001Info sys001Info) { throw new NotImplementedException(); }
    public virtual List<CustomerAccountPayment> GetPaymentData(int portalID, string key, string extSource, double uniqueId) { throw new NotImplementedException(); }
    public virtual bool InsertPaymentData(int portalID, string key, string extSource, double uniqueId, List<CustomerAccountPayment> items) { throw new NotImplementedException(); }
    public virtual bool AddCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item, string encKey, int iteration, string salt, string vector) { throw new NotImplementedException(); }
    public virtual bool DeleteCustomerPaymentHistoryItem(int portalID, string key, PaymentHistoryItem item) { throw new NotImplementedException(); }
    public virtual List<PaymentHistoryItem> RetrieveCustomerPaymentHistoryItems(int portalID, string key, string customer, string account, SYS001Info sys001Info) { throw new NotImplementedException(); }
    public virtual bool StorePostbackParameters(int portalID, string[] parameters) { throw new NotImplementedException(); }
    public virtual string[] RetrievePostbackParameters(int portalID, string customer, string account, string extSource, string settleCode) { throw new NotImplementedException(); }
    public virtual DataSet GetPayTransYears(int portalID) { throw new NotImplementedException(); }
    public virtual DataSet GetApprovalPayByYearMonth(int portalID, int year, int month) { throw new NotImplementedException(); }
    public virtual DataSet GetApprovalPayByCustAcct(int portalID, string customer, string account, double amount, DateTime dateTime) { throw new NotImplementedException(); }
    public virtual DataSet GetPaymentByPK(long pk) { throw new NotImplementedException(); }
  }
}
