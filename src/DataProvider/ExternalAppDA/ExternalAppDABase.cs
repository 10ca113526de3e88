using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Advanced.WebService.PaymentGateway.DataProvider.DB;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;

namespace Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA
{
  /// <summary>
  /// The SQL both back-ends share; Oracle and SQLServer differ in provider and parameter marker.
  /// </summary>
  public abstract class ExternalAppDABase : DbAccess, IExternalAppDA
  {
    protected ExternalAppDABase(string connectionString, string schema) : base(connectionString, schema) { }

    public IPaymentGatewayDA PaymentGatewayDA { get; set; }
    public string ExternalSource { get; set; }
    public double ParameterId { get; set; }
    public virtual string InsertUTL045(int portalID, string key, string customer, string account, string transCode, double amount, string extReference, string ref2, string thirdParty, int transactionID, DateTime when) { throw new NotImplementedException(); }
    public virtual string InsertUTL045_2(int portalID, string key, string customer, string account, string transCode, double amount, string extReference, string ref2, string thirdParty, int transactionID, DateTime when, bool paramedicFee, bool donation) { throw new NotImplementedException(); }
    public virtual bool UpdateUTL045(int pk, bool voided, string text) { throw new NotImplementedException(); }
    public virtual DataSet GetUTL045Recs(DateTime from, DateTime to) { throw new NotImplementedException(); }
    public virtual string GetAccountType(string customer, string account) { throw new NotImplementedException(); }
    public virtual string GetTransCodeForCCConvenienceFee(string transCode) { throw new NotImplementedException(); }
    public virtual SYS001Info GetSys001Info_V3() { throw new NotImplementedException(); }
    public virtual bool InsertUTL045_V3_NoPayAuthorizer(ExternalConnectionInfo connInfo, string customer, string account, string transCode, double amount, string payProvider, string routing, string bankAccount, string accountType, string name) { throw new NotImplementedException(); }
    public virtual DataSet GetLastPaymentFromUTL045(int portalID, string customer, string account) { throw new NotImplementedException(); }
    public virtual DataSet GetLastPaymentFromBIF956(int portalID, string customer, string account) { throw new NotImplementedException(); }
    public virtual DataSet GetLastPaymentFromBIF956_Filtered(int portalID, string customer, string account, string transactionsFiltered) { throw new NotImplementedException(); }
    public virtual DataSet GetLastPaymentPKFromUTL045(string customer, string account) { throw new NotImplementedException(); }
    public virtual bool ExistInUTL045(string customer, string account, string transCode, double amount, string externalSource) { throw new NotImplementedException(); }
    public virtual bool ExistDownPaymentInUTL045(string customer, string account, string transCode, double amount) { throw new NotImplementedException(); }
    public virtual decimal GetCCConvenienceFee(string origin) { throw new NotImplementedException(); }
    public virtual bool CISDbAccessible(string connectionString) { throw new NotImplementedException(); }
  }
}
