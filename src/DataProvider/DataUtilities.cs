/*
 * Gives the rest of the service one static entry to the gateway database. Most reads build a new
 * gateway data-access object through Gateway and run inside Read, which logs any exception under
 * the method's name and returns a fallback the caller picks instead of throwing. Calls that carry
 * the portal's key go through Keyed, which checks the key on that same object first.
 * GetLastPayment, GetNewPAY006Recs and both GetNewPaymentSelections skip Read, so their exceptions
 * reach the caller, and WriteLog is the log path the data-access classes also use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// The gateway database's portal-level reads and writes, the log, and the parameter store.
  /// </summary>
  public static class DataUtilities
  {
    /// <summary>The service's log; its listeners are set in the configuration's system.diagnostics section.</summary>
    private static readonly TraceSource Log = new TraceSource("AdvancedPaymentAuthorization", SourceLevels.All);

    public static void WriteLog(string message, TraceEventType type, string category)
    {
      try
      {
        // The entry text starts with a local timestamp to the millisecond, then the category in
        // brackets, and the event id is always 0; flushing after every event sends the entry to
        // the listeners at once rather than leaving it buffered.
        Log.TraceEvent(type, 0, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + category + "] " + message);
        Log.Flush();
      }
      catch (Exception)
      {
        // a log that cannot be written must not stop a payment
      }
    }

    /// <summary>Masks a secret for the log, showing at most its last 4 characters (fewer for short ones).</summary>
    public static string Abbreviate(string value)
    {
      if (string.IsNullOrEmpty(value)) return value;
      // At most half the characters are shown, capped at 4: a 10-character value such as
      // 1234567890 gives ******7890, 5 characters show the last 2, and a 1-character value shows
      // none and is fully starred. Null and empty come back unchanged.
      int shown = Math.Min(4, value.Length / 2);
      return new string('*', value.Length - shown) + value.Substring(value.Length - shown);
    }

    public static bool IsValidKey(int portalID, string key)
    {
      // A database failure also answers false, so a caller cannot tell an unreachable database
      // from a rejected key.
      return Read("IsValidKey", false, da => da.IsValidKey(portalID, key));
    }

    public static PaymentGatewayConnectionInfo GetPaymentGatewayConnectionInfo(int portalID)
    {
      // The fallback is a new, empty PaymentGatewayConnectionInfo whose IsFilled is false, so
      // callers get an object rather than null and can test IsFilled.
      return Read("GetPaymentGatewayConnectionInfo", new PaymentGatewayConnectionInfo(), da => da.GetPaymentGatewayConnectionInfo(portalID));
    }

    public static ExternalConnectionInfo GetExternalConnectionInfo(int portalID)
    {
      return Read("GetExternalConnectionInfo", new ExternalConnectionInfo(), da => da.GetExternalConnectionInfo(portalID));
    }

    public static string GetPaymentCode(string cardType, int portalID)
    {
      return Read("GetPaymentCode", "", da => da.GetPaymentCode(cardType, portalID, ""));
    }

    public static string GetPaymentCode2(string cardType, int portalID, string extSource)
    {
      return Read("GetPaymentCode2", "", da => da.GetPaymentCode(cardType, portalID, extSource));
    }

    public static bool IsPAY005ExtSourceUsed(int portalID)
    {
      return Read("IsPAY005ExtSourceUsed", false, da => da.IsPAY005ExtSourceUsed(portalID));
    }

    public static string GetPaymentProvider(int portalID)
    {
      // A failed read yields the empty fallback whose ThirdParty is null, which becomes "" here,
      // so this never returns null.
      return GetPaymentGatewayConnectionInfo(portalID).ThirdParty ?? "";
    }

    public static string GetCreditCardType(int portalID, string authorizationCardType)
    {
      return Read("GetCreditCardType", "", da => da.GetCreditCardType(portalID, authorizationCardType));
    }

    public static bool GetPasswordAndKey(int portalID, List<string> encList)
    {
      return Read("GetPasswordAndKey", false, da => da.GetPasswordAndKey(portalID, encList));
    }

    public static DataSet GetLastPayment(int portalID, string customer, string account)
    {
      // No Read wrapper here: a database error or an unknown DB setting throws to the caller
      // instead of answering a fallback.
      return Gateway().GetLastPayment(portalID, customer, account);
    }

    public static DataSet GetNewPAY006Recs(int portalID, int pay006PK)
    {
      return Gateway().GetNewPAY006Recs(portalID, pay006PK);
    }

    public static DataSet GetNewPaymentSelections(int portalID)
    {
      // Passes null as the source, whereas GetNewPaymentSelections2 turns a null source into "",
      // so the two reach the data-access layer with different values.
      return Gateway().GetNewPaymentSelections(portalID, null);
    }

    public static DataSet GetNewPaymentSelections2(int portalID, string extSource)
    {
      return Gateway().GetNewPaymentSelections(portalID, extSource ?? "");
    }

    /// <summary>Writes a payment made elsewhere into the portal's UTL045: "" on success, else the error.</summary>
    public static string InsertUTL045_External(int portalID, string key, string customer, string account, string transCode,
      double amount, string extReference, string token, string extSource, int paymentGatewayID, DateTime paymentDate)
    {
      try
      {
        // A null builder result means the portal has no customer system; that case is answered as
        // text, like every other failure of this method.
        IExternalAppDA externalAppDA = PaymentAuthorization.BuildExternalAppDA(portalID);
        if (externalAppDA == null) return "No customer system for portal " + portalID;
        // With the gateway access and external source set, InsertUTL045 can look up a split
        // payment; it also needs a non-zero ParameterId, which is not set here.
        externalAppDA.PaymentGatewayDA = PaymentAuthorization.BuildPaymentGatewayDA();
        externalAppDA.ExternalSource = extSource;
        // In ExternalAppDABase the positions map the token to C_EXTREFERENCE2, extSource to
        // C_EXTSOURCE and paymentGatewayID to I_TRANSACTIONID.
        return externalAppDA.InsertUTL045(portalID, key, customer, account, transCode, amount, extReference, token, extSource,
          paymentGatewayID, paymentDate);
      }
      catch (Exception ex)
      {
        WriteLog("DataUtilities::InsertUTL045_External Exception: " + ex.Message, TraceEventType.Error, "Error");
        return ex.Message;
      }
    }

    public static bool AddParameter(int portalID, string key, string extSource, double identifier, string name, string value)
    {
      return Keyed("AddParameter", portalID, key, false, da => da.AddParameter(portalID, extSource, identifier, name, value));
    }

    /// <summary>The next identifier of the portal and external source; -1 on failure.</summary>
    public static double GetCounter(int portalID, string key, string extSource)
    {
      return Keyed("GetCounter", portalID, key, -1.0, da => da.GetCounter(portalID, extSource));
    }

    public static bool DeleteParameters(int portalID, string key, string extSource, double identifier)
    {
      return Keyed("DeleteParameters", portalID, key, false, da => da.DeleteParameters(portalID, extSource, identifier));
    }

    /// <summary>Deletes the portal's stored parameters older than a day.</summary>
    public static bool DeleteOldParameters(int portalID, string key)
    {
      // The cutoff is 24 hours before the current local time, so a call at 10:00 passes 10:00 of
      // the previous day.
      return Keyed("DeleteOldParameters", portalID, key, false, da => da.DeleteOldParameters(portalID, DateTime.Now.AddDays(-1)));
    }

    public static List<PaymentParameterList> RetrieveParameters(int portalID, string key, string extSource, double identifier)
    {
      return Keyed("RetrieveParameters", portalID, key, new List<PaymentParameterList>(), da => da.RetrieveParameters(portalID, extSource, identifier));
    }

    public static DataTable GetCardTypes(int portalID, string key)
    {
      return Keyed("GetCardTypes", portalID, key, null, da => da.GetCardTypes(portalID, ""));
    }

    public static DataTable GetCardTypes2(int portalID, string key, string extSource)
    {
      return Keyed("GetCardTypes2", portalID, key, null, da => da.GetCardTypes(portalID, extSource));
    }

    /// <summary>SALT, ENCKEY, ITERATION, VECTOR of the portal and source.</summary>
    public static DataTable GetPADefaults(int portalID, string key, string source)
    {
      return Keyed("GetPADefaults", portalID, key, null, da => da.GetPADefaults(portalID, source));
    }

    public static bool PAManagerDbAccessible()
    {
      // PAManagerDbAccessible and PaymentQueueDbAccessible make the same IsAccessible call on the
      // gateway database, so they always answer alike.
      return Read("PAManagerDbAccessible", false, da => da.IsAccessible());
    }

    public static bool PaymentQueueDbAccessible()
    {
      return Read("PaymentQueueDbAccessible", false, da => da.IsAccessible());
    }

    /// <summary>The gateway database, on the back-end the settings name (DB, SqlConnectString).</summary>
    private static PaymentGatewayDABase Gateway()
    {
      // The as cast turns any builder result that is not a PaymentGatewayDABase, null included,
      // into the exception below. A new object is built on every call, and since Read calls
      // Gateway inside its try, this exception is logged and answered with the fallback there.
      PaymentGatewayDABase da = PaymentAuthorization.BuildPaymentGatewayDA() as PaymentGatewayDABase;
      if (da == null) throw new ApplicationException("Unknown gateway database type (AppSetting DB)");
      return da;
    }

    /// <summary>A read of the gateway database; a failure is logged and answers the fallback.</summary>
    private static T Read<T>(string what, T fallback, Func<PaymentGatewayDABase, T> read)
    {
      try
      {
        return read(Gateway());
      }
      catch (Exception ex)
      {
        WriteLog("DataUtilities::" + what + " Exception: " + ex.Message, TraceEventType.Error, "Error");
        return fallback;
      }
    }

    /// <summary>As Read, for calls that carry the portal's key: an invalid key answers the fallback.</summary>
    private static T Keyed<T>(string what, int portalID, string key, T fallback, Func<PaymentGatewayDABase, T> read)
    {
      // Nested in Read so that an exception in the key check itself is logged and answered like
      // one in the read. The check and the read use the same data-access object, and a rejected
      // key writes its own log line, distinct from Read's exception line.
      return Read(what, fallback, da =>
      {
        if (da.IsValidKey(portalID, key)) return read(da);
        WriteLog("DataUtilities::" + what + ": The provided key is invalid.", TraceEventType.Error, "Error");
        return fallback;
      });
    }
  }
}
