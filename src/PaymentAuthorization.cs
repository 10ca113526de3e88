/*
 * Abstract base for payment gateway processors. It declares the operations each gateway implements
 * and provides shared helpers: a default result, response-code descriptions looked up by UI
 * language, user-facing result text, AES decryption using parameters stored in configuration
 * tables, data-access objects chosen by backend type, and confirmation email bodies. The lookup
 * helpers dereference PaymentGatewayDA, so a subclass must assign it first, for example through
 * SetPaymentGatewayDA. Most helpers log and swallow failures, returning empty values instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Configuration;
using System.Text;
using System.Diagnostics;

using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;
using Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA;
using Advanced.WebService.PaymentGateway.DataProvider;

using Advanced.WebService.PaymentGateway.DataProvider.Configuration;

using Advanced.Cryptography;

namespace Advanced.WebService.PaymentGateway
{
  public abstract class PaymentAuthorization
  {

    /// <summary>
    /// Null until SetPaymentGatewayDA or a subclass assigns PaymentGatewayDA; the response-code
    /// helpers depend on it.
    /// </summary>
    private IPaymentGatewayDA _PaymentGatewayDA;
    /// <summary>
    /// Assigned per portal by SetExternalAppDA from that portal's backend type.
    /// </summary>
    private IExternalAppDA _ExternalAppDA;

    public abstract PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee);
    public abstract PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment);
    public abstract PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment);
    public abstract PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter TransactionVoid);
    public abstract PaymentAuthorizationReturn RefundPayment();
    public abstract PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment);
    public abstract PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment);
    public abstract PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment);
    public abstract PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment);
    public abstract PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment);
    public abstract PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment);
    public abstract PaymentAuthorizationReturn UpdateCheckRecurringToken(ECheckPaymentParameter eCheckPayment);
    public abstract PaymentAuthorizationReturn DeleteCheckRecurringToken(ECheckPaymentParameter eCheckPayment);
    public abstract PaymentAuthorizationReturn GetAuthorizationType();
    public abstract PaymentAuthorizationReturn GetAuthorizationCode();
    public abstract PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate, DateTime MaxDate, string TransactionCode);

    public abstract PaymentAuthorizationReturn ProcessReturn(ProcessPayment input);
    public abstract PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId);

    /// <summary>
    /// Starting state for every result: not approved, status Unknown, code "-999". The
    /// user-friendly text starts as the success message, so a path that never replaces it shows
    /// success wording while WasApproved is false.
    /// </summary>
    protected PaymentAuthorizationReturn InitializeReturnValue()
    {
      return new PaymentAuthorizationReturn
      {
        ResultCode = "-999",                                          // default error code for unknown failure
        ResultText = "",
        UserFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS, // default user friendly message  
        ResultValue = Strings.NO_VALUE,
        AdditionalData = Strings.NO_VALUE,
        WasApproved = false,
        AuthCode = Strings.NO_VALUE,
        AdditionalData2 = Strings.NO_VALUE,
        AdvancedStatus = PaymentAuthorizationReturn.AdvStatus.Unknown
      };
    }

    //Determine the AUTHORIZATION RESPONSE CODE
    protected bool LookupResponseDescription(string thirdParty, int portalID, ref PaymentAuthorizationReturn returnValue)
    {
      // Appends the stored description of returnValue.ResultCode to returnValue.ResultText. It
      // returns true only when the gateway's code table for this third party, portal and language
      // contains the code.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("thirdParty ({0})", thirdParty)
          .AppendFormat(", portalID ({0})", portalID)
          .AppendFormat(", returnValue ({0})", returnValue);
      DataUtilities.WriteLog("PaymentAuthorization::LookupResponseDescription parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      bool retValue = false;
      Dictionary<string, string> dict = null;

      // The language key is the culture name in upper case, cut to its first two letters when it
      // contains a hyphen. For example, "en-US" becomes "EN" and "fr" stays "FR".
      string lang = System.Globalization.CultureInfo.CurrentUICulture.Name.ToUpper();
      if (lang.Contains("-"))
        lang = lang.Substring(0, 2);


      try
      {
        dict = PaymentGatewayDA.GetResponseCodes(thirdParty, portalID, lang);
      }
      catch (Exception e)
      {
        // When the table cannot be loaded, the error text is appended to ResultText and false is
        // returned; ResultCode is left unchanged.
        returnValue.ResultText += string.Format(" : " + Strings.RESP_CODE_ERR, e.Message);
        return retValue;
      }

      // The code is trimmed and upper-cased before the lookup, so it matches only table keys
      // stored in that form.
      string tempVal = returnValue.ResultCode.Trim().ToUpper();
      if (!string.IsNullOrEmpty(tempVal))
      {
        if (tempVal.Contains(":"))
        {
          tempVal = tempVal.Substring(0, tempVal.IndexOf(":") - 1);
        }
      }


      // An unknown code leaves ResultText unchanged and returns false.
      if (dict.ContainsKey(tempVal))
      {
        returnValue.ResultText += string.Format(" : " + Strings.RESPONSE_CODE + " = {0}", dict[tempVal]);
        retValue = true;
      }
      return retValue;
    }

    //Determine the AUTHORIZATION RESPONSE DESCRIPTION
    protected string GetResponseDescription(string thirdParty, int portalID, string responseCode)
    {
      // Uses the same language rule as LookupResponseDescription but asks the data layer for a
      // single description. It does not catch exceptions, so a data failure reaches the caller.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("thirdParty ({0})", thirdParty)
          .AppendFormat(", portalID ({0})", portalID)
          .AppendFormat(", responseCode ({0})", responseCode);

      DataUtilities.WriteLog("PaymentAuthorization::GetResponseDescription parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      string retValue = "";

      string lang = System.Globalization.CultureInfo.CurrentUICulture.Name.ToUpper();
      if (lang.Contains("-"))
        lang = lang.Substring(0, 2);

      retValue = PaymentGatewayDA.GetResponseDesc(thirdParty, portalID, lang, responseCode);

      return retValue;
    }

 
    /// <summary>
    /// Chooses user-facing text in three cases: declined gives the failure text, approved and saved
    /// gives the success text, and approved but not saved gives success-with-errors.
    /// databaseUpdated is ignored when the payment was not approved.
    /// </summary>
    protected string BuildUserFriendlyResultText(bool wasApproved, bool databaseUpdated)
    {
      string userFriendlyResultText = string.Empty;

      if (!wasApproved)
      {
        userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_FAILED;
      }
      else if (databaseUpdated)
      {
        userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS;
      }
      else
      {
        userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS_WITH_ERRORS;
      }
      return userFriendlyResultText;
    }

    /// <summary>
    /// None is a valid operation and yields an empty string from the overload below.
    /// </summary>
    protected enum TokenOperation { None, Create, Update, Delete };
    /// <summary>
    /// Uses the same three-way choice as the payment overload, with separate texts for token
    /// create, update and delete.
    /// </summary>
    protected string BuildUserFriendlyResultText(TokenOperation op, bool wasApproved, bool databaseUpdated)
    {
      if (op == TokenOperation.None)
      {
        return string.Empty;
      }

      string userFriendlyResultText = string.Empty;

      switch (op)
      {
        case TokenOperation.Create:
          if (!wasApproved)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_CREATE_FAILED;
          }
          else if (databaseUpdated)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_CREATE_SUCCESS;
          }
          else
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_CREATE_SUCCESS_WITH_ERRORS;
          }
          break;

        case TokenOperation.Update:
          if (!wasApproved)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_UPDATE_FAILED;
          }
          else if (databaseUpdated)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_UPDATE_SUCCESS;
          }
          else
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_UPDATE_SUCCESS_WITH_ERRORS;
          }
          break;

        case TokenOperation.Delete:
          if (!wasApproved)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_DELETE_FAILED;
          }
          else if (databaseUpdated)
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_DELETE_SUCCESS;
          }
          else
          {
            userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_DELETE_SUCCESS_WITH_ERRORS;
          }
          break;
      }
      return userFriendlyResultText;
    }

    //====================
    //CRYPTOGRAPHY METHODS
    //----------------------

    protected Dictionary<string, string> GetCryptoInfo(int PortalID, string Key, string ExternalSource)
    {
      // Reads decryption parameters from the first row of the portal's defaults. On any failure it
      // logs and returns what was collected so far, which can be an empty or partly filled
      // dictionary.
      DataUtilities.WriteLog(
        string.Format("PaymentAuthorization::GetCryptoInfo parameters {0}", PortalID),
        TraceEventType.Information, "Information");

      Dictionary<string, string> decpVals = new Dictionary<string, string>();

      try
      {
        DataTable oPADefaults = DataUtilities.GetPADefaults(PortalID, Key, ExternalSource);

        // Rows[0] throws when no defaults exist; the catch turns that into an empty dictionary.
        decpVals.Add("salt", oPADefaults.Rows[0]["SALT"].ToString());
        decpVals.Add("key", oPADefaults.Rows[0]["ENCKEY"].ToString());
        decpVals.Add("iterations", oPADefaults.Rows[0]["ITERATION"].ToString());
        // The key is spelled "initalVector", and the decryption helpers read it under the same
        // spelling.
        decpVals.Add("initalVector", oPADefaults.Rows[0]["VECTOR"].ToString());
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog(string.Format("PaymentAuthorization::GetCryptoInfo exception {0}", ex.ToString()),
          TraceEventType.Error, "Error");
      }

      DataUtilities.WriteLog("PaymentAuthorization::GetCryptoInfo completed",
        TraceEventType.Information, "Information");

      return decpVals;
    }

    protected Dictionary<string, string> GetKeyCryptInfo(int PortalID, string Source)
    {
      // Loads the same four decryption values as GetCryptoInfo, but queries APPDEFAULT directly by
      // external source through OleDb. PortalID is only written to the log.
      StringBuilder messageBuilder = new StringBuilder()
        .AppendFormat("PortalID ({0})", PortalID)
        .AppendFormat("Source ({0})", Source);

      DataUtilities.WriteLog("PaymentAuthorization::GetCryptInfo parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      Dictionary<string, string> decpVals = new Dictionary<string, string>();

      DataTable dt = new DataTable();
      DataSet ds = new DataSet();
      OleDbDataAdapter da = new OleDbDataAdapter();
      OleDbCommand sqlcmd = new OleDbCommand();
      OleDbConnection cnn = new OleDbConnection();

      try
      {
        StringBuilder sSQL = new StringBuilder();

        sSQL.Append("SELECT EXTSOURCE, SALT, ENCKEY, ITERATION, VECTOR ");
        sSQL.Append("FROM APPDEFAULT ");
        // OleDb binds the ? placeholder by position, so the parameter's name does not affect
        // matching.
        sSQL.Append("WHERE EXTSOURCE = ? ");

        OleDbParameter parm = new OleDbParameter();

        parm = new OleDbParameter();
        parm.ParameterName = "Source";
        parm.OleDbType = OleDbType.VarChar;
        parm.Value = Source;

        sqlcmd.Parameters.Add(parm);
        da.SelectCommand = sqlcmd;

        // A missing OleDbConnectString setting makes the indexer return null, so ToString throws
        // and the catch returns an empty dictionary.
        cnn.ConnectionString = ConfigurationManager.AppSettings["OleDbConnectString"].ToString();
        cnn.Open();

        sqlcmd.CommandText = sSQL.ToString();
        sqlcmd.Connection = cnn;

        // Fill uses the connection already opened above and leaves it open; the finally block
        // closes it.
        da.Fill(ds);
        dt = ds.Tables[0];

        // When several rows share the source, only the first one is used.
        decpVals.Add("salt", dt.Rows[0]["SALT"].ToString());
        decpVals.Add("key", dt.Rows[0]["ENCKEY"].ToString());
        decpVals.Add("iterations", dt.Rows[0]["ITERATION"].ToString());
        decpVals.Add("initalVector", dt.Rows[0]["VECTOR"].ToString());

      }
      catch (Exception ex)
      {
        // Whatever entries were added before the failure are still returned.
        dt = null;
        DataUtilities.WriteLog("GetPADefaults Exception: " + ex.Message.ToString(),
        TraceEventType.Error, "Error");
      }
      finally
      {
        // Closing a connection that never opened is allowed, so this is reached even when Open or
        // the setting lookup failed.
        cnn.Close();
        da.Dispose();

        sqlcmd = null;
        cnn = null;
        da = null;
      }
      return decpVals;
    }


    protected string DecryptKey(string KeyToDecrypt, int PortalID, string ExternalSource)
    {
      // Decrypts with AES using a 256-bit key and SHA1 key derivation, with parameters from
      // GetKeyCryptInfo. Any failure is logged and yields an empty string, so callers cannot tell
      // a failure from an empty plaintext. Only the input length is logged, never its value.
      DataUtilities.WriteLog(string.Format("DecryptKey - begin, input length {0}", KeyToDecrypt == null ? 0 : KeyToDecrypt.Length),
        TraceEventType.Information, "Information");

      string decStr = string.Empty;

      try
      {
        string salt = string.Empty;
        string key = string.Empty;
        int iter = 0;
        string inv = string.Empty;
        string strIter = string.Empty;

        Dictionary<String, String> cryptInfo = GetKeyCryptInfo(PortalID, ExternalSource);

        bool found;

        found = cryptInfo.TryGetValue("salt", out salt);
        found = cryptInfo.TryGetValue("key", out key);
        found = cryptInfo.TryGetValue("iterations", out strIter);
        // If the parameters could not be loaded, strIter is null and Int32.Parse throws; the catch
        // then returns an empty string.
        iter = Int32.Parse(strIter);
        found = cryptInfo.TryGetValue("initalVector", out inv);

        DataUtilities.WriteLog(string.Format("DecryptKey - CryptoInfo: iterations {0}",
          iter), TraceEventType.Information, "Information");

        decStr = AESEncryption.Decrypt(KeyToDecrypt, key, salt, HashAlgorithm.SHA1, iter, inv, KeySize.Bits256);
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog(string.Format("DecryptKey - exception {0}", ex.ToString()),
          TraceEventType.Error, "Error");
      }

      DataUtilities.WriteLog("DecryptKey - end",
        TraceEventType.Information, "Information");

      return decStr;
    }

    protected string DecryptString(string DecryptString, int PortalID, string Key, string ExternalSource)
    {
      // Works like DecryptKey, but the parameters come from GetCryptoInfo, which is keyed by
      // portal, Key and external source.
      DataUtilities.WriteLog(string.Format("DecryptString - begin, input length {0}", DecryptString == null ? 0 : DecryptString.Length),
        TraceEventType.Information, "Information");


      string decStr = string.Empty;

      try
      {
        string salt = string.Empty;
        string key = string.Empty;
        int iter = 0;
        string inv = string.Empty;
        string strIter = string.Empty;

        Dictionary<String, String> cryptInfo = GetCryptoInfo(PortalID, Key, ExternalSource);

        bool found;

        found = cryptInfo.TryGetValue("salt", out salt);
        found = cryptInfo.TryGetValue("key", out key);
        found = cryptInfo.TryGetValue("iterations", out strIter);
        // A missing or non-numeric iteration count throws here and ends in the catch with an empty
        // result.
        iter = Int32.Parse(strIter);
        found = cryptInfo.TryGetValue("initalVector", out inv);

        DataUtilities.WriteLog(string.Format("DecryptString - CryptoInfo: iterations {0}",
          iter), TraceEventType.Information, "Information");

        decStr = AESEncryption.Decrypt(DecryptString, key, salt, HashAlgorithm.SHA1, iter, inv, KeySize.Bits256);
      }
      catch (Exception ex)
      {
        DataUtilities.WriteLog(string.Format("DecryptString - exception {0}", ex.ToString()),
          TraceEventType.Error, "Error");
      }

      DataUtilities.WriteLog("ClearCreditCard - end",
        TraceEventType.Information, "Information");

      return decStr;
    }


    protected bool SetExternalAppDA(int portalID)
    {
      // Builds the portal's external data-access object from its stored connection info and gives
      // it its own PaymentGatewayDA built from configuration. BackEndType must be exactly "ORACLE"
      // or "SQLSERVER" with no case folding; any other value returns false and leaves
      // ExternalAppDA unchanged.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("portalID ({0})", portalID);

      ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);

      string backEndType = connInfo.BackEndType;
      string connectionString = connInfo.ConnectionString;
      string schema = connInfo.Schema;
      bool returnValue = false;

      switch (backEndType)
      {

        case "ORACLE":
          ExternalAppDA = new Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.Oracle(connectionString, schema);
          // Since we need this inside the Oracle external app DAL, we need to build it there
          ExternalAppDA.PaymentGatewayDA = BuildPaymentGatewayDA(); 
          returnValue = true;
          break;

        case "SQLSERVER":
          ExternalAppDA = new Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.SQLServer(connectionString, schema);
          // Since we need this inside the SQL Server external app DAL, we need to build it there
          ExternalAppDA.PaymentGatewayDA = BuildPaymentGatewayDA(); 
          returnValue = true;
          break;

        default:
          returnValue = false;
          break;
      }

      return returnValue;
    }

    protected bool SetPaymentGatewayDA()
    {
      // The property is overwritten even when the builder returns null, so an unsupported backend
      // clears any earlier value and returns false.
      IPaymentGatewayDA da = BuildPaymentGatewayDA();
      PaymentGatewayDA = da;

      return (da != null);
    }

    internal static IPaymentGatewayDA BuildPaymentGatewayDA()
    {
      // The DB setting is upper-cased, so any letter case selects a backend. A missing setting
      // throws here and is not caught. Schema is always empty for this data layer.
      string backEndType = ConfigurationManager.AppSettings["DB"].ToString().ToUpper();
      string connectionString = ConfigurationManager.AppSettings["SqlConnectString"].ToString();
      string schema = "";

      IPaymentGatewayDA paymentGatewayDA = null;

      switch (backEndType)
      {
        case "ORACLE":
          paymentGatewayDA = new Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.Oracle(connectionString, schema);
          break;

        case "SQLSERVER":
          paymentGatewayDA = new Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.SQLServer(connectionString, schema);
          break;
      }

      return paymentGatewayDA;
    }

    internal static IExternalAppDA BuildExternalAppDA(int portalID)
    {
      // Static form of SetExternalAppDA. It returns the new object, or null for an unknown backend
      // type, and does not assign a PaymentGatewayDA to it.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("portalID ({0})", portalID);

      ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);

      string backEndType = connInfo.BackEndType;
      string connectionString = connInfo.ConnectionString;
      string schema = connInfo.Schema;
      bool returnValue = false;

      IExternalAppDA externalAppDA = null;

      switch (backEndType)
      {
        case "ORACLE":
          externalAppDA = new Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.Oracle(connectionString, schema);
          break;

        case "SQLSERVER":
          externalAppDA = new Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.SQLServer(connectionString, schema);
          break;
      }

      return externalAppDA;
    }

    protected IPaymentGatewayDA PaymentGatewayDA
    {
      get { return _PaymentGatewayDA; }
      set { _PaymentGatewayDA = value; }
    }
    protected IExternalAppDA ExternalAppDA
    {
      get { return _ExternalAppDA; }
      set { _ExternalAppDA = value; }
    }

    private SendEmailParameter SetupEmail()
    {
      // Builds the shared mail settings. Each confirmation builder replaces ToAddress, Body and
      // Subject, so only the SMTP values carry through.
      DataUtilities.WriteLog("PaymentAuthorization::SetupEmail parameters: <no parameters>",
        TraceEventType.Information, "Information");

      SendEmailParameter emailParameter = new SendEmailParameter()
      {
        Body = "",
        FromAddress = "payments@mail.example",
        ToAddress = "payments@mail.example",
        Subject = "",
        SMTPHost = "localhost",
        SMTPPort = 25,
        UseDefaultCredentials = true,
        SMTPUser = "mailuser",
        SMTPPassword = "<SMTP_PASSWORD>",
        SMTPDomain = "EXAMPLEDOMAIN"
      };

      return emailParameter;
    }

    protected SendEmailParameter BuildCreditCardConfirmationEmail(CreditCardPaymentParameter creditCardPayment)
    {
      // Fills the card confirmation template by replacing each placeholder in turn. The card
      // number is shortened with DataUtilities.Abbreviate and the holder name is upper-cased.
      // Amounts use the current culture's currency format; for example, Amount 100 and FeeAmount
      // 2.50 give a TOTAL of "$102.50" under en-US.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("creditCardPayment ({0})", creditCardPayment);

      DataUtilities.WriteLog("PaymentAuthorization::BuildCreditCardConfirmationEmail parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      SendEmailParameter emailParameter = SetupEmail();

      emailParameter.ToAddress = creditCardPayment.eMail;

      string template = Resources.CreditCardPaymentConfirmationTemplate;

      string tempOut = template.Replace("<<CUSTOMER>>", creditCardPayment.CardHolderName.ToUpper());
      string tempOut2 = tempOut.Replace("<<NAME>>", creditCardPayment.CardHolderName.ToUpper());
      string tempOut4 = tempOut2.Replace("<<CREDITCARD>>", DataUtilities.Abbreviate(creditCardPayment.CreditCardNumber));
      string tempOut5 = tempOut4.Replace("<<EXPIRY>>", creditCardPayment.ExpiryDate);
      // The date is taken when the email is built, in the server's local time zone.
      string tempOut6 = tempOut5.Replace("<<NOW>>", System.DateTime.Now.ToLongDateString());
      string tempOut7 = tempOut6.Replace("<<PAYAMT>>", creditCardPayment.Amount.ToString("C"));
      string tempOut8 = tempOut7.Replace("<<FEEAMT>>", creditCardPayment.FeeAmount.ToString("C"));
      string tempOut9 = tempOut8.Replace("<<TOTAL>>",
        (creditCardPayment.FeeAmount + creditCardPayment.Amount).ToString("C"));

      emailParameter.Body = tempOut9;
      emailParameter.Subject = "Payment Confirmation";

      return emailParameter;
    }

    protected SendEmailParameter BuildECheckConfirmationEmail(ECheckPaymentParameter eCheckPayment)
    {
      // Fills the check confirmation template the same way, abbreviating both the account number
      // and the routing number. TOTAL is again FeeAmount plus Amount in currency format.
      StringBuilder messageBuilder = new StringBuilder()
          .AppendFormat("eCheckPayment ({0})", eCheckPayment);

      DataUtilities.WriteLog("PaymentAuthorization::BuildECheckConfirmationEmail parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      SendEmailParameter emailParameter = SetupEmail();

      emailParameter.ToAddress = eCheckPayment.eMail;

      string template = Resources.ECheckPaymentConfirmationTemplate;

      string tempOut = template.Replace("<<CUSTOMER>>", eCheckPayment.Name);
      string tempOut1 = tempOut.Replace("<<ACCOUNTNUMBER>>", DataUtilities.Abbreviate(eCheckPayment.CheckAccountNumber));
      string tempOut2 = tempOut1.Replace("<<ROUTINGNUMBER>>", DataUtilities.Abbreviate(eCheckPayment.RoutingNumber));
      string tempOut3 = tempOut2.Replace("<<NAME>>", eCheckPayment.Name);
      string tempOut4 = tempOut3.Replace("<<EFFECTIVEDATE>>", "EffectiveDate");
      string tempOut5 = tempOut4.Replace("<<NOW>>", System.DateTime.Now.ToLongDateString());
      string tempOut6 = tempOut5.Replace("<<PAYAMT>>", eCheckPayment.Amount.ToString("C"));
      string tempOut7 = tempOut6.Replace("<<FEEAMT>>", eCheckPayment.FeeAmount.ToString("C"));
      string tempOut8 = tempOut7.Replace("<<TOTAL>>",
        (eCheckPayment.FeeAmount + eCheckPayment.Amount).ToString("C"));

      emailParameter.Body = tempOut8;
      emailParameter.Subject = "Check Payment Confirmation";

      return emailParameter;
    }

    protected void SendConfirmationEmail(SendEmailParameter emailParameter)
    {
      // Exceptions from Utilities.SendEmail are not caught here and reach the caller.
      StringBuilder messageBuilder = new StringBuilder()
                .AppendFormat("emailParameter ({0})", emailParameter);

      DataUtilities.WriteLog("PaymentAuthorization::SendConfirmationEmail parameters: " + messageBuilder.ToString(),
        TraceEventType.Information, "Information");

      Utilities.SendEmail(emailParameter);
    }

     private string MaskCreditCardNumber(string number)
     {
       // Returns null, empty or shorter-than-four inputs unchanged. Otherwise it returns six
       // asterisks followed by the last four characters; for example, "4111111111111111" gives
       // "******1111".
       StringBuilder messageBuilder = new StringBuilder()
                .AppendFormat("number length ({0})", number == null ? 0 : number.Length);

       DataUtilities.WriteLog("PaymentAuthorization::MaskCreditCardNumber parameters: " + messageBuilder.ToString(),
         TraceEventType.Information, "Information");

       if (string.IsNullOrEmpty(number) || number.Length < 4)
       {
         return number;
       }

       string retValue = "******" + number.Trim().Substring(number.Length - 4);
       return retValue;
     }
  }
}
