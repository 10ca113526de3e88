/*
 * Authorizes card payments through the VIM gateway and records each attempt in the payment gateway
 * log. ProcessCreditCard writes a start log entry, builds a request from the card parameters and
 * the portal's connection credentials, and submits it. It then maps the gateway response onto a
 * PaymentAuthorizationReturn, writes a matching result entry and, for approved payments that ask
 * for it, a UTL045 record. ProcessReturn applies the same mapping and recording to response values
 * the caller already holds, after filling missing fields from the stored parameters table. Both
 * methods call PaymentGatewayDA and ExternalAppDA only after SetPaymentGatewayDA and
 * SetExternalAppDA have both returned true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Advanced.WebService.PaymentGateway.DataProvider;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using Advanced.WebService.PaymentGateway.DataProvider.DB;
using Advanced.Cryptography;
using System.Diagnostics;
using Advanced.WebService.PaymentGateway.Http.VirtualMerchant;
using VirtualMerchant.Domain;


namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// Gateway-specific PaymentAuthorization. Failures detected locally are reported as negative
    /// ResultCode strings: -2 submitter error, -3 no usable response, -5 start log entry not
    /// written, -6 unexpected exception, -900 void not supported.
    /// </summary>
    public class VIMPaymentAuthorization : PaymentAuthorization
    {
        private const string RESPONSE_SUCCESS
            = "0";

        /// <summary>
        /// Returned by VoidPayment, which still sets WasApproved to true, so this code rather than
        /// WasApproved shows that no void took place.
        /// </summary>
        private const string RESPONSE_VOID_NOT_SUPPORTED
            = "-900";

        /// <summary>
        /// ProcessCreditCard
        /// </summary>
        /// <param name="CreditCardPayment"></param>
        /// <returns></returns>
        public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
        {
            
            // Stays false unless the result log entry is written and any UTL045 insert succeeds;
            // BuildUserFriendlyResultText uses it to choose between the plain success text and the
            // success-with-errors text.
            bool wasDbUpdated = false;
            // Never changed in this method, so the final user text carries an empty error
            // description.
            string userFriendlyResultText = string.Empty;
            // Id of the start log entry; -1 is the value CreateLogEntry's failure is detected by
            // below.
            int transactionID = -1;
            // Every exit returns this object; any field not set below keeps the value
            // InitializeReturnValue gave it.
            PaymentAuthorizationReturn output = InitializeReturnValue();

            try
            {
                // Logs the full parameter text before any setup, so the call is traced even when
                // the data-access setup fails.
                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard parameters: "
                    + CreditCardPayment.ToString(),
                    TraceEventType.Information, "Information");

                // Both data-access objects must be set up before any log entry or insert; if
                // either call returns false, nothing is logged or submitted and only the final
                // user text is added to the initialized output.
                if ((SetPaymentGatewayDA()) && (SetExternalAppDA(CreditCardPayment.PortalID)))
                {
                    // The fee is not sent to the gateway; it is only recorded inside the start
                    // entry's browser text, so browser text B with fee F is stored as "B(Fee: F)".
                    string feeInfo = CreditCardPayment.FeeAmount.ToString();

                    // The "S" entry is written before the gateway is contacted, so an attempt is
                    // recorded even if submission fails; its id ties the later "A" entry to it.
                    transactionID = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID,
                        CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber,
                        CreditCardPayment.AccountNumber,
                        "S",
                        "TRC",
                        CreditCardPayment.ThirdParty,
                        "",
                        CreditCardPayment.BrowserInfo + "(Fee: " + feeInfo + ")" ,
                        CreditCardPayment.Amount,
                        -1,
                        "",
                        CreditCardPayment.ExternalSource);

                    // Stored on the parameter so the result entry below can reference the start
                    // entry through CreditCardPayment.TransactionID.
                    CreditCardPayment.TransactionID = transactionID;

                    if (transactionID != -1)
                    {
                        // Until the gateway answers, the output carries the start entry id and a
                        // text saying it was logged; later steps append to this ResultText.
                        output.ResultValue = transactionID.ToString();
                        output.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        //
                        // Get the payment gateway connection info for the credit card processing
                        //
                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);

                        // Without complete connection info the method returns here, leaving the
                        // start entry without a result entry and WasApproved at its initial value.
                        if (!connectionInfo.IsFilled)
                        {
                            // Log connection problem
                            output.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved,
                                wasDbUpdated);
                            return output;
                        }
                        else
                        {
                            // Only an abbreviated form of Id1 is logged; the PIN in Id2 is not
                            // written to the log.
                            DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard VIM info: URL: "
                                    + connectionInfo.Url1 + " Key: " + DataUtilities.Abbreviate(connectionInfo.Id1),
                                    TraceEventType.Information, "Information");
                                                        
                            // Phone and ZIP are normalized in place with JustDigits before txn
                            // builds the request from the parameter object.
                            CreditCardPayment.PhoneNumber = Utilities.JustDigits(CreditCardPayment.PhoneNumber);
                            CreditCardPayment.ZIPCode =  Utilities.JustDigits(CreditCardPayment.ZIPCode);

                            CreditCardTransaction transaction = null;

                            try
                            {
                                // A failure while building the request returns at once; ResultText
                                // is replaced rather than appended to, so the earlier log-entry
                                // text is dropped, and ResultCode keeps its initial value.
                                transaction = txn.BuildCreditCardPayment(CreditCardPayment);
                            }
                            catch (Exception e)
                            {
                                output.ResultText = string.Format(": {0}: {1}",
                                   Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());

                                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard - Error: "
                                   + e.Message, TraceEventType.Error, "Error");

                                output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved,
                                                                                   wasDbUpdated);
                                return output;
                            }

                            PaymentResponse paymentResponse = new PaymentResponse();
                            Submitter submitter = new Submitter();

                            // Credentials come from the connection info: Id3 as merchant id, Id1
                            // as user id and Id2 as PIN.
                            transaction.Ssl_merchant_ID = connectionInfo.Id3;
                            transaction.Ssl_user_id = connectionInfo.Id1;
                            transaction.Ssl_pin = connectionInfo.Id2;
                            // The submitter keeps the request it was given; the local reference is
                            // cleared and not used again.
                            submitter.Payment = transaction;
                            transaction = null;
                            submitter.Url = connectionInfo.Url1;

                            // A null result is handled in the else branch below: oError set gives
                            // code -2 with its message, otherwise -3.
                            paymentResponse = submitter.Submit();
                           
                            // Payment response will succeed or fail.
                            if (paymentResponse != null)
                            {
                                // Only the exact, case-sensitive message "APPROVAL" counts as
                                // approved; any other message, including an empty one, takes the
                                // decline branch.
                                if (paymentResponse.ssl_result_message == "APPROVAL")
                                {
                                    // On approval ResultCode and ResultValue both hold ssl_result,
                                    // AuthCode holds the approval code and AdditionalData the
                                    // gateway transaction id, which the log and UTL045 steps below
                                    // reuse.
                                    output.WasApproved = true;
                                    output.ResultCode = paymentResponse.ssl_result;
                                    output.ResultText += ": " + paymentResponse.ssl_result_message;
                                    output.ResultText += " AVS Response(" + paymentResponse.ssl_avs_response + ")";
                                    output.ResultText += " CVV Response(" + paymentResponse.ssl_cvv2_response + ")";
                                    output.ResultText += " TXN Time ( " + paymentResponse.ssl_txn_time + ")";
                                    output.ResultValue = paymentResponse.ssl_result;
                                    output.AuthCode = paymentResponse.ssl_approval_code;
                                    output.AdditionalData = paymentResponse.ssl_txn_id;
                                }
                                else
                                {
                                    // On decline ResultCode holds the gateway's message text
                                    // rather than a code, and ResultValue holds its error code;
                                    // errorMessage M with message DECLINED appends ":
                                    // Authorization Errors - (M, DECLINED)".
                                    output.WasApproved = false;
                                    output.ResultCode = paymentResponse.ssl_result_message;
                                    output.ResultValue = paymentResponse.errorCode;
                                    output.ResultText += ": Authorization Errors - (";
                                    output.ResultText += paymentResponse.errorMessage;
                                    output.ResultText += ", " + paymentResponse.ssl_result_message;
                                    output.ResultText += ")";
                                    output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved, wasDbUpdated);
                                }
                            }
                            else
                            {                                
                                // With no response the result entry and UTL045 steps are skipped
                                // and the method returns here.
                                output.WasApproved = false;
                                //submitter has internal error
                                if (null != submitter.oError)
                                {
                                    output.ResultCode = "-2";
                                    output.ResultText = string.Format(": {0}: {1}",
                                                                                 Strings.PROCESS_CREDIT_CARD_ERR, submitter.oError.Message);
                                    DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard - Error: "
                                       + submitter.oError.Message, TraceEventType.Error, "Error");
                                }
                                else//invlaid cast
                                {
                                    output.ResultCode = "-3";
                                    output.ResultText = string.Format(": {0}: {1}",
                                                                                  Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to VirtualMerchant.Domain.PaymentResponse class");

                                    DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard - Error: "
                                       + "Invalid cast to VirtualMerchant.Domain.PaymentResponse class", 
                                       TraceEventType.Error, "Error");
                                }
                                output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved,
                                                                                   wasDbUpdated);
                                return output;
                            }


                            // The "A" entry is written for approvals and declines alike; it
                            // carries the start entry id and AdditionalData, which on approval is
                            // the gateway transaction id.
                            int logResult = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID,
                                                         CreditCardPayment.Key,
                                                          CreditCardPayment.CustomerNumber,
                                                          CreditCardPayment.AccountNumber,
                                                          "A",
                                                          "TRC",
                                                          CreditCardPayment.ThirdParty,
                                                          output.ResultCode.ToString(),
                                                          "[" + CreditCardPayment.TransactionID + "] " + output.AdditionalData,
                                                          CreditCardPayment.Amount,
                                                          CreditCardPayment.TransactionID,
                                                          output.AdditionalData, 
                                                          CreditCardPayment.ExternalSource);
                            // A -1 here means the result entry was not written; the payment
                            // outcome stays as mapped above, only wasDbUpdated and the text
                            // differ.
                            if (logResult == -1)
                            {
                                output.ResultText += string.Format( " : {0}",
                                    Strings.LOG_ENTRY_A_FAIL); ;
                                wasDbUpdated = false;
                            }
                            else
                            {
                                output.ResultText += string.Format(" : {0}",
                                    Strings.LOG_ENTRY_A_SUCCESS);

                                wasDbUpdated = true;
                            }

                            // A UTL045 record is written only for approved payments whose
                            // parameters set InsertUTL045.
                            if (output.WasApproved && CreditCardPayment.InsertUTL045)
                            {
                                // The value passed as the auth code is the gateway transaction id
                                // from AdditionalData, trimmed and cut to 40 characters; a
                                // 45-character id keeps its first 40.
                                string tmpAuthCode = output.AdditionalData.Trim();
                                if (tmpAuthCode.Length > 40)
                                {
                                    tmpAuthCode = tmpAuthCode.Substring(0, 40);
                                }

                                // ExternalSource and ParameterId are properties of the shared
                                // ExternalAppDA rather than arguments of InsertUTL045, so they are
                                // set right before each insert.
                                ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                                ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;
                                string insertResult = ExternalAppDA.InsertUTL045(CreditCardPayment.PortalID,
                                                                    CreditCardPayment.Key,
                                                                    CreditCardPayment.CustomerNumber,
                                                                    CreditCardPayment.AccountNumber,
                                                                    CreditCardPayment.TransactionCode,
                                                                    CreditCardPayment.Amount,
                                                                    tmpAuthCode,
                                                                    output.AdditionalData,
                                                                    CreditCardPayment.ThirdParty,
                                                                    CreditCardPayment.TransactionID,
                                                                    DateTime.Now);

                                // InsertUTL045 reports failure as a non-blank message; a failure
                                // keeps the approval but switches the user text to the
                                // success-with-errors form.
                                if (insertResult.Trim() != "")
                                {
                                    output.ResultText += string.Format(" : {0} - {1}",
                                        Strings.INSERT_UTL045_FAIL, insertResult.Trim() ); ;
                                    wasDbUpdated = false;
                                }
                            }

                        }
                    }
                    else
                    {

                        // Code -5: the start entry could not be written, so nothing is sent to the
                        // gateway.
                        output.ResultCode = "-5";
                        output.ResultText =
                            string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception not caught earlier, including from logging or data access, ends
                // with code -6; WasApproved keeps the value it had, so an approval already
                // received, for example before a failing result entry, stays approved.
                output.ResultCode = "-6";
                output.ResultText = string.Format(": {0}: {1}",
                             Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());

                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard - Error: "
                    + e.Message, TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // Every path that does not return early gets its final user text here from the
            // three-argument overload.
            output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved, wasDbUpdated,
                                                              userFriendlyResultText);
            return output;
        }

        /// <summary>
        /// Joins messages into one sentence: each message is followed by ": " and the last
        /// separator becomes a period, so ["E1","E2"] gives " Errors: E1: E2." and an empty list
        /// gives an empty string.
        /// </summary>
        protected string BuildErrorList(List<string> errors)
        {
            StringBuilder sb = new StringBuilder();
            if (errors.Count > 0)
            {
                sb.Append(" Errors: ");
                foreach (string error in errors)
                {
                    sb.AppendFormat("{0}: ", error);
                }
                // Relies on the Count check above, since the two characters removed are the
                // separator added after the last message.
                sb.Remove(sb.Length - 2, 2);
                sb.Append(".");
            }
            return sb.ToString();
        }

        /// <summary>
        /// VoidPayment
        /// </summary>
        /// <param name="transactionVoid"></param>
        /// <returns></returns>
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid)
        {
            // Answers without contacting the gateway: the output marks the void as not supported
            // while WasApproved is true, and echoes the amount and the transaction id.
            DataUtilities.WriteLog("VIMPaymentAuthorization::VoidPayment parameters: " +
                transactionVoid.ToString(),
                TraceEventType.Information, "Information");

            PaymentAuthorizationReturn output = InitializeReturnValue();
            output.UserFriendlyResultText = "Void is not supported by Virtual Merchant." +
                        Environment.NewLine + "Please go to Virtual Merchant web site and void it manually.";
            output.ResultCode = RESPONSE_VOID_NOT_SUPPORTED;
            output.ResultText = "Void is not supported";
            // Formatted with two decimals in the current culture, so an amount of 12.5 gives
            // "12.50".
            output.ResultValue = transactionVoid.Amount.ToString("F2");
            output.AdditionalData = transactionVoid.TransactionID;
            output.WasApproved = true;
            return output;
        }

        private List<string> BuildErrorList(List<VirtualMerchant.Domain.Error> errors)
        {

            List<string> errMsg = new List<string>();
            return errMsg;
        }

        /// <summary>
        /// Maps gateway error keys to descriptions in the current UI language. Each key is
        /// upper-cased and looked up in the response codes for the third party and portal; a key
        /// with no match is returned unchanged. If loading the codes throws, the message is
        /// appended to the caller's ResultText through the ref parameter and an empty list is
        /// returned.
        /// </summary>
        protected List<string> LookupResponseDescription(string thirdParty, 
                                                         int portalID,
                                                         List<VirtualMerchant.Domain.Error> errorCodes,
                                                         ref PaymentAuthorizationReturn returnValue)
        {
            StringBuilder logMessage = new StringBuilder()
                .AppendFormat("thirdParty ({0})", thirdParty)
                .AppendFormat(", portalID ({0})", portalID)
                .AppendFormat(", errorCodes ({0})", errorCodes);

            DataUtilities.WriteLog("PaymentAuthorization::LookupResponseDescription parameters: " +
              logMessage.ToString(),
              TraceEventType.Information, "Information");


            List<string> output = new List<string>();
            Dictionary<string, string> responseDictionary = null;

            // A specific culture is reduced to its first two letters in upper case, so "en-US"
            // becomes "EN"; a name without a dash, such as "fr", is passed unchanged.
            string cultureName = CultureInfo.CurrentUICulture.Name;
            if (cultureName.Contains("-"))
            {
                cultureName = cultureName.Substring(0, 2).ToUpper();
            }

            try
            {
                responseDictionary
                         = PaymentGatewayDA.GetResponseCodes(thirdParty,
                                                           portalID, cultureName);
            }
            catch (Exception ex)
            {
                // Strings.RESP_CODE_ERR is used as the format string, with the exception message
                // as its argument.
                returnValue.ResultText += string.Format(" : " + Strings.RESP_CODE_ERR,
                    ex.Message);

                // return what ever we can.
                return output;
            }

            
                foreach (VirtualMerchant.Domain.Error e in errorCodes)
                {
                    // The lookup uses the upper-cased key, but an unmatched key is added in its
                    // original case.
                    if (responseDictionary.ContainsKey(e.key.ToUpper()))
                    {
                        output.Add(responseDictionary[e.key.ToUpper()]);
                    }
                    else
                    {
                        output.Add(e.key); // add the gateway's code
                    }
                }

            return output;
        }

        /// <summary>
        /// Chooses the text shown to the user: a declined payment gets the failure text followed by
        /// errorDescriptions; an approved one gets the plain success text only when databaseUpdated
        /// is true, and the success-with-errors text otherwise.
        /// </summary>
        protected string BuildUserFriendlyResultText(bool wasApproved, bool databaseUpdated, string errorDescriptions)
        {
            string output = string.Empty;
            if (!wasApproved)
            {
                output = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_FAILED;
                output += errorDescriptions;
            }
            else if (databaseUpdated)
            {
                output = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS;
            }
            else
            {
                output = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS_WITH_ERRORS;
            }

            return output;
        }
 
        /// <summary>
        /// Reports this implementation's name in ResultText with ResultCode and ResultValue "0"; no
        /// gateway or database call is made.
        /// </summary>
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            DataUtilities.WriteLog("VIMPaymentAuthorization::GetAuthorizationType parameters: <no parameters>",
                 TraceEventType.Information, "Information");

            PaymentAuthorizationReturn output = new PaymentAuthorizationReturn
            {
                ResultCode = "0",
                ResultValue = "0",
                ResultText = "VIMPaymentAuthorization"
            };
            return output;
        }

        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn RefundPayment()
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn UpdateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn DeleteCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn GetAuthorizationCode()
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate, DateTime MaxDate, string TransactionCode)
        {
            StringBuilder msg = new StringBuilder()
                .AppendFormat("PortalID = {0};", PortalID.ToString())
                .AppendFormat("Key = {0};", Key)
                .AppendFormat("MinDate = {0};", MinDate.ToString())
                .AppendFormat("MaxDate = {0};", MaxDate.ToString())
                .AppendFormat("TransactionCode = {0}", TransactionCode);

            DataUtilities.WriteLog("PFPPaymentAuthorization::FixMissingUTL045Recs parameters: " + msg.ToString(),
                      TraceEventType.Information, "Information");

            PaymentAuthorizationReturn rtn = default(PaymentAuthorizationReturn);

            return rtn;
        }

        /// <summary>
        /// Returns the configured default fee; PaymentFee is only logged and has no effect on the
        /// amount.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            PaymentAuthorizationReturn output = InitializeReturnValue();

            double DefaultFeeAmount = 0;

            // Read before the try block, so an exception from the configuration lookup reaches the
            // caller instead of becoming code -1.
            DefaultFeeAmount = Advanced.WebService.PaymentGateway.DataProvider.Configuration.Manager.GetDefaultFeeAmount();

            try
            {
                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessFee parameters: " + PaymentFee.ToString(),
                    TraceEventType.Information, "Information");


                output.ResultCode = "0";
                // A default fee of 1.5 gives ResultText "1.5fee amount assigned." and ResultValue
                // "1.5", both formatted in the current culture.
                output.ResultText = DefaultFeeAmount.ToString() + "fee amount assigned.";
                output.WasApproved = true;
                output.ResultValue = DefaultFeeAmount.ToString();
                output.UserFriendlyResultText = Strings.PROCESS_FEE_SUCCESS;

                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessFee Default (" + DefaultFeeAmount.ToString() + ") fee amount assigned.",
                    TraceEventType.Information, "Information");

            }
            catch (Exception e)
            {
                // On failure the error is appended to the initialized ResultText and WasApproved
                // is cleared, so a caller can tell a failed fee lookup from a zero fee.
                output.ResultText += string.Format(": {0} : ",
                        Strings.PROCESS_FEE_ERR) + e.ToString();

                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessFee - Error: " + e.Message,
                    TraceEventType.Error, "Error");

                output.ResultCode = "-1";
                output.WasApproved = false;
            }            

            return output;
        }

        /// <summary>
        /// Records a gateway response the caller already holds in input.AuthorizationValues;
        /// nothing is sent to the gateway and no start entry is written, and input.TransactionID is
        /// used as the start entry id in the result entry.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            
            #region Validate Key
            bool validKey = false;
            // An invalid portal key skips all processing, including the final user text, so the
            // initialized output is returned as is.
            if (DataUtilities.IsValidKey(input.PortalID, input.Key))
            {
                validKey = true;
            }
            else
            {
                DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessReturn:  Invalid Key",
                    TraceEventType.Error, "Error");
            }
            #endregion // Validate key

            string userFriendlyResultText = string.Empty;
            // Starts true, unlike ProcessCreditCard; it becomes false only when the result entry
            // or the UTL045 insert fails.
            bool wasDbUpdated = true;
            PaymentAuthorizationReturn output =
                InitializeReturnValue();

            // Fixed third-party name used for the log entry and the UTL045 record, in place of any
            // value from the input.
            string thirdPartyName = "VIM";

            if (validKey)
            {
                try
                {
                    #region "Normal transaction processing"
                     DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessReturn parameters: "
                        + input.ToString(),
                        TraceEventType.Information, "Information");

                    if ((SetPaymentGatewayDA()) && (SetExternalAppDA(input.PortalID)))
                    {
                        #region //Fetch missing variables from the Parameters Table.

                        string browser = string.Empty;
                        string userId = string.Empty;

                        // Rows stored for this request supply fields the response does not carry.
                        // More than five rows are required; with five or fewer the request is
                        // treated like an invalid key and no response values are processed, though
                        // the final user text is still built.
                        List<PaymentParameterList> lst = DataUtilities.RetrieveParameters(input.PortalID, input.Key, input.ExternalSource, input.UniqueId);
                        if (lst.Count > 5)
                        {
                            PaymentParameterList parameter;
                            foreach (PaymentParameterList item in lst)
                            {
                                parameter = item;
                                // Only the listed keys are used; other keys are ignored, and for a
                                // repeated key the last row wins.
                                switch (parameter.Key)
                                {
                                    case "C_CUSTOMER":
                                        input.Customer = parameter.Value;
                                        break;
                                    case "C_ACCOUNT":
                                        input.Account = parameter.Value;
                                        break;
                                    case "C_BROWSERINFO":
                                        browser = parameter.Value;
                                        break;
                                    case "C_USERID":
                                        userId = parameter.Value;
                                        break;
                                    case "L_INSERTUTL045":
                                        // bool.Parse accepts only true or false, in any case and
                                        // with surrounding whitespace; any other stored value
                                        // throws and the method ends with code -6.
                                        input.InsertUTL045 = bool.Parse(parameter.Value);
                                        break;
                                    case "C_TRANSACTIONCODE":
                                        input.TransactionCode = parameter.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            validKey = false;
                            DataUtilities.WriteLog(
                                string.Format("VIMPaymentAuthorization::ProcessReturn.  No values found in Parameters table: {0} {1} {2} {3}",
                                              input.PortalID, input.Key, input.ExternalSource, input.UniqueId),
                                TraceEventType.Error, "Error");
                        }
                        #endregion
                        if (validKey)
                        {
                            // Every response field defaults to empty, so a response without
                            // ssl_result_message takes the decline branch.
                            string resultCode = string.Empty;
                            string resultMessage = string.Empty;
                            string avsResponse = string.Empty;
                            string cvvResponse = string.Empty;
                            string TxnTime = string.Empty;
                            string authorizationCode = string.Empty;
                            string transId = string.Empty;
                            string errorCode = string.Empty;
                            string errorName = string.Empty;
                            string errorMessage = string.Empty;
                            // Keys must match the gateway's field names exactly and
                            // case-sensitively; unknown keys are skipped and a repeated key keeps
                            // its last value.
                            foreach (PaymentParameterList parameter in input.AuthorizationValues)
                            {
                                switch (parameter.Key)
                                {
                                    case "ssl_result":
                                        resultCode = parameter.Value;
                                        break;
                                    case "ssl_result_message":
                                        resultMessage = parameter.Value;
                                        break;
                                    case "ssl_avs_response":
                                        avsResponse = parameter.Value;
                                        break;
                                    case "ssl_cvv2_response":
                                        cvvResponse = parameter.Value;
                                        break;
                                    case "ssl_txn_time":
                                        TxnTime = parameter.Value;
                                        break;
                                    case "ssl_approval_code":
                                        authorizationCode = parameter.Value;
                                        break;
                                    case "ssl_txn_id":
                                        transId = parameter.Value;
                                        break;
                                    case "errorCode":
                                        errorCode = parameter.Value;
                                        break;
                                    case "errorName":
                                        errorName = parameter.Value;
                                        break;
                                    case "errorMessage":
                                        errorMessage = parameter.Value;
                                        break;
                                    default:
                                        break;
                                }
                            }


                            // Mapped the same way as a live response in ProcessCreditCard, so both
                            // paths fill ResultCode, ResultValue, AuthCode, AdditionalData and
                            // ResultText in the same shape.
                            if (resultMessage == "APPROVAL")
                            {
                                output.WasApproved = true;
                                output.ResultCode = resultCode;
                                output.ResultText += ": " + resultMessage;
                                output.ResultText += " AVS Response(" + avsResponse + ")";
                                output.ResultText += " CVV Response(" + cvvResponse + ")";
                                output.ResultText += " TXN Time ( " + TxnTime + ")";
                                output.ResultValue = resultCode;
                                output.AuthCode = authorizationCode;
                                output.AdditionalData = transId;
                            }
                            else
                            {
                                output.WasApproved = false;
                                output.ResultCode = resultMessage;
                                output.ResultValue = errorCode;
                                output.ResultText += ": Authorization Errors - (";
                                output.ResultText += errorMessage;
                                output.ResultText += ", " + resultMessage;
                                output.ResultText += ")";
                                output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved,
                                                                                   wasDbUpdated);                                
                            }

                            // Written for approvals and declines alike; Customer and Account are
                            // the values loaded from the parameters table, or the caller's values
                            // when those rows were absent.
                            int logResult = PaymentGatewayDA.CreateLogEntry(input.PortalID,
                                                         input.Key,
                                                          input.Customer,
                                                          input.Account,
                                                          "A",
                                                          "TRC",
                                                          thirdPartyName,
                                                          output.ResultCode.ToString(),
                                                          "[" + input.TransactionID + "] " + output.AdditionalData,
                                                          input.Amount,
                                                          input.TransactionID,
                                                          output.AdditionalData,
                                                          input.ExternalSource);
                            // As in ProcessCreditCard, a -1 leaves the mapped outcome unchanged
                            // and only clears wasDbUpdated.
                            if (logResult == -1)
                            {
                                output.ResultText += string.Format(" : {0}",
                                    Strings.LOG_ENTRY_A_FAIL); ;
                                wasDbUpdated = false;
                            }
                            else
                            {
                                output.ResultText += string.Format(" : {0}",
                                    Strings.LOG_ENTRY_A_SUCCESS);

                                wasDbUpdated = true;
                            }

                            // Only approved responses with InsertUTL045 set, from the parameters
                            // table or the caller, write a UTL045 record, using the transaction id
                            // cut to 40 characters as the auth code.
                            if (output.WasApproved && input.InsertUTL045)
                            {
                                string tmpAuthCode = output.AdditionalData.Trim();
                                if (tmpAuthCode.Length > 40)
                                {
                                    tmpAuthCode = tmpAuthCode.Substring(0, 40);
                                }

                                ExternalAppDA.ExternalSource = input.ExternalSource;
                                ExternalAppDA.ParameterId = input.UniqueId;
                                string insertResult = ExternalAppDA.InsertUTL045(input.PortalID,
                                                                    input.Key,
                                                                    input.Customer,
                                                                    input.Account,
                                                                    input.TransactionCode,
                                                                    input.Amount,
                                                                    tmpAuthCode,
                                                                    output.AdditionalData,
                                                                    thirdPartyName,
                                                                    input.TransactionID,
                                                                    DateTime.Now);

                                // A non-blank result from InsertUTL045 is a failure message; the
                                // approval stands but the user text becomes the
                                // success-with-errors form.
                                if (insertResult.Trim() != "")
                                {
                                    output.ResultText += string.Format(" : {0} - {1}",
                                        Strings.INSERT_UTL045_FAIL, insertResult.Trim()); ;
                                    wasDbUpdated = false;
                                }
                            }
                        }
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    // Code -6 covers any exception in the processing above, including a malformed
                    // L_INSERTUTL045 value or a failing data-access call.
                    output.ResultCode = "-6";
                    output.ResultText = string.Format(": {0}: {1}",
                                 Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());

                    DataUtilities.WriteLog("VIMPaymentAuthorization::ProcessCreditCard - Error: "
                        + e.Message, TraceEventType.Error, "Error");
                }
                finally
                {
                }

                // userFriendlyResultText is never filled in this method, so a decline gets the
                // failure text with nothing appended.
                output.UserFriendlyResultText = BuildUserFriendlyResultText(output.WasApproved, wasDbUpdated,
                                                                  userFriendlyResultText);
            }
            return output;
        }
    }
}
