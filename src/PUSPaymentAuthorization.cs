/*
 * Connects the base PaymentAuthorization contract to one external card and e-check gateway. Each
 * operation loads per-portal connection data, builds a request object, posts it through an
 * Http.Paymentus.Submitter and copies the typed response onto a PaymentAuthorizationReturn. The
 * one-off and recurring payment operations wrap the gateway call in two PaymentGatewayDA log
 * entries: a start entry written first, whose id becomes the TransactionID, and an authorization
 * entry written afterwards that refers back to it. An approved payment may also be recorded
 * through ExternalAppDA.InsertUTL045. The fee operation logs once after the call, the token
 * operations post to a profile endpoint and log nothing, and void makes no gateway call.
 * SetPaymentGatewayDA and then SetExternalAppDA must both succeed before either DA object is used.
 */
using System;
using System.Web.Services.Protocols;
using Advanced.WebService.PaymentGateway.DataProvider;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using System.Collections.Generic;
using System.Text;
using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;



namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// This class is a specific implementation of class PaymentAuthorization.
    /// Provides all the different implmentations for Paymentus.
    /// </summary>
    public class PUSPaymentAuthorization : PaymentAuthorization
    {

        #region local constants...

        /// <summary>
        /// Written as ResultCode on every approval in this class, and returned by
        /// GetAuthorizationType as both code and value. Failure paths use negative codes instead:
        /// "-1" gateway rejection, "-2" and "-3" no usable response, "-4" and "-6" unexpected
        /// exceptions, "-5" failed start log entry.
        /// </summary>
        private const string RESPONSE_SUCCESS = "0";
        /// <summary>
        /// Only VoidPayment returns this code, paired with an approved flag, so callers must check
        /// the code as well as WasApproved to tell a real void from this answer.
        /// </summary>
        private const string RESPONSE_VOID_NOT_SUPPORTED = "-900";

        #endregion

        #region account

        /// <summary>
        /// Card token creation always posts to Url2, whatever the account type or the separate-URL
        /// setting. Payments and fees choose among Url1, Url3 and Url4 instead.
        /// </summary>
        private string GetUrlToCreateCreditCardToken(PaymentGatewayConnectionInfo pgConnInfo)
        {
            return pgConnInfo.Url2;
        }

        /// <summary>
        /// Uses the same Url2 endpoint as card tokens. Only the profile object built by
        /// CreateCheckRecurringToken differs between the two token kinds.
        /// </summary>
        private string GetUrlToCreateCheckToken(PaymentGatewayConnectionInfo pgConnInfo)
        {
            return pgConnInfo.Url2;
        }

        /// <summary>
        /// Chooses the endpoint for scheduled payments. The selection is identical to
        /// GetUrlForPayments and GetUrlForFee. For example, with the setting on, "RE" gives Url4;
        /// with the setting off, "RE" gives Url1.
        /// </summary>
        private string GetUrlForRecurringPayments(PaymentGatewayConnectionInfo pgConnInfo, String cisAccountType)
        {
            // When Manager.UseSeparateUrlsForCOandREAccounts is false, the account type is ignored
            // and every call falls through to Url1.
            if (Manager.UseSeparateUrlsForCOandREAccounts)
            {
                // The comparison is ordinal and case-sensitive, and "CO".Equals(null) is false. So
                // "co", an empty type or a null type all end at Url1, even when the setting is on.
                if ("CO".Equals(cisAccountType))
                {
                    return pgConnInfo.Url3;
                }
                else if ("RE".Equals(cisAccountType))
                {
                    return pgConnInfo.Url4;
                }
            }

            // Fallback for the setting being off or for any type other than exactly "CO" or "RE".
            return pgConnInfo.Url1;
        }
        /// <summary>
        /// Used by ProcessCreditCard and ProcessECheck. For example, with separate URLs enabled, an
        /// account type of "CO" returns Url3 and "XX" returns Url1.
        /// </summary>
        private string GetUrlForPayments(PaymentGatewayConnectionInfo pgConnInfo, string cisAccountType)
        {
            if (Manager.UseSeparateUrlsForCOandREAccounts)
            {
                // The account type comes from ExternalAppDA.GetAccountType, read by the caller
                // just before this call. The match is exact, so surrounding spaces would send the
                // call to Url1.
                if ("CO".Equals(cisAccountType))
                {
                    return pgConnInfo.Url3;
                }
                else if ("RE".Equals(cisAccountType))
                {
                    return pgConnInfo.Url4;
                }
            }

            // Default endpoint for one-off payments whenever no CO/RE split applies.
            return pgConnInfo.Url1;
        }
        /// <summary>
        /// Fee lookups follow the same routing as payments, so a fee is computed at the same
        /// endpoint the later payment would use for that account type.
        /// </summary>
        private string GetUrlForFee(PaymentGatewayConnectionInfo pgConnInfo, string cisAccountType)
        {
            if (Manager.UseSeparateUrlsForCOandREAccounts)
            {
                // A "CO" account routes to Url3 only while the separate-URL setting is on.
                if ("CO".Equals(cisAccountType))
                {
                    return pgConnInfo.Url3;
                }
                else if ("RE".Equals(cisAccountType))
                {
                    return pgConnInfo.Url4;
                }
            }

            // Any account type other than the two exact matches, including null, lands here.
            return pgConnInfo.Url1;
        }
        #endregion

        #region class overrides

        /// <summary>
        /// Asks the gateway to compute a convenience fee without charging anything. On success
        /// ResultValue carries the fee and AdditionalData the total amount. Unlike the payment
        /// methods, no start log entry is written first. A single log entry is written after any
        /// parsed response, whether approved or rejected, but not after a connection, build or
        /// submit failure.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            // Stays false until the final CreateLogEntry succeeds. When it is false, an approved
            // fee gets the "success with errors" wording instead of plain success.
            bool databaseUpdated = false;
            // Filled only on a rejected response. BuildUserFriendlyResultText appends it only when
            // WasApproved is false.
            String errorDescriptions = String.Empty;

            // All later steps append to the text of this initialized return value rather than
            // replacing it. The exceptions are the build, submit and exception paths, which
            // overwrite ResultText.
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            // Preset so that the Double.Parse in the log entry reads 0 when the gateway rejects
            // the fee. Only an approved response overwrites ResultValue.
            returnValue.ResultValue = "0.00";

            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee parameters: " + PaymentFee.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                // The && short-circuits, so ExternalAppDA is set only after PaymentGatewayDA was
                // set. If either call returns false, the whole block is skipped. The method then
                // returns the initialized values with "0.00" and no gateway call.
                if (SetPaymentGatewayDA()
                    && SetExternalAppDA(PaymentFee.PortalID))
                {

                    // Connection data is looked up per portal. Url1 to Url4 supply the endpoints,
                    // Id1 the client key, and Id3/Id4 the login.
                    PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PaymentFee.PortalID);

                    // When the portal has no complete connection record, the method returns
                    // immediately with PAYMENT_GATEWAY_CONN_FAIL appended and writes no log entry.
                    if (!pgConnInfo.IsFilled)
                    {
                        returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }
                    // The account type is written back onto the parameter object, which the caller
                    // still holds. Here it is used only to pick the fee URL.
                    PaymentFee.CISAccountType = ExternalAppDA.GetAccountType(PaymentFee.CustomerNumber, PaymentFee.AccountNumber);
                    DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee AccountType: " + PaymentFee.CISAccountType, System.Diagnostics.TraceEventType.Information, "Information");


                    // Resolved once; the same URL is logged and handed to the submitter.
                    String urlForFee = GetUrlForFee(pgConnInfo, PaymentFee.CISAccountType);
                    DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee PUS info: URL: " + urlForFee + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");
                    Paymentus.Domain.Payment payment = null;
                    try
                    {
                        // Builder failures are caught here rather than by the outer handler.
                        // ResultText is replaced with the exception text, ResultCode keeps its
                        // initialized value, and no log entry is written.
                        payment = Paymentus.Domain.Payment.BuildFeePayment(PaymentFee);
                    }
                    catch (Exception ex)
                    {
                        returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString()); ;
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }

                    // Id3 and Id4 form the login attached to the request, while Id1 travels
                    // separately as ClientKey. The attach step casts the built payment to
                    // ConvenienceFee outside the inner try. A builder result of another type would
                    // throw InvalidCastException and end in the outer catch with code "-4".
                    Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                    login.User = pgConnInfo.Id3;
                    login.Password = pgConnInfo.Id4;
                    ((Paymentus.Domain.ConvenienceFee) payment).LoginInfo = login;

                    // This instance exists only so its runtime type can be given to the submitter
                    // as the expected response type. The variable is then replaced by Submit's
                    // result.
                    Paymentus.Domain.PaymentResponse response = new Paymentus.Domain.PaymentResponse();

                    // Payment, PaymentResponseType, Url and ClientKey are all assigned before
                    // Submit, which is the only call made on the submitter here apart from reading
                    // oError.
                    Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                    pusSubmitter.Payment = payment;
                    pusSubmitter.PaymentResponseType = response.GetType();
                    pusSubmitter.Url = urlForFee;
                    pusSubmitter.ClientKey = pgConnInfo.Id1;

                    // The as-cast yields null both when Submit returns null and when it returns
                    // some other type. The null branch below uses oError to tell those cases
                    // apart.
                    response = pusSubmitter.Submit() as Paymentus.Domain.PaymentResponse;

                    if (response != null)
                    {
                        // Success for a fee is judged only by a non-blank fee string; the response
                        // status is not consulted here. A null fee would throw at Trim and be
                        // reported through the outer catch with "-4".
                        if (response.fee.Trim().Length > 0)
                        {
                            returnValue.WasApproved = true;
                            returnValue.ResultCode = RESPONSE_SUCCESS;
                            // ResultText gets only a separator on success; the fee itself goes
                            // into ResultValue, not the text.
                            returnValue.ResultText += ": ";
                            returnValue.ResultValue = response.fee;
                            // The total amount is carried in AdditionalData. The fee log entry
                            // below does not record it, since it parses ResultValue only.
                            returnValue.AdditionalData = response.totalAmount;

                        }
                        else
                        {
                            returnValue.WasApproved = false;
                            // "-1" marks a gateway rejection. The raw error keys are concatenated
                            // into ResultText; for example, keys K1 and K2 give ": Fee Calculation
                            // Errors - (K1; K2; )".
                            returnValue.ResultCode = "-1";
                            returnValue.ResultText += ": Fee Calculation Errors - (";
                            foreach (Paymentus.Domain.Error error in response.errors)
                            {
                                returnValue.ResultText += error.key + "; ";
                            }
                            returnValue.ResultText += ")";
                            // Raw keys are translated by LookupResponseDescription, then joined by
                            // BuildErrorList into the text shown to the user. If the lookup itself
                            // fails, its message is appended to ResultText through the ref
                            // parameter and the list comes back empty.
                            errorDescriptions = this.BuildErrorList(this.LookupResponseDescription(PaymentFee.ThirdParty, PaymentFee.PortalID, response.errors, ref returnValue));
                        }
                    }
                    else
                    {
                        // Reached when no PaymentResponse came back. Both sub-cases return early,
                        // so no fee log entry is written.
                        returnValue.WasApproved = false;
                        if (null != pusSubmitter.oError)
                        {
                            // "-2" means the submitter recorded an exception in oError. Its
                            // message replaces ResultText entirely.
                            returnValue.ResultCode = "-2";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_FEE_ERR, pusSubmitter.oError.Message);
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        else
                        {
                            // "-3" covers a null or wrongly typed result with no oError set.
                            returnValue.ResultCode = "-3";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_FEE_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        // The early exits use the two-argument overload, so no error descriptions
                        // are added to the user text.
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }

                    // Save fee data in the log file
                    if (PaymentGatewayDA.CreateLogEntry(PaymentFee.PortalID, PaymentFee.Key, PaymentFee.CustomerNumber, PaymentFee.AccountNumber, "A", "FEE", PaymentFee.ThirdParty,
                      returnValue.ResultCode.ToString(), returnValue.ResultText, Double.Parse(returnValue.ResultValue), -1, "", "02") == -1)
                    {
                        // Reached when CreateLogEntry returned -1. The entry would have recorded
                        // ResultCode, the accumulated ResultText and the fee parsed from
                        // ResultValue. A fee string Double.Parse cannot read throws before this
                        // point and ends as "-4".
                        returnValue.ResultText = returnValue.ResultText + ": CreateLogEntry Failed";
                        databaseUpdated = false;
                    }
                    else
                    {
                        // With the entry written, an approved fee produces the plain success
                        // wording and a rejected one the failure wording plus descriptions.
                        returnValue.ResultText = returnValue.ResultText + ": Fee Calculated Successfully";
                        databaseUpdated = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // "-4" is used only by this method. ResultText is appended to rather than
                // replaced, so the earlier text survives. WasApproved keeps whatever value it
                // already had when the exception occurred.
                returnValue.ResultCode = "-4";
                returnValue.ResultText = returnValue.ResultText + String.Format(": {0} : ", Strings.PROCESS_FEE_ERR) + ex.ToString();
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessFee - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // The three-argument overload adds errorDescriptions only when the fee was not
            // approved.
            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated, errorDescriptions);
            return returnValue;
        }

        /// <summary>
        /// Charges a card once. First it writes a start log entry whose id becomes TransactionID.
        /// Then it resolves connection data and URL, builds and submits the payment, and maps an
        /// "ACCEPTED" status to approval. Last it writes an authorization log entry and, for
        /// approvals with InsertUTL045 set, an external record. Gateway rejections still reach both
        /// later writes; connection, build and submit failures return early.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
        {
            bool databaseUpdated = false;
            string errorDescriptions = string.Empty;
            // -1 is the failure value CreateLogEntry returns. It also remains the value if the DA
            // setup fails and no entry is attempted.
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = this.InitializeReturnValue();
            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard parameters: " + CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (this.SetPaymentGatewayDA()
                    && this.SetExternalAppDA(CreditCardPayment.PortalID))
                {

                    // The start entry is written before any gateway contact, with BrowserInfo as
                    // its text and the requested Amount. Its id links this attempt to the later
                    // authorization entry and to InsertUTL045.
                    logEntryId = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "S", "TRC",
                    CreditCardPayment.ThirdParty, "", CreditCardPayment.BrowserInfo, CreditCardPayment.Amount, -1, "", CreditCardPayment.ExternalSource);
                    // TransactionID is stored on the caller's parameter object even when it is -1.
                    // The payment builder receives this object afterwards.
                    CreditCardPayment.TransactionID = logEntryId;

                    // A failed start entry stops the method before any gateway call; the else
                    // branch reports "-5".
                    if (logEntryId != -1)
                    {
                        // ResultValue holds the log id until approval replaces it with the total
                        // amount. On rejection or early return it still carries the log id.
                        returnValue.ResultValue = logEntryId.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);
                        // Returning here leaves the start entry without a matching authorization
                        // entry.
                        if (!pgConnInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }

                        // The account type read from the external application drives URL selection
                        // and stays on the parameter object for the caller.
                        CreditCardPayment.CISAccountType = ExternalAppDA.GetAccountType(CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard AccountType: " + CreditCardPayment.CISAccountType, System.Diagnostics.TraceEventType.Information, "Information");

                        String urlForPayments = GetUrlForPayments(pgConnInfo, CreditCardPayment.CISAccountType);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard PUS info: URL: " + urlForPayments + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");
                        // Phone number and ZIP code are normalized by Utilities.JustDigits before
                        // the builder sees them. The parameter object itself is changed, so the
                        // caller observes the new values.
                        CreditCardPayment.PhoneNumber = Utilities.JustDigits(CreditCardPayment.PhoneNumber);
                        CreditCardPayment.ZIPCode = Utilities.JustDigits(CreditCardPayment.ZIPCode);
                        Paymentus.Domain.Payment payment = null;
                        try
                        {
                            // A builder exception replaces ResultText, so the LOG_ENTRY_S_SUCCESS
                            // text is lost. ResultCode keeps its initialized value, and the start
                            // entry stays in the log without an authorization entry.
                            payment = Paymentus.Domain.Payment.BuildCreditCardPayment(CreditCardPayment);
                        }
                        catch (Exception ex)
                        {
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // Credentials come from Id3/Id4. The cast to CCPayment that attaches them
                        // sits outside the inner try, so a mismatched builder result is reported
                        // by the outer catch as "-6".
                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        ((Paymentus.Domain.CCPayment) payment).LoginInfo = login;

                        Paymentus.Domain.PaymentResponse response = new Paymentus.Domain.PaymentResponse();

                        // The submitter takes the payment reference. The local variable is then
                        // cleared; the submitter still holds the request for Submit.
                        Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                        pusSubmitter.Payment = payment;
                        payment = new Paymentus.Domain.Payment();  //Free the Memory
                        payment = null;

                        pusSubmitter.PaymentResponseType = response.GetType();
                        pusSubmitter.Url = urlForPayments;
                        pusSubmitter.ClientKey = pgConnInfo.Id1;

                        // The request type was set from a PaymentResponse instance, and the
                        // as-cast turns any other returned type into null.
                        response = pusSubmitter.Submit() as Paymentus.Domain.PaymentResponse;

                        if (response != null)
                        {
                            // The status match is exact and case-sensitive. Any other value,
                            // including null, is treated as a rejection and still gets logged.
                            if (response.status == "ACCEPTED")
                            {
                                returnValue.WasApproved = true;
                                returnValue.ResultCode = RESPONSE_SUCCESS;
                                returnValue.ResultText += ": " + response.description;
                                // On approval ResultValue switches from the log id to the charged
                                // total. AdditionalData takes the gateway reference number, which
                                // both later writes use.
                                returnValue.ResultValue = response.totalAmount;
                                returnValue.AdditionalData = response.refNumber;
                                // The fee returned with the payment is passed back in
                                // AdditionalData2 and is not logged here.
                                returnValue.AdditionalData2 = response.fee;
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                // Rejected payments keep the start log id in ResultValue and do
                                // not set AdditionalData. The authorization entry below is still
                                // written.
                                returnValue.ResultCode = "-1";
                                returnValue.ResultText += ": Authorization Errors - (";
                                foreach (Paymentus.Domain.Error error in response.errors)
                                {
                                    returnValue.ResultText += error.key + "; ";
                                }
                                returnValue.ResultText += ")";

                                // The descriptions feed the failed-authorization message; the raw
                                // keys stay in ResultText for diagnostics.
                                errorDescriptions = this.BuildErrorList(this.LookupResponseDescription(CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, response.errors, ref returnValue));
                            }
                        }
                        else
                        {
                            // No response object means no authorization entry and no external
                            // record; only the start entry exists for this attempt.
                            returnValue.WasApproved = false;
                            if (null != pusSubmitter.oError)
                            {
                                // oError is set on the submitter itself, so the "-2" message
                                // reflects what went wrong inside Submit.
                                returnValue.ResultCode = "-2";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            else
                            {
                                returnValue.ResultCode = "-3";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            // Because databaseUpdated is still false and WasApproved false, this
                            // always produces failure wording.
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // Save authorization data in the log file
                        if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "A", "TRC", CreditCardPayment.ThirdParty, returnValue.ResultCode.ToString(), "[" + CreditCardPayment.TransactionID + "] " + returnValue.AdditionalData, CreditCardPayment.Amount, CreditCardPayment.TransactionID, returnValue.AdditionalData, CreditCardPayment.ExternalSource) == -1)
                        {
                            // Reached when the authorization entry failed. That entry stores
                            // ResultCode, a text of "[TransactionID] refNumber" (for example
                            // TransactionID 4711 and reference R9 give "[4711] R9"), the amount,
                            // the start entry id as link, and the reference number.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            databaseUpdated = false;
                        }
                        else
                        {
                            // With both entries written, databaseUpdated turns true; only the
                            // optional external insert below can turn it back to false.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            databaseUpdated = true;
                        }

                        // Runs only for approvals whose parameter asks for it. ExternalSource and
                        // ParameterId are assigned on the shared ExternalAppDA object first, so
                        // they must be set again before each insert.
                        if (returnValue.WasApproved && CreditCardPayment.InsertUTL045)
                        {
                            ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                            ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;
                            String insertUTL045ErrorMessage = ExternalAppDA.InsertUTL045(CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, CreditCardPayment.TransactionCode, CreditCardPayment.Amount, returnValue.AdditionalData, "", CreditCardPayment.ThirdParty, CreditCardPayment.TransactionID, DateTime.Now);
                            // An empty or whitespace-only message means success; any other text is
                            // the failure reason. A failure keeps WasApproved true but yields the
                            // "success with errors" wording.
                            if (insertUTL045ErrorMessage.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, insertUTL045ErrorMessage.Trim());
                                databaseUpdated = false;
                            }
                        }
                    }
                    else
                    {
                        // The start entry could not be written, so the payment was never sent;
                        // PAYMENT_NOT_APPROVED tells the caller nothing was charged.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception ex)
            {
                // ResultText is replaced, not appended. WasApproved keeps its value, so an
                // exception after an approval, such as in the external insert, still returns an
                // approved result with code "-6".
                returnValue.ResultCode = "-6";
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // databaseUpdated and errorDescriptions reach the user text here only on paths that
            // did not return early.
            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated, errorDescriptions);
            return returnValue;
        }

        /// <summary>
        /// Joins descriptions into one sentence. For example, ["X", "Y"] becomes " Errors: X: Y."
        /// and an empty list becomes "". The leading space lets the result be appended directly to
        /// the failure text.
        /// </summary>
        protected string BuildErrorList(List<string> errors)
        {

            StringBuilder errorList = new StringBuilder();
            // append all the error
            if (errors.Count > 0)
            {
                errorList.Append(" Errors: ");
                foreach (string errorCode in errors)
                {
                    errorList.AppendFormat("{0}: ", errorCode); ;
                }

                // Each item is followed by ": ", so removing the last two characters drops the
                // final separator before the period is added. The Count check above keeps this
                // from running on an empty builder.
                errorList.Remove(errorList.Length - 2, 2);
                errorList.Append(".");
            }
            return errorList.ToString();
        }

        /// <summary>
        /// Follows the same sequence as ProcessCreditCard with an e-check request. Both log entries
        /// use "TRQ" instead of "TRC", the builder is BuildECheckPayment, and the login is attached
        /// through a cast to ECheckPayment. The URL comes from GetUrlForPayments, so the CO/RE
        /// routing matches card payments.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            bool databaseUpdated = false;
            String errorDescriptions = String.Empty;

            // The start log id, or -1 when CreateLogEntry fails, which stops the method before the
            // gateway.
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = this.InitializeReturnValue();

            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck parameters: " + eCheckPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (this.SetPaymentGatewayDA()
                    && this.SetExternalAppDA(eCheckPayment.PortalID))
                {

                    // The start entry uses the e-check transaction code "TRQ". Its id becomes
                    // eCheckPayment.TransactionID for the later entries.
                    logEntryId = PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key, eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, "S", "TRQ",
                        eCheckPayment.ThirdParty, "", eCheckPayment.BrowserInfo, eCheckPayment.Amount, -1, "", eCheckPayment.ExternalSource);

                    eCheckPayment.TransactionID = logEntryId;

                    // Only a real log id lets the check reach the gateway; otherwise code "-5" is
                    // returned.
                    if (logEntryId != -1)
                    {
                        // Like the card path, ResultValue holds the start log id until an approval
                        // replaces it.
                        returnValue.ResultValue = logEntryId.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID);
                        // Missing connection data ends the call with the start entry already
                        // written and no authorization entry.
                        if (!pgConnInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // Account type picks between Url1, Url3 and Url4 in GetUrlForPayments.
                        eCheckPayment.CISAccountType = ExternalAppDA.GetAccountType(eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard AccountType: " + eCheckPayment.CISAccountType, System.Diagnostics.TraceEventType.Information, "Information");

                        String urlForPayments = GetUrlForPayments(pgConnInfo, eCheckPayment.CISAccountType);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck PUS info: URL: " + urlForPayments + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");
                        // Phone and ZIP on the caller's object are overwritten with their
                        // JustDigits forms before the request is built.
                        eCheckPayment.PhoneNumber = Utilities.JustDigits(eCheckPayment.PhoneNumber);
                        eCheckPayment.ZIPCode = Utilities.JustDigits(eCheckPayment.ZIPCode);
                        Paymentus.Domain.Payment payment = null;
                        try
                        {
                            // BuildECheckPayment failures are reported here and return early
                            // without a ResultCode change.
                            payment = Paymentus.Domain.Payment.BuildECheckPayment(eCheckPayment);
                        }
                        catch (Exception ex)
                        {
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // The cast to ECheckPayment that receives this login is outside the inner
                        // try; a mismatch surfaces as "-6".
                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        ((Paymentus.Domain.ECheckPayment) payment).LoginInfo = login;

                        Paymentus.Domain.PaymentResponse response = new Paymentus.Domain.PaymentResponse();

                        // The submitter receives the URL chosen above and the portal's Id1 as
                        // client key.
                        Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                        pusSubmitter.Payment = payment;
                        pusSubmitter.PaymentResponseType = response.GetType();
                        pusSubmitter.Url = urlForPayments;
                        pusSubmitter.ClientKey = pgConnInfo.Id1;

                        // A null result here means either a submit error in oError or an
                        // unexpected response type.
                        response = pusSubmitter.Submit() as Paymentus.Domain.PaymentResponse;

                        if (response != null)
                        {
                            // Only the exact status "ACCEPTED" approves the check.
                            if (response.status == "ACCEPTED")
                            {
                                returnValue.WasApproved = true;
                                returnValue.ResultCode = RESPONSE_SUCCESS;
                                returnValue.ResultText += ": " + response.description;
                                // The approved total replaces the log id in ResultValue; the
                                // reference number becomes AdditionalData and the fee
                                // AdditionalData2.
                                returnValue.ResultValue = response.totalAmount;
                                returnValue.AdditionalData = response.refNumber;
                                returnValue.AdditionalData2 = response.fee;
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                // A rejected check is still logged as an authorization entry
                                // below, with ResultCode "-1".
                                returnValue.ResultCode = "-1";
                                returnValue.ResultText += ": Authorization Errors - (";
                                foreach (Paymentus.Domain.Error error in response.errors)
                                {
                                    returnValue.ResultText += error.key + "; ";
                                }
                                returnValue.ResultText += ")";

                                // Rejection descriptions are looked up per third party, portal and
                                // UI language.
                                errorDescriptions = this.BuildErrorList(this.LookupResponseDescription(eCheckPayment.ThirdParty, eCheckPayment.PortalID, response.errors, ref returnValue));
                            }

                        }
                        else
                        {
                            // Here WasApproved is cleared after the two sub-cases rather than
                            // before. The values returned are the same as in the card path.
                            if (null != pusSubmitter.oError)
                            {
                                returnValue.ResultCode = "-2";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            else
                            {
                                returnValue.ResultCode = "-3";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            // Set explicitly so the early return reports failure regardless of
                            // what the branches above did.
                            returnValue.WasApproved = false;
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }

                        // Save authorization data in the log file
                        if (PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key, eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, "A", "TRQ", eCheckPayment.ThirdParty, returnValue.ResultCode.ToString(), "[" + eCheckPayment.TransactionID + "] " + returnValue.AdditionalData, eCheckPayment.Amount, eCheckPayment.TransactionID, returnValue.AdditionalData, eCheckPayment.ExternalSource) == -1)
                        {
                            // The authorization entry failed; databaseUpdated stays false, so an
                            // approved check gets the "success with errors" wording.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            databaseUpdated = false;
                        }
                        else
                        {
                            // Success of the second entry; the text format "[TransactionID]
                            // reference" matches the card path.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            databaseUpdated = true;
                        }

                        // The external record is written only for approved checks whose parameter
                        // requests it, after both log entries.
                        if (returnValue.WasApproved && eCheckPayment.InsertUTL045)
                        {
                            ExternalAppDA.ExternalSource = eCheckPayment.ExternalSource;
                            ExternalAppDA.ParameterId = eCheckPayment.UniqueId;
                            String insertUTL045ErrorMessage = ExternalAppDA.InsertUTL045(eCheckPayment.PortalID, eCheckPayment.Key, eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, eCheckPayment.TransactionCode, eCheckPayment.Amount, returnValue.AdditionalData, "", eCheckPayment.ThirdParty, eCheckPayment.TransactionID, DateTime.Now);
                            // A non-blank message signals failure and lowers databaseUpdated
                            // without changing WasApproved.
                            if (insertUTL045ErrorMessage.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, insertUTL045ErrorMessage.Trim());
                                databaseUpdated = false;
                            }
                        }

                    }
                    else
                    {
                        // The check was not sent to the gateway because the start entry could not
                        // be created.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the e-check error text. WasApproved is left as it was when the exception
                // occurred.
                returnValue.ResultCode = "-6";
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_ECHECK_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessECheck - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated, errorDescriptions);
            return returnValue;
        }

        /// <summary>
        /// Makes no gateway call and writes no log entry. It returns code "-900" with WasApproved
        /// true, echoing the amount and transaction id back. Callers that only test WasApproved
        /// would treat this as a successful void, so the code must be checked too.
        /// </summary>
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid)
        {
            DataUtilities.WriteLog("PUSPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
            PaymentAuthorizationReturn returnValue = this.InitializeReturnValue();

            // The user text is set directly here, not through BuildUserFriendlyResultText, and
            // spans two lines via Environment.NewLine.
            returnValue.UserFriendlyResultText = "Void is not supported by Paymentus." + Environment.NewLine + "Please go to Paymentus web site and void it manually.";
            returnValue.ResultCode = RESPONSE_VOID_NOT_SUPPORTED;
            returnValue.ResultText = "Void is not supported";
            // F2 formats in the current culture with two decimals, so 12.5 becomes "12.50" where
            // the period is the decimal separator.
            returnValue.ResultValue = transactionVoid.Amount.ToString("F2");
            // The caller's transaction id is passed back unchanged in AdditionalData.
            returnValue.AdditionalData = transactionVoid.TransactionID;
            returnValue.WasApproved = true;

            return returnValue;
        }

        private System.Collections.Generic.List<string> BuildErrorList(System.Collections.Generic.List<Paymentus.Domain.Error> errors)
        {
            return new System.Collections.Generic.List<string>(); ;
        }

        /// <summary>
        /// Maps gateway error keys to stored descriptions in the current UI language. It returns
        /// exactly one string per error, in the same order with duplicates kept. Unknown keys fall
        /// back to the raw key. If the code table cannot be read, it appends a note to ResultText
        /// through the ref parameter and returns an empty list.
        /// </summary>
        protected List<string> LookupResponseDescription(string thirdParty, int portalID, List<Paymentus.Domain.Error> errorCodes, ref PaymentAuthorizationReturn returnValue)
        {

            // The argument summary is only written to the log; it does not affect the lookup.
            StringBuilder buffer = new StringBuilder().AppendFormat("thirdParty ({0})", thirdParty).AppendFormat(", portalID ({0})", portalID).AppendFormat(", errorCodes ({0})", errorCodes);

            DataUtilities.WriteLog("PaymentAuthorization::LookupResponseDescription parameters: " + buffer.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

            // Returned as-is on lookup failure, so callers then build an empty error list.
            List<string> responseDescriptions = new List<string>();

            // Lookup response code descriptions
            Dictionary<string, string> errorCodesAndDescriptions = null;
            // Upper-casing here means the language passed to GetResponseCodes is always upper
            // case, for example "FR" for a French UI culture.
            string cultureName = System.Globalization.CultureInfo.CurrentUICulture.Name.ToUpper();

            if (cultureName.Contains("-"))
            {
                // Culture names with a region are cut to the language code. For example, "en-US"
                // becomes "EN", as a neutral "en" does.
                cultureName = cultureName.Substring(0, 2);
            }

            try
            {
                // The response codes are keyed by third party, portal and language, so each portal
                // can carry its own wording.
                errorCodesAndDescriptions = PaymentGatewayDA.GetResponseCodes(thirdParty, portalID, cultureName);
            }
            catch (System.Exception ex)
            {
                // The exception message is the format argument for the RESP_CODE_ERR resource
                // text. The empty list makes BuildErrorList return "", so the user text carries no
                // error details.
                returnValue.ResultText += string.Format(" : " + Strings.RESP_CODE_ERR, ex.Message);
                return responseDescriptions;
            }

            // Each error contributes exactly one entry, so two identical keys give two identical
            // descriptions.
            foreach (Paymentus.Domain.Error errorCode in errorCodes)
            {
                // Keys are upper-cased for the lookup, so "e12" and "E12" find the same
                // description; this assumes the stored keys are upper case.
                if (errorCodesAndDescriptions.ContainsKey(errorCode.key.ToUpper()))
                {
                    responseDescriptions.Add(errorCodesAndDescriptions[errorCode.key.ToUpper()]);
                }
                else
                {
                    // The fallback keeps the key's original casing, so an unmatched "e12" is shown
                    // as "e12".
                    responseDescriptions.Add(errorCode.key);
                }
            }
            return responseDescriptions;
        }

        /// <summary>
        /// Chooses one of three messages. Not approved gives AUTH_FAILED followed by
        /// errorDescriptions. Approved with all database writes done gives AUTH_SUCCESS. Approved
        /// with a failed write gives AUTH_SUCCESS_WITH_ERRORS. errorDescriptions is ignored unless
        /// the result is a failure.
        /// </summary>
        protected string BuildUserFriendlyResultText(bool wasApproved, bool databaseUpdated, string errorDescriptions)
        {
            string userFriendlyResultText = string.Empty;

            if (wasApproved == false)
            {
                userFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_FAILED;
                userFriendlyResultText += errorDescriptions;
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
        /// Identifies this implementation by returning "0" as code and value and the class name as
        /// text. It builds a fresh PaymentAuthorizationReturn rather than calling
        /// InitializeReturnValue.
        /// </summary>
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            DataUtilities.WriteLog("PUSPaymentAuthorization::GetAuthorizationType parameters: <no parameters>", System.Diagnostics.TraceEventType.Information, "Information");
            PaymentAuthorizationReturn returnValue = new PaymentAuthorizationReturn();
            returnValue.ResultCode = RESPONSE_SUCCESS;
            returnValue.ResultValue = RESPONSE_SUCCESS;
            returnValue.ResultText = "PUSPaymentAuthorization";
            return returnValue;
        }

        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate, DateTime MaxDate, string TransactionCode)
        {
            StringBuilder buffer = new StringBuilder().AppendFormat("PortalID = {0};", PortalID.ToString())
                .AppendFormat("Key = {0};", Key)
                .AppendFormat("MinDate = {0};", MinDate.ToString())
                .AppendFormat("MaxDate = {0};", MaxDate.ToString())
                .AppendFormat("TransactionCode = {0}", TransactionCode);

            DataUtilities.WriteLog("PFPPaymentAuthorization::FixMissingUTL045Recs parameters: " + buffer.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
            return default(PaymentAuthorizationReturn);
        }

        //*****************************************
        //**** RECURRING METHODS                ***
        //*****************************************
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter recurringPayment)
        {
            // Mirrors ProcessCreditCard for a scheduled card charge. The URL comes from
            // GetUrlForRecurringPayments and the request from BuildRecurringPayment. That builder
            // returns RecurringPayment directly, so LoginInfo is set without a cast.
            bool databaseUpdated = false;
            String errorDescriptions = String.Empty;

            // Holds the start entry id; -1 means the entry could not be created.
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard parameters: " + recurringPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (SetPaymentGatewayDA()
                    && SetExternalAppDA(recurringPayment.PortalID))
                {

                    // The start entry uses "TRC", the same code as one-off card payments, with
                    // BrowserInfo as text.
                    logEntryId = PaymentGatewayDA.CreateLogEntry(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, "S", "TRC",
                        recurringPayment.ThirdParty, "", recurringPayment.BrowserInfo, recurringPayment.Amount, -1, "", recurringPayment.ExternalSource);

                    recurringPayment.TransactionID = logEntryId;

                    // Without a start entry the recurring charge is not sent; the else branch
                    // returns "-5".
                    if (logEntryId != -1)
                    {
                        returnValue.ResultValue = logEntryId.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(recurringPayment.PortalID);
                        // No connection data for the portal ends the attempt after the start entry
                        // was written.
                        if (!pgConnInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }

                        // The account type picks Url3 or Url4 only when separate CO/RE URLs are
                        // enabled.
                        recurringPayment.CISAccountType = ExternalAppDA.GetAccountType(recurringPayment.CustomerNumber, recurringPayment.AccountNumber);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard AccountType: " + recurringPayment.CISAccountType, System.Diagnostics.TraceEventType.Information, "Information");
                        // Recurring charges use their own URL method, though its routing matches
                        // GetUrlForPayments.
                        String urlForPayments = GetUrlForRecurringPayments(pgConnInfo, recurringPayment.CISAccountType);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard PUS info: URL: " + urlForPayments + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");

                        Paymentus.Domain.RecurringPayment payment = null;
                        try
                        {
                            // Unlike the one-off paths, phone and ZIP are not normalized before
                            // this builder runs.
                            payment = Paymentus.Domain.Payment.BuildRecurringPayment(recurringPayment);
                        }
                        catch (Exception ex)
                        {
                            // The builder error replaces ResultText; the start entry stays in the
                            // log without a follow-up.
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }

                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        // No cast is needed here because the builder's return type already exposes
                        // LoginInfo.
                        payment.LoginInfo = login;

                        Paymentus.Domain.PaymentResponse response = new Paymentus.Domain.PaymentResponse();

                        Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                        pusSubmitter.Payment = payment;
                        // The local is cleared after the submitter took the request.
                        payment = new Paymentus.Domain.RecurringPayment();  //Free the Memory
                        payment = null;

                        pusSubmitter.PaymentResponseType = response.GetType();
                        pusSubmitter.Url = urlForPayments;
                        pusSubmitter.ClientKey = pgConnInfo.Id1;

                        // Uses the same Submit call and response type as one-off payments.
                        response = pusSubmitter.Submit() as Paymentus.Domain.PaymentResponse;

                        if (response != null)
                        {
                            // "ACCEPTED" is the only approving status; everything else goes to the
                            // rejection branch and is still logged.
                            if (response.status == "ACCEPTED")
                            {
                                returnValue.WasApproved = true;
                                returnValue.ResultCode = RESPONSE_SUCCESS;
                                returnValue.ResultText += ": " + response.description;
                                // As with one-off charges, the total replaces the start log id in
                                // ResultValue and the reference number goes to AdditionalData.
                                returnValue.ResultValue = response.totalAmount;
                                returnValue.AdditionalData = response.refNumber;
                                returnValue.AdditionalData2 = response.fee;
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                // Rejection keeps ResultValue as the start log id.
                                returnValue.ResultCode = "-1";
                                returnValue.ResultText += ": Authorization Errors - (";
                                foreach (Paymentus.Domain.Error error in response.errors)
                                {
                                    returnValue.ResultText += error.key + "; ";
                                }
                                returnValue.ResultText += ")";

                                // Descriptions are resolved for the recurring parameter's third
                                // party and portal.
                                errorDescriptions = BuildErrorList(LookupResponseDescription(recurringPayment.ThirdParty, recurringPayment.PortalID, response.errors, ref returnValue));
                            }
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                            if (null != pusSubmitter.oError)
                            {
                                // The submitter's own error message becomes the result text.
                                returnValue.ResultCode = "-2";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            else
                            {
                                returnValue.ResultCode = "-3";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            // Early failure exit; no authorization entry is written for this
                            // attempt.
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // Save authorization data in the log file
                        if (PaymentGatewayDA.CreateLogEntry(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, "A", "TRC", recurringPayment.ThirdParty, returnValue.ResultCode.ToString(), "[" + recurringPayment.TransactionID + "] " + returnValue.AdditionalData, recurringPayment.Amount, recurringPayment.TransactionID, returnValue.AdditionalData, recurringPayment.ExternalSource) == -1)
                        {
                            // The authorization entry could not be written, so an approval is
                            // reported with the "success with errors" wording.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            databaseUpdated = false;
                        }
                        else
                        {
                            // Both entries exist; databaseUpdated stays true unless the external
                            // insert below fails.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            databaseUpdated = true;
                        }

                        // This path calls InsertUTL045 without assigning
                        // ExternalAppDA.ExternalSource or ParameterId beforehand.
                        if (returnValue.WasApproved && recurringPayment.InsertUTL045)
                        {
                            String insertUTL045ErrorMessage = ExternalAppDA.InsertUTL045(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, recurringPayment.TransactionCode, recurringPayment.Amount, returnValue.AdditionalData, "", recurringPayment.ThirdParty, recurringPayment.TransactionID, DateTime.Now);
                            // Blank means the insert succeeded; any text is appended to ResultText
                            // and clears databaseUpdated.
                            if (insertUTL045ErrorMessage.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, insertUTL045ErrorMessage.Trim());
                                databaseUpdated = false;
                            }
                        }
                    }
                    else
                    {
                        // The start entry failed, so the gateway was never called.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception ex)
            {
                // ResultText is replaced; WasApproved keeps its value at the moment of the
                // exception.
                returnValue.ResultCode = "-6";
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // The final message reflects approval, the database writes and any rejection
            // descriptions.
            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated, errorDescriptions);
            return returnValue;
        }

        /// <summary>
        /// Registers a card profile at the gateway and returns its token in ResultValue. It writes
        /// no log entries and calls neither GetAccountType nor InsertUTL045. Success requires the
        /// exact status "PROCESSED". The card type goes into AdditionalData, the card number field
        /// into AdditionalData2, and the expiry as "year-month" into AuthCode.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            bool databaseUpdated = false;
            string errorDescriptions = string.Empty;
            // Never reassigned here, so it is -1 whenever it is copied into ResultValue below.
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = this.InitializeReturnValue();
            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCCRecurringToken parameters: " + CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (this.SetPaymentGatewayDA()
                    && this.SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    //Paymentus does not have that scenario. They always return token
                    returnValue.ResultValue = logEntryId.ToString();
                    // From here ResultValue holds "-1" until an approved response replaces it with
                    // the token; failures return with "-1" still in place.
                    returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                    // Missing connection data ends the call before any request is built; nothing
                    // is logged to the database.
                    PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);
                    if (!pgConnInfo.IsFilled)
                    {
                        returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }
                    // Always Url2; the account type is not read on this path.
                    String urlToCreateCreditCardToken = GetUrlToCreateCreditCardToken(pgConnInfo);
                    DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCCRecurringToken PUS info: URL: " + urlToCreateCreditCardToken + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");
                    // Phone and ZIP on the caller's parameter are normalized before the profile is
                    // built.
                    CreditCardPayment.PhoneNumber = Utilities.JustDigits(CreditCardPayment.PhoneNumber);
                    CreditCardPayment.ZIPCode = Utilities.JustDigits(CreditCardPayment.ZIPCode);
                    Paymentus.Domain.CreateCCProfile.CCProfile payment = null;
                    try
                    {
                        // The login is attached inside the same try as the builder, so a failure
                        // in either step is reported through this inner catch.
                        payment = Paymentus.Domain.CreateCCProfile.BuildCreditCardPayment(CreditCardPayment);
                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        payment.LoginInfo = login;
                    }
                    catch (Exception ex)
                    {
                        returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }

                    // Supplies the expected ProfileResponse type to the submitter; it is replaced
                    // by the submit result.
                    Paymentus.Domain.ProfileResponse response = new Paymentus.Domain.ProfileResponse();

                    Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                    pusSubmitter.Payment = payment;
                    // The local is cleared; the submitter keeps the profile it was given.
                    payment = null;
                    pusSubmitter.PaymentResponseType = response.GetType();
                    pusSubmitter.Url = urlToCreateCreditCardToken;
                    pusSubmitter.ClientKey = pgConnInfo.Id1;

                    // Profile creation uses Submit_CreateProfile instead of Submit, and the
                    // as-cast yields null for any result other than a ProfileResponse.
                    response = pusSubmitter.Submit_CreateProfile() as Paymentus.Domain.ProfileResponse;

                    if (response != null)
                    {
                        // Token creation approves on the exact status "PROCESSED", not the
                        // "ACCEPTED" used by payments.
                        if (response.status == "PROCESSED")
                        {
                            returnValue.WasApproved = true;
                            returnValue.ResultCode = RESPONSE_SUCCESS;
                            returnValue.ResultText += ": " + response.status;
                            // The token replaces the "-1" placeholder in ResultValue.
                            returnValue.ResultValue = response.token;
                            returnValue.AdditionalData = response.type;
                            returnValue.AdditionalData2 = response.cardNumber;
                            // The year and month parts are trimmed and joined with "-", so " 2030
                            // " and " 07" give "2030-07".
                            returnValue.AuthCode = response.ExpDate.Year.Trim() + "-" + response.ExpDate.Month.Trim();
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                            // A non-"PROCESSED" status sets code "-1" with a fixed text; no
                            // gateway error keys are looked up here.
                            returnValue.ResultCode = "-1";
                            returnValue.ResultText += ": Token Creation Failed ";
                            errorDescriptions = "Token Creation Failed";
                        }
                    }
                    else
                    {
                        returnValue.WasApproved = false;
                        if (null != pusSubmitter.oError)
                        {
                            // The submitter's error is reported as "-2" and the method returns at
                            // once.
                            returnValue.ResultCode = "-2";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        else
                        {
                            returnValue.ResultCode = "-3";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        // Early exit with failure wording; no token is returned and ResultValue is
                        // still "-1".
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // WasApproved is cleared here explicitly, so an exception after an approved
                // response is still reported as a failure.
                returnValue.ResultCode = "-6";
                returnValue.WasApproved = false;
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessCreditCard - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // Passes true for databaseUpdated, so an approved token always gets the plain success
            // wording. The two-argument overload does not add errorDescriptions.
            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, true);
            return returnValue;

        }


        /// <summary>
        /// Does not change an existing token; the result, including the token in ResultValue, is
        /// exactly what CreateCCRecurringToken returns for the same parameter.
        /// </summary>
        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            //Paymentus creates a brand new Token
            PaymentAuthorizationReturn returnValue = this.CreateCCRecurringToken(CreditCardPayment);
            // The caller must store the token returned here, since it can differ from the previous
            // one.
            return returnValue;
        }

        /// <summary>
        /// Registers a bank-account profile at the gateway and returns its token in ResultValue. It
        /// follows CreateCCRecurringToken step by step, using the e-check profile builder and Url2.
        /// No expiry is copied into AuthCode, and no log entries or external records are written.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            bool databaseUpdated = false;
            string errorDescriptions = string.Empty;
            // Stays -1 throughout, so ResultValue starts as "-1" until a token arrives.
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = this.InitializeReturnValue();
            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken parameters: " + eCheckPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (this.SetPaymentGatewayDA()
                    && this.SetExternalAppDA(eCheckPayment.PortalID))
                {
                    //Paymentus does not have that scenario. They always return token
                    returnValue.ResultValue = logEntryId.ToString();
                    // The token path does not read the account type, so no ExternalAppDA call is
                    // made even though it was set up.
                    returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                    PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID);

                    // Without connection data the method returns before building anything.
                    if (!pgConnInfo.IsFilled)
                    {
                        returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }

                    // The check token endpoint is Url2, shared with card tokens.
                    String urlToCreateCheckToken = GetUrlToCreateCheckToken(pgConnInfo);
                    DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken PUS info: URL: " + urlToCreateCheckToken + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");
                    // The caller's phone and ZIP values are replaced by their JustDigits forms.
                    eCheckPayment.PhoneNumber = Utilities.JustDigits(eCheckPayment.PhoneNumber);
                    eCheckPayment.ZIPCode = Utilities.JustDigits(eCheckPayment.ZIPCode);
                    Paymentus.Domain.CreateECProfile.ECProfile payment = null;
                    try
                    {
                        // Builder and login are both inside this try, so a failure in either
                        // returns with the builder's exception text.
                        payment = Paymentus.Domain.CreateECProfile.BuildECheckPayment(eCheckPayment);
                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        payment.LoginInfo = login;
                    }
                    catch (Exception ex)
                    {
                        returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                        DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken - Error1: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }

                    // Only its type is used; the submit result replaces it.
                    Paymentus.Domain.ProfileResponse response = new Paymentus.Domain.ProfileResponse();

                    Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                    pusSubmitter.Payment = payment;
                    payment = null;

                    pusSubmitter.PaymentResponseType = response.GetType();
                    pusSubmitter.Url = urlToCreateCheckToken;
                    pusSubmitter.ClientKey = pgConnInfo.Id1;

                    // Profile submissions go through Submit_CreateProfile and must come back as
                    // ProfileResponse.
                    response = pusSubmitter.Submit_CreateProfile() as Paymentus.Domain.ProfileResponse;

                    if (response != null)
                    {
                        // Only "PROCESSED" approves the profile.
                        if (response.status == "PROCESSED")
                        {
                            returnValue.WasApproved = true;
                            returnValue.ResultCode = RESPONSE_SUCCESS;
                            returnValue.ResultText += ": " + response.status;
                            // The token replaces the "-1" placeholder; type and the cardNumber
                            // field go into AdditionalData and AdditionalData2.
                            returnValue.ResultValue = response.token;
                            returnValue.AdditionalData = response.type;
                            returnValue.AdditionalData2 = response.cardNumber;
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                            // Any other status yields "-1" with a fixed failure text and no key
                            // lookup.
                            returnValue.ResultCode = "-1";
                            returnValue.ResultText += ": Token Creation Failed ";
                            errorDescriptions = "Token Creation Failed";
                        }
                    }
                    else
                    {
                        returnValue.WasApproved = false;
                        if (null != pusSubmitter.oError)
                        {
                            // A submit error is reported as "-2" with the submitter's message.
                            returnValue.ResultCode = "-2";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken - Error2: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        else
                        {
                            returnValue.ResultCode = "-3";
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                            DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken - Error3: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                        }
                        // Early exit; ResultValue still holds "-1".
                        returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                        return returnValue;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception always clears WasApproved on this path.
                returnValue.ResultCode = "-6";
                returnValue.WasApproved = false;
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::CreateCheckRecurringToken - Error4: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // databaseUpdated is passed as true, so the wording depends only on WasApproved.
            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, true);
            return returnValue;

        }


        /// <summary>
        /// A new token is created rather than the old one changed. The caller receives
        /// CreateCheckRecurringToken's result unchanged and must keep the new token.
        /// </summary>
        public override PaymentAuthorizationReturn UpdateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            //Paymentus creates a brand new Token
            PaymentAuthorizationReturn returnValue = this.CreateCheckRecurringToken(eCheckPayment);
            // No deletion of the earlier token happens here.
            return returnValue;
        }

        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter recurringPayment)
        {
            // Mirrors ProcessRecurringCreditCard step for step. It uses the same recurring URL
            // method, the same BuildRecurringPayment builder and the same "TRC" log code; only the
            // log messages name this method.
            bool databaseUpdated = false;
            String errorDescriptions = String.Empty;

            // The start entry id; -1 stops the method before the gateway with code "-5".
            int logEntryId = -1;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            try
            {
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck parameters: " + recurringPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
                if (SetPaymentGatewayDA()
                    && SetExternalAppDA(recurringPayment.PortalID))
                {

                    // The start entry is written with "TRC", matching the recurring card path.
                    logEntryId = PaymentGatewayDA.CreateLogEntry(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, "S", "TRC",
                        recurringPayment.ThirdParty, "", recurringPayment.BrowserInfo, recurringPayment.Amount, -1, "", recurringPayment.ExternalSource);

                    recurringPayment.TransactionID = logEntryId;

                    // Only a real log id lets the recurring check reach the gateway.
                    if (logEntryId != -1)
                    {
                        returnValue.ResultValue = logEntryId.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo pgConnInfo = DataUtilities.GetPaymentGatewayConnectionInfo(recurringPayment.PortalID);
                        // Missing connection data returns early and leaves only the start entry.
                        if (!pgConnInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // The account type selects the recurring endpoint when the CO/RE split is
                        // enabled.
                        recurringPayment.CISAccountType = ExternalAppDA.GetAccountType(recurringPayment.CustomerNumber, recurringPayment.AccountNumber);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck AccountType: " + recurringPayment.CISAccountType, System.Diagnostics.TraceEventType.Information, "Information");
                        String urlForPayments = GetUrlForRecurringPayments(pgConnInfo, recurringPayment.CISAccountType);
                        DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck PUS info: URL: " + urlForPayments + " Key: " + DataUtilities.Abbreviate(pgConnInfo.Id1), System.Diagnostics.TraceEventType.Information, "Information");

                        Paymentus.Domain.RecurringPayment payment = null;
                        try
                        {
                            // The same builder serves recurring cards and checks; the parameter
                            // object decides what is built.
                            payment = Paymentus.Domain.Payment.BuildRecurringPayment(recurringPayment);
                        }
                        catch (Exception ex)
                        {
                            // The builder's exception text replaces ResultText; ResultCode keeps
                            // its initialized value.
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                            DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }

                        Paymentus.Domain.Login login = new Paymentus.Domain.Login();
                        login.User = pgConnInfo.Id3;
                        login.Password = pgConnInfo.Id4;
                        // RecurringPayment exposes LoginInfo directly, so no cast is needed.
                        payment.LoginInfo = login;

                        Paymentus.Domain.PaymentResponse response = new Paymentus.Domain.PaymentResponse();

                        Http.Paymentus.Submitter pusSubmitter = new Http.Paymentus.Submitter();
                        pusSubmitter.Payment = payment;
                        // The submitter keeps its reference after the local is cleared.
                        payment = new Paymentus.Domain.RecurringPayment();  //Free the Memory
                        payment = null;

                        pusSubmitter.PaymentResponseType = response.GetType();
                        pusSubmitter.Url = urlForPayments;
                        pusSubmitter.ClientKey = pgConnInfo.Id1;

                        // The response type and submit call are the same as for one-off payments.
                        response = pusSubmitter.Submit() as Paymentus.Domain.PaymentResponse;

                        if (response != null)
                        {
                            // Exact "ACCEPTED" approves; anything else is logged as a rejection
                            // with "-1".
                            if (response.status == "ACCEPTED")
                            {
                                returnValue.WasApproved = true;
                                returnValue.ResultCode = RESPONSE_SUCCESS;
                                returnValue.ResultText += ": " + response.description;
                                // The total replaces the start log id in ResultValue; the
                                // reference number is what both later writes record.
                                returnValue.ResultValue = response.totalAmount;
                                returnValue.AdditionalData = response.refNumber;
                                returnValue.AdditionalData2 = response.fee;
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                // Gateway error keys are collected into ResultText for
                                // diagnostics.
                                returnValue.ResultCode = "-1";
                                returnValue.ResultText += ": Authorization Errors - (";
                                foreach (Paymentus.Domain.Error error in response.errors)
                                {
                                    returnValue.ResultText += error.key + "; ";
                                }
                                returnValue.ResultText += ")";

                                // Translated descriptions are joined for the failure message.
                                errorDescriptions = BuildErrorList(LookupResponseDescription(recurringPayment.ThirdParty, recurringPayment.PortalID, response.errors, ref returnValue));
                            }
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                            if (null != pusSubmitter.oError)
                            {
                                // The submitter's recorded error becomes the result text, with
                                // code "-2".
                                returnValue.ResultCode = "-2";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, pusSubmitter.oError.Message);
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck - Error: " + pusSubmitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            else
                            {
                                returnValue.ResultCode = "-3";
                                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Invalid cast to Paymentus.Domain.PaymentResponse class");
                                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck - Error: Invalid cast to Paymentus.Domain.PaymentResponse class", System.Diagnostics.TraceEventType.Error, "Error");
                            }
                            // No authorization entry is written on this exit.
                            returnValue.UserFriendlyResultText = this.BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated);
                            return returnValue;
                        }
                        // Save authorization data in the log file
                        if (PaymentGatewayDA.CreateLogEntry(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, "A", "TRC", recurringPayment.ThirdParty, returnValue.ResultCode.ToString(), "[" + recurringPayment.TransactionID + "] " + returnValue.AdditionalData, recurringPayment.Amount, recurringPayment.TransactionID, returnValue.AdditionalData, recurringPayment.ExternalSource) == -1)
                        {
                            // The authorization entry failed; an approved result then gets the
                            // "success with errors" wording.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            databaseUpdated = false;
                        }
                        else
                        {
                            // databaseUpdated turns true and can only be lowered again by a failed
                            // external insert.
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            databaseUpdated = true;
                        }

                        // As in the recurring card path, ExternalAppDA's ExternalSource and
                        // ParameterId are not assigned before this insert.
                        if (returnValue.WasApproved && recurringPayment.InsertUTL045)
                        {
                            String insertUTL045ErrorMessage = ExternalAppDA.InsertUTL045(recurringPayment.PortalID, recurringPayment.Key, recurringPayment.CustomerNumber, recurringPayment.AccountNumber, recurringPayment.TransactionCode, recurringPayment.Amount, returnValue.AdditionalData, "", recurringPayment.ThirdParty, recurringPayment.TransactionID, DateTime.Now);
                            // A blank message counts as success; anything else is appended and
                            // marks the database work incomplete.
                            if (insertUTL045ErrorMessage.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, insertUTL045ErrorMessage.Trim());
                                databaseUpdated = false;
                            }
                        }
                    }
                    else
                    {
                        // No start entry means no gateway call for this recurring check.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception ex)
            {
                // ResultText is replaced with the exception text; WasApproved keeps its current
                // value.
                returnValue.ResultCode = "-6";
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString());
                DataUtilities.WriteLog("PUSPaymentAuthorization::ProcessRecurringCheck - Error: " + ex.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {
            }

            // The final message combines approval, database outcome and any rejection
            // descriptions, as in the other payment paths.
            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, databaseUpdated, errorDescriptions);
            return returnValue;
        }

        public override PaymentAuthorizationReturn RefundPayment()
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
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

        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
