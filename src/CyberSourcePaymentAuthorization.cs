/*
 * Sends the portal's payment requests to the CyberSource SOAP client. Each gateway-backed method
 * fills a SoapWSDC.RequestMessage, sends it with SoapClient.RunTransaction and maps the reply's
 * decision string into a PaymentAuthorizationReturn. The charge and void methods follow a fixed
 * order: write a start ("S") log entry through PaymentGatewayDA, stop early if the portal's
 * gateway connection info is not filled, call the gateway, write an "A" log entry, then insert or
 * update the UTL045 record through ExternalAppDA. SetPaymentGatewayDA and SetExternalAppDA must
 * succeed before either data-access object is touched. The token methods skip both log entries and
 * only call the gateway, while DecryptInfo and the static CardTypes table turn the encrypted card
 * fields into request data.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway.DataProvider;
using CyberSource.Clients;
using SoapWSDC = CyberSource.Clients.SoapWebReference;


namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// Gateway-specific PaymentAuthorization. Its public overrides build a result from
    /// InitializeReturnValue and report most failures through ResultText, ResultCode, WasApproved
    /// and UserFriendlyResultText instead of letting exceptions escape to the caller.
    /// </summary>
    public class CyberSourcePaymentAuthorization : PaymentAuthorization
    {
        /// <summary>
        /// Reason code treated as success. The charge and void methods compare ret.ResultCode with
        /// it to decide whether to append TRAN_COMPLETED, and ProcessFee assigns it directly so its
        /// fixed answer looks like a successful reply.
        /// </summary>
        const string RESPONSE_SUCCESS = "100";

        /// <summary>
        /// Maps portal card-type keys to the codes sent as card.cardType. It is filled once in the
        /// static constructor and only read afterwards through GetCardType. Dictionary's default
        /// comparer is case-sensitive, so a key such as "vis" does not match and passes through
        /// unchanged.
        /// </summary>
        private static Dictionary<string, string> CardTypes;

        /// <summary>
        /// Logs details of the reply message when the error state is hit.
        /// </summary>
        private void LogErroredResponse(SoapWSDC.ReplyMessage reply)
        {
            StringBuilder sb = new StringBuilder();

            // Each piece ends in "\n", so the single logged string spans several lines. The first
            // and last calls pass no arguments and only append their literal text.
            sb.AppendFormat("---- Reply Message ---\n")
              .AppendFormat("Decision: ({0})\n", reply.decision)
              .AppendFormat("Response code: ({0})\n", reply.reasonCode)
              .AppendFormat("{0}: ({1})\n", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField))
              .AppendFormat("{0}: ({1})\n", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField))
              .AppendFormat("-------------------------");

            // The class name is put in front so these multi-line entries can be told apart from
            // the one-line "::Method" entries written elsewhere.
            DataUtilities.WriteLog("CyberSourcePaymentAuthorization\n" + sb.ToString(), 
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        /// <summary>
        /// Puts the array into a string for display in returns and logging.
        /// </summary>
        private string FormatArray(string[] arr)
        {
            StringBuilder sb = new StringBuilder();

            // The reply's missingField and invalidField arrays may be null. Null is handled here
            // so callers can pass them without checking.
            if (arr == null)
            {
                sb.Append("[]");
                return sb.ToString();
            }
            else
            {
                sb.Append("[");
                foreach (string s in arr)
                {
                    // Every element is followed by ", ", including the last one, and the separator
                    // is removed once after the loop.
                    sb.AppendFormat("{0}, ", s);
                }
                // Drops the trailing ", ". For {"a","b"} the builder holds "[a, b, " (length 8)
                // and becomes "[a, b". With an empty array it holds only "[" (length 1), so
                // nothing is removed. For {""} it holds "[, " (length 3), which becomes "[" and
                // then "[]".
                if (sb.Length > 2) sb.Remove(sb.Length - 2, 2);

                sb.Append("]");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Runs once, before the class is first used, so CardTypes is ready before any call reaches
        /// GetCardType.
        /// </summary>
        static CyberSourcePaymentAuthorization()
        {
            CardTypes = new Dictionary<string, string>();
            // Each key is a portal card-type code and each value is the text placed in
            // card.cardType, for example "AMX" becomes "003".
            CardTypes.Add("AMX", "003");
            CardTypes.Add("DIS", "004");
            CardTypes.Add("MC", "002");
            CardTypes.Add("VIS", "001");
            // "CHQ" maps to an empty string, so that key sends an empty cardType instead of
            // passing "CHQ" through as an unknown key would.
            CardTypes.Add("CHQ", "");
        }
        /// <summary>
        /// Looks the key up in CardTypes and falls back to the input itself: "VIS" gives "001",
        /// while an unlisted "XYZ" gives "XYZ". ContainsKey throws ArgumentNullException on null,
        /// and DecryptInfo only calls this with a non-empty value.
        /// </summary>
        private static string GetCardType(string cardType)
        {
            string cbType = null;
            if (CardTypes.ContainsKey(cardType))
            {
                cbType = CardTypes[cardType];
            }
            else
            {
                cbType = cardType;
            }
            return cbType;
        }
        #region PaymentAuthorization Members
        /// <summary>
        /// Makes no gateway or database call. Apart from logging, it fills in a fixed approved
        /// result with ResultValue "0.00" and the success reason code.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            try
            {
                // If PaymentFee is null, ToString throws NullReferenceException here. The catch
                // below then reports the failure and WasApproved ends false.
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessFee parameters: " + PaymentFee.ToString(),
                        System.Diagnostics.TraceEventType.Information, "Information");

                // Assign a default 0.00 fee value,
                // as Cyber Source does not support this call.
                ret.ResultCode = RESPONSE_SUCCESS;
                ret.ResultText = "Default 0.00 fee amount assigned.";
                ret.WasApproved = true;
                ret.ResultValue = "0.00";
                ret.UserFriendlyResultText = Strings.PROCESS_FEE_SUCCESS;
                    DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessFee Default 0.00 fee amount assigned.",
                            System.Diagnostics.TraceEventType.Information, "Information");
            }
            catch (Exception exc)
            {
                // Adds the full exception text, with its stack trace, to ResultText. The log entry
                // only receives exc.Message.
                ret.ResultText += string.Format(": {0} : ", Strings.PROCESS_FEE_ERR) + exc.ToString();

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessFee - Error: " + 
                    exc.Message, System.Diagnostics.TraceEventType.Error, "Error");

                ret.WasApproved = false;
            }

            return ret;
        }

        /// <summary>
        /// Charges a card in one request. The steps are: start log entry, configuration check,
        /// request built by DecryptInfo, gateway call, response-description lookup, "A" log entry,
        /// and an optional UTL045 insert. UserFriendlyResultText is set at the end from either the
        /// description lookup or the two approval flags.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
        {
            // Tracks whether the bookkeeping after the gateway call succeeded: the "A" log entry
            // and the optional UTL045 insert. It is kept apart from ret.WasApproved, which
            // reflects only the gateway decision, and both are passed to
            // BuildUserFriendlyResultText.
            bool approved = false;
            // -1 means no start log entry. CreateLogEntry is compared with -1 below to detect a
            // failed insert.
            int transactionId = -1;
            // Declared outside the try so the final UserFriendlyResultText choice can read it. It
            // stays false if an exception occurs before the description lookup runs.
            bool resultFlag = false;
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            // The result starts out holding the error text. It is replaced once the start log
            // entry succeeds, so any earlier exit or failure still reports the error.
            ret.ResultText += string.Format("{0}.", Strings.PROCESS_CREDIT_CARD_ERR);
            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessCreditCard parameters: " +
                    CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                // The && short-circuits, so SetExternalAppDA is not called when
                // SetPaymentGatewayDA fails. If either returns false, nothing else runs and ret
                // keeps its initial error text and approval state.
                if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    // Records the attempt with status "S", type "TRC", an empty result code and -1
                    // as the related transaction id. The returned id identifies this attempt in
                    // the later log entry and in the UTL045 insert.
                    transactionId = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "S", "TRC", CreditCardPayment.ThirdParty, "",
                        CreditCardPayment.BrowserInfo, CreditCardPayment.Amount, -1, "", CreditCardPayment.ExternalSource);

                    // Written back onto the parameter even when it is -1. The "A" log entry and
                    // InsertUTL045 below read it from CreditCardPayment.TransactionID rather than
                    // from the local variable.
                    CreditCardPayment.TransactionID = transactionId;
                    if (transactionId != -1)
                    {
                        //At this point the transaction ID is not zero hence we can continue the transaction, then kung hindi
                        //workable ay saka pa lang tin-terminate. I.e. if error occurs after assigning the transaction id.
                        ret.ResultValue = transactionId.ToString(); //Early assignment
                        // Replaces the initial error text, so later steps append their messages
                        // after this success message.
                        ret.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        //cannot proceed without valid cyber source configuration settings
                        if (!DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID).IsFilled)
                        {
                            // On this path the start entry has already been written, but no
                            // gateway call is made and no "A" entry is logged.
                            ret.ResultText += string.Format(" : {0}", Strings.PAYMENT_GATEWAY_CONN_FAIL);
                            // approved is still false here. The user-facing text is set now
                            // because this return skips the shared assignment at the end of the
                            // method.
                            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);
                            return ret;
                        }

                        SoapWSDC.RequestMessage requestMessage = new SoapWSDC.RequestMessage();
                        // Both the authorization service and the capture service are switched on
                        // in the same request, so one RunTransaction call covers both.
                        requestMessage.ccAuthService = new SoapWSDC.CCAuthService();
                        requestMessage.ccAuthService.run = "true";
                        requestMessage.ccCaptureService = new SoapWSDC.CCCaptureService();
                        requestMessage.ccCaptureService.run = "true";
                        // Joins the customer number, account number and the amount with two
                        // decimals. For customer "C1", account "A2" and an amount of 12.5 this
                        // gives "C1-A2-12.50". String.Format without a provider uses the current
                        // culture's decimal separator.
                        requestMessage.merchantReferenceCode = CreditCardPayment.CustomerNumber + "-" + 
                            CreditCardPayment.AccountNumber + "-" + String.Format("{0:F2}", CreditCardPayment.Amount);

                        // Adds purchaseTotals, billTo and card, including the decrypted card
                        // number and expiry, to this same request object. It must run before
                        // RunTransaction, because the services above carry no payment data of
                        // their own.
                        requestMessage = DecryptInfo(requestMessage, CreditCardPayment);

                        try
                        {
                            // Exceptions from the SOAP call are caught by the inner catch, so the
                            // method still goes on to the description lookup and the "A" log
                            // entry.
                            SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(requestMessage);
                            // Drops this method's reference to the request, which holds the
                            // decrypted card data, once the reply has arrived.
                            requestMessage = new SoapWSDC.RequestMessage();
                            requestMessage = null;

                            string decision = reply.decision;
                            // The match on the decision string is exact and case-sensitive. Only
                            // ACCEPT sets WasApproved to true. Every branch copies
                            // reply.reasonCode into ResultCode, and the branches other than ACCEPT
                            // also write the reply to the error log.
                            switch (decision)
                            {
                                case "ACCEPT":
                                    ret.ResultCode = reply.reasonCode;
                                    // requestID and requestToken are kept in AdditionalData and
                                    // AdditionalData2. The "A" log entry and InsertUTL045 below
                                    // pass them on.
                                    ret.AdditionalData = reply.requestID;
                                    ret.AdditionalData2 = reply.requestToken;
                                    ret.WasApproved = true;
                                    break;

                                case "REJECT":
                                    ret.ResultCode = reply.reasonCode;
                                    // Builds a message of the form " : <reject text> -  <missing
                                    // label> [a, b], <invalid label> []" from the reply's two
                                    // field lists.
                                    ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                                    ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                                    ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                                    LogErroredResponse(reply);
                                    break;

                                case "ERROR":
                                    ret.ResultCode = reply.reasonCode;
                                    // No field lists are added for ERROR. The message only says
                                    // the server failed and suggests retrying.
                                    ret.ResultText += string.Format(" : {0} - {1}",
                                        Strings.SERVER_ERROR, Strings.TRY_LATER);

                                    LogErroredResponse(reply);
                                    break;

                                default:
                                    // Any decision other than the three listed ones lands here,
                                    // and its reasonCode is kept for the description lookup.
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0}",
                                        Strings.UNKNOWN_DECISION_CODE);

                                    LogErroredResponse(reply);
                                    break;
                            }
                        }
                        catch (Exception exc1)
                        {
                            // The gateway failure is recorded and processing continues. ResultCode
                            // keeps whatever value it held before the call, and that value is used
                            // by the lookup and logging below.
                            ret.ResultText += string.Format(" : {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc1.Message);
                            ret.WasApproved = false;

                            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessCreditCard - Error: " + 
                                exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }

                        //At this point kukunin na yung Response Description ng credit card
                        resultFlag = LookupResponseDescription(CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ref ret);
                        // LookupResponseDescription receives ret by ref, and its bool decides
                        // which ResultText and which UserFriendlyResultText are used. When it
                        // fails, a success code only appends TRAN_COMPLETED. Any other code
                        // replaces the whole ResultText: code "203" gives "<cannot-locate text>
                        // '203'. <contact-support text>."
                        if (!resultFlag)
                        {
                            //Response Description lookup failed. Decide on ResultText based on ResultCode.
                            if (ret.ResultCode.Equals(RESPONSE_SUCCESS))
                            {
                                ret.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }
                            else
                            {
                                ret.ResultText = string.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE,
                                                ret.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }

                        //Finally, since transaction has succeeded up to this point, let's log the action.
                        if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber,
                                "A", "TRC", CreditCardPayment.ThirdParty, ret.ResultCode.ToString(), "[" +
                                CreditCardPayment.TransactionID + "] " + ret.AdditionalData, CreditCardPayment.Amount,
                                CreditCardPayment.TransactionID, ret.AdditionalData, CreditCardPayment.ExternalSource) == -1)
                        {
                            // A -1 from the "A" entry marks the bookkeeping as failed even if the
                            // gateway accepted the charge. Its comment field holds "[<start id>]
                            // <requestID>".
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            approved = false;
                        }
                        else
                        {
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            approved = true;
                        }

                        // The UTL045 record is only inserted when the gateway accepted the charge
                        // and the caller set InsertUTL045. ExternalSource and ParameterId are set
                        // on the shared ExternalAppDA just before the insert call.
                        if (ret.WasApproved && CreditCardPayment.InsertUTL045)
                        {
                            ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                            ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;

                            string ccresult = ExternalAppDA.InsertUTL045(CreditCardPayment.PortalID, CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, CreditCardPayment.TransactionCode,
                                CreditCardPayment.Amount, ret.AdditionalData, ret.AdditionalData2, CreditCardPayment.ThirdParty,
                                CreditCardPayment.TransactionID, DateTime.Now);

                            // A non-blank string returned by InsertUTL045 is treated as an error
                            // message, and a blank or whitespace-only string counts as success. A
                            // null return would throw NullReferenceException, which the outer
                            // catch handles.
                            if (ccresult.Trim() != "")
                            {
                                ret.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, ccresult.Trim());
                                approved = false;
                            }
                        }
                    }
                    else
                    {
                        // "-5" marks that the start log entry could not be written. No gateway
                        // call was made, so WasApproved keeps its initial value.
                        ret.ResultCode = "-5";
                        ret.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception exc2)
            {
                // Replaces rather than extends ResultText with the full exception text.
                // WasApproved is not reset here, so an exception raised after an ACCEPT still
                // leaves it true.
                ret.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessCreditCard - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            //It is recommended that the UserFriendlyResultText should be settled before we return.
            if (resultFlag)
                ret.UserFriendlyResultText = GetResponseDescription(CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ret.ResultCode.ToString());
            else
                ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);


            // UserFriendlyResultText was chosen just above: from the description lookup when it
            // succeeded, otherwise from the gateway and bookkeeping flags.
            return ret;
        }

        /// <summary>
        /// Debits a checking account using the same steps as ProcessCreditCard. The payer, address
        /// and check data are copied straight from the parameter with no decryption. The
        /// user-facing text always comes from BuildUserFriendlyResultText, even when the
        /// description lookup succeeded.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            bool approved = false;
            int transactionId = -1;
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            // The error text is appended without the trailing period used in the card flow. It is
            // replaced once the start log entry succeeds.
            ret.ResultText += Strings.PROCESS_ECHECK_ERR;
            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessECheck parameters: " +
                    eCheckPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                // If either data-access setup fails, the method skips straight to the final
                // UserFriendlyResultText assignment with the initial error text.
                if (SetPaymentGatewayDA() && SetExternalAppDA(eCheckPayment.PortalID))
                {
                    // Start entry for the debit, with status "S" and type "TRC", written before
                    // any gateway work so the attempt is on record.
                    transactionId = PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
                        eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, "S", "TRC", eCheckPayment.ThirdParty, "",
                        eCheckPayment.BrowserInfo, eCheckPayment.Amount, -1, "", eCheckPayment.ExternalSource);

                    // Kept on the parameter because the "A" log entry and InsertUTL045 read
                    // eCheckPayment.TransactionID.
                    eCheckPayment.TransactionID = transactionId;
                    if (transactionId != -1)
                    {
                        //At this point the transaction ID is not zero hence we can continue the transaction, then kung hindi
                        //workable ay saka pa lang tin-terminate. I.e. if error occurs after assigning the transaction id.
                        ret.ResultValue = transactionId.ToString(); //Early assignment
                        ret.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        //cannot proceed without valid cyber source configuration settings
                        if (!DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID).IsFilled)
                        {
                            // Returns after only the start entry. The user-facing text is set here
                            // because the shared assignment at the end is skipped.
                            ret.ResultText += string.Format(" : {0}", Strings.PAYMENT_GATEWAY_CONN_FAIL);
                            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);
                            return ret;
                        }

                        SoapWSDC.RequestMessage requestMessage = new SoapWSDC.RequestMessage();
                        // Only the debit service is switched on. No card services run in this
                        // request.
                        requestMessage.ecDebitService = new SoapWSDC.ECDebitService();
                        requestMessage.ecDebitService.run = "true";
                        // The reference code has the same "customer-account-amount" form as in the
                        // card flow, with the amount formatted to two decimals.
                        requestMessage.merchantReferenceCode = eCheckPayment.CustomerNumber + "-" + eCheckPayment.AccountNumber +
                            "-" + String.Format("{0:F2}", eCheckPayment.Amount);

                        SoapWSDC.BillTo billTo = new SoapWSDC.BillTo();

                        // The trimmed name is written back onto the parameter itself. A null Name
                        // throws NullReferenceException, which the outer catch handles.
                        eCheckPayment.Name = eCheckPayment.Name.Trim();
                        // Splits at the first space only, so "A B C" gives first name "A" and last
                        // name "B C". Because the name was trimmed, IndexOf returns -1 or a
                        // positive index unless the name is empty.
                        int idx = eCheckPayment.Name.IndexOf(' ');
                        if (idx > 0)
                        {
                            billTo.firstName = eCheckPayment.Name.Substring(0, idx).Trim();
                            billTo.lastName = eCheckPayment.Name.Substring(idx + 1).Trim();
                        }
                        else
                        {
                            // A single-word or empty name becomes the last name with an empty
                            // first name.
                            billTo.firstName = "";
                            billTo.lastName = eCheckPayment.Name;
                        }

                        billTo.street1 = eCheckPayment.Address;
                        billTo.city = eCheckPayment.City;
                        billTo.state = eCheckPayment.State;
                        billTo.postalCode = eCheckPayment.ZIPCode;
                        billTo.country = eCheckPayment.Country;
                        billTo.email = eCheckPayment.eMail;

                        requestMessage.billTo = billTo;
                        SoapWSDC.Check check = new SoapWSDC.Check();
                        check.accountNumber = eCheckPayment.CheckAccountNumber;
                        check.bankTransitNumber = eCheckPayment.RoutingNumber;
                        check.checkNumber = eCheckPayment.CheckNumber;
                        // The account type is fixed to "C" for every debit sent by this method.
                        check.accountType = "C";
                        requestMessage.check = check;

                        SoapWSDC.PurchaseTotals purchaseTotals = new SoapWSDC.PurchaseTotals();
                        // The currency is fixed to "USD" for every request built in this class.
                        purchaseTotals.currency = "USD";
                        // Uses the amount's default ToString formatting, not the two-decimal
                        // format used in merchantReferenceCode.
                        purchaseTotals.grandTotalAmount = eCheckPayment.Amount.ToString();
                        requestMessage.purchaseTotals = purchaseTotals;

                        try
                        {
                            // The reply is handled exactly as in the card flow. Only ACCEPT sets
                            // WasApproved and stores requestID and requestToken.
                            SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(requestMessage);

                            string decision = reply.decision;
                            switch (decision)
                            {
                                case "ACCEPT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.AdditionalData = reply.requestID;
                                    ret.AdditionalData2 = reply.requestToken;
                                    ret.WasApproved = true;
                                    break;

                                case "REJECT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                                    ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                                    ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                                    LogErroredResponse(reply);
                                    break;
                                case "ERROR":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - {1}",
                                        Strings.SERVER_ERROR, Strings.TRY_LATER);

                                    LogErroredResponse(reply);
                                    break;

                                default:
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0}",
                                        Strings.UNKNOWN_DECISION_CODE);

                                    LogErroredResponse(reply);
                                    break;
                            }
                        }
                        catch (Exception exc1)
                        {
                            // Gateway exceptions are caught here so the description lookup and the
                            // "A" log entry still run.
                            ret.ResultText += string.Format(" : {0}: {1}", Strings.PROCESS_ECHECK_ERR, exc1.Message);
                            ret.WasApproved = false;

                            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessECheck - Error: " +
                                exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }

                        //At this point kukunin na yung Response Description
                        bool resultFlag = LookupResponseDescription(eCheckPayment.ThirdParty, eCheckPayment.PortalID, ref ret);
                        // Unlike the card and void flows, a failed lookup with an unrecognised
                        // code appends the cannot-locate message here, keeping the text gathered
                        // so far.
                        if (!resultFlag)
                        {
                            //Response Description lookup failed. Decide on ResultText based on ResultCode.
                            if (ret.ResultCode.Equals(RESPONSE_SUCCESS))
                            {
                                ret.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }
                            else
                            {
                                ret.ResultText += string.Format(" : {0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE,
                                                ret.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }

                        //Finally, since transaction has succeeded up to this point, let's log the action.
                        if (PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
                            eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber,
                            "A", "TRC", eCheckPayment.ThirdParty, ret.ResultCode.ToString(), "[" + eCheckPayment.TransactionID + "] " +
                            ret.AdditionalData, eCheckPayment.Amount, eCheckPayment.TransactionID,
                            ret.AdditionalData, eCheckPayment.ExternalSource) == -1)
                        {
                            // A -1 from the "A" entry sets approved to false, and
                            // BuildUserFriendlyResultText receives that below.
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            approved = false;
                        }
                        else
                        {
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            approved = true;
                        }

                        // The UTL045 insert is gated on both gateway approval and the caller's
                        // InsertUTL045 flag. ExternalAppDA receives the source and parameter id
                        // first.
                        if (ret.WasApproved && eCheckPayment.InsertUTL045)
                        {
                            ExternalAppDA.ExternalSource = eCheckPayment.ExternalSource;
                            ExternalAppDA.ParameterId = eCheckPayment.UniqueId;

                            string ccresult = ExternalAppDA.InsertUTL045(eCheckPayment.PortalID, eCheckPayment.Key,
                                eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, eCheckPayment.TransactionCode,
                                eCheckPayment.Amount, ret.AdditionalData, ret.AdditionalData2, eCheckPayment.ThirdParty,
                                eCheckPayment.TransactionID, DateTime.Now);

                            // As in the card flow, any non-blank text returned by the insert is
                            // reported as an insert failure and clears approved.
                            if (ccresult.Trim() != "")
                            {
                                ret.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, ccresult.Trim());
                                approved = false;
                            }
                        }
                    }
                    else
                    {
                        // "-5" with the not-approved message marks a failed start log entry. No
                        // debit was sent.
                        ret.ResultCode = "-5";
                        ret.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception exc2)
            {
                // Replaces ResultText with the full exception text and leaves WasApproved
                // unchanged.
                ret.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_ECHECK_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessECheck - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            //It is recommended that the UserFriendlyResultText should be settled before we return.
            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);

            return ret;
        }

        /// <summary>
        /// Reverses an earlier capture by sending a credit service request that names the capture's
        /// request ID and token. It logs type "TRV" entries with empty customer and account
        /// numbers. On approval it marks the UTL045 row identified by PK_UTL045 as voided.
        /// </summary>
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid)
        {
            bool approved = false;
            int transactionId = -1;
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            // The result starts with only the void error text. It is replaced once the start log
            // entry is written.
            ret.ResultText = Strings.VOID_PAYMENT_ERR;
            try
            {
                DataUtilities.WriteLog("CSIPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(),
                        System.Diagnostics.TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(transactionVoid.PortalID))
                {
                    // Start entry for the void. The returned id, not the parameter's
                    // TransactionID, is used for the "A" entry below.
                    transactionId = PaymentGatewayDA.CreateLogEntry(transactionVoid.PortalID, transactionVoid.Key,
                        "", "", "S", "TRV", transactionVoid.ThirdParty, "", transactionVoid.BrowserInfo, transactionVoid.Amount,
                        -1, "", transactionVoid.ExternalSource);

                    if (transactionId != -1)
                    {
                        ret.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        //Get configuration settings.
                        PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(transactionVoid.PortalID);
                        // connInfo is kept in a variable, unlike in the other methods, because its
                        // Id1 is read when building the request.
                        if (!connInfo.IsFilled)
                        {
                            // Exits after only the start entry, with approved still false.
                            ret.ResultText += string.Format(" : {0}", Strings.PAYMENT_GATEWAY_CONN_FAIL);
                            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);
                            return ret;
                        }

                        SoapWSDC.RequestMessage request = new SoapWSDC.RequestMessage();
                        // The void is sent as a credit service request. No authorization or
                        // capture services are switched on.
                        request.ccCreditService = new SoapWSDC.CCCreditService();
                        request.ccCreditService.run = "true";
                        request.merchantReferenceCode = connInfo.Id1; //This contains the merchant name for this account credentials
                        // The parameter's TransactionID and Token carry the earlier capture's
                        // request ID and token, which link this credit to that capture.
                        request.ccCreditService.captureRequestID = transactionVoid.TransactionID;
                        request.ccCreditService.captureRequestToken = transactionVoid.Token;

                        SoapWSDC.PurchaseTotals purchaseTotals = new SoapWSDC.PurchaseTotals();
                        purchaseTotals.currency = "USD";
                        // The credited amount comes from the parameter, formatted with the default
                        // ToString.
                        purchaseTotals.grandTotalAmount = transactionVoid.Amount.ToString();
                        request.purchaseTotals = purchaseTotals;

                        try
                        {
                            // The decision handling matches the payment methods. Only ACCEPT sets
                            // WasApproved, which is required before the UTL045 update below.
                            SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(request);

                            string decision = reply.decision;
                            switch (decision)
                            {
                                case "ACCEPT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.AdditionalData = reply.requestID;
                                    ret.AdditionalData2 = reply.requestToken;
                                    ret.WasApproved = true;
                                    break;

                                case "REJECT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                                    ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                                    ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                                    LogErroredResponse(reply);
                                    break;

                                case "ERROR":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - {1}",
                                        Strings.SERVER_ERROR, Strings.TRY_LATER);

                                    LogErroredResponse(reply);
                                    break;

                                default:
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0}",
                                        Strings.UNKNOWN_DECISION_CODE);

                                    LogErroredResponse(reply);
                                    break;
                            }
                        }
                        catch (Exception exc1)
                        {
                            // Gateway exceptions are recorded and processing continues to the
                            // lookup and the "A" log entry.
                            ret.ResultText += string.Format(" : {0}: {1}", Strings.VOID_PAYMENT_ERR, exc1.Message);
                            ret.WasApproved = false;

                            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::VoidPayment - Error: " +
                                exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }

                        //At this point kukunin na yung Response Description
                        bool resultFlag = LookupResponseDescription(transactionVoid.ThirdParty, transactionVoid.PortalID, ref ret);
                        // A failed lookup with a non-success code replaces ResultText entirely, as
                        // in the card flow.
                        if (!resultFlag)
                        {
                            //Response Description lookup failed. Decide on ResultText based on ResultCode.
                            if (ret.ResultCode.Equals(RESPONSE_SUCCESS))
                            {
                                ret.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }
                            else
                            {
                                ret.ResultText = string.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE,
                                                ret.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }

                        //Finally, since transaction has succeeded up to this point, let's log the action.
                        if (PaymentGatewayDA.CreateLogEntry(transactionVoid.PortalID, transactionVoid.Key,
                                "", "", "A", "TRV", transactionVoid.ThirdParty, ret.ResultCode.ToString(),
                                "[" + transactionId.ToString() + "] " + ret.AdditionalData, transactionVoid.Amount,
                                transactionId, ret.AdditionalData, transactionVoid.ExternalSource) == -1)
                        {
                            // The "A" entry here uses the local transactionId both in its comment
                            // "[id] requestID" and as the related transaction id.
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            approved = false;
                        }
                        else
                        {
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            approved = true;
                        }

                        // Only an accepted void updates UTL045, and there is no caller flag here,
                        // unlike the inserts in the payment methods. A false return from
                        // UpdateUTL045 clears approved.
                        if (ret.WasApproved)
                        {
                            //Finally, since transaction has succeeded up to this point, let's finalize the
                            //voiding process by updating the UTL045's void description and void flag
                            string desc = string.Format("{0} [{1} {2}]", Strings.TRAN_VOIDED,
                                DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString());

                            if (!ExternalAppDA.UpdateUTL045(transactionVoid.PK_UTL045, true, desc))
                            {
                                ret.ResultText += string.Format(" : {0}", Strings.UPDATE_UTL045_FAIL);
                                approved = false;
                            }
                        }
                    }
                    else
                    {
                        ret.ResultCode = "-5";
                        // "-5" marks a failed start log entry. Nothing was sent to the gateway.
                        ret.ResultText = string.Format("{0}. {1}.", Strings.LOG_ENTRY_S_FAIL, Strings.TRAN_NOT_VOIDED);
                    }
                }
            }
            catch (Exception exc2)
            {
                // Replaces ResultText with the full exception text and leaves WasApproved as it
                // was.
                ret.ResultText = string.Format(": {0}: {1}", Strings.VOID_PAYMENT_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::VoidPayment - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            //It is recommended that the UserFriendlyResultText should be settled before we return.
            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);

            return ret;
        }

        /// <summary>
        /// Makes no data-access or gateway call. It returns a fixed result whose ResultText is the
        /// class name, with ResultCode and ResultValue "0".
        /// </summary>
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::GetAuthorizationType parameters: " +
                    "<no parameters>", System.Diagnostics.TraceEventType.Information, "Information");

            return new PaymentAuthorizationReturn()
            {
                ResultCode = "0",
                ResultValue = "0",
                ResultText = "CyberSourcePaymentAuthorization"
            };
        }

        /// <summary>
        /// Logs its arguments and returns default(PaymentAuthorizationReturn) without calling the
        /// gateway or the data-access objects.
        /// </summary>
        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate,
                              DateTime MaxDate, string TransactionCode)
        {
            StringBuilder sb = new StringBuilder();

            // Joins the arguments into "Name = value;" pairs, for example "PortalID = 5;Key =
            // k;..." with the last pair having no semicolon.
            sb.AppendFormat("PortalID = {0};", PortalID.ToString())
            .AppendFormat("Key = {0};", Key)
            .AppendFormat("MinDate = {0};", MinDate.ToString())
            .AppendFormat("MaxDate = {0};", MaxDate.ToString())
            .AppendFormat("TransactionCode = {0}", TransactionCode);

            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::FixMissingUTL045Recs parameters: " +
                    sb.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

            return default(PaymentAuthorizationReturn);
        }


        #region Recurring Payment Methods

        /// <summary>
        /// Charges a stored subscription instead of card data. It follows the card flow's logging
        /// and UTL045 steps, but it has no DecryptInfo call, no description lookup, and an empty
        /// BillTo.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
        {
            bool approved = false;
            int transactionId = -1;
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            // The result starts with the card error text. It is replaced once the start log entry
            // succeeds.
            ret.ResultText += string.Format("{0}.", Strings.PROCESS_CREDIT_CARD_ERR);
            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessCreditCard parameters: " +
                    CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                // Both data-access objects must be set before the start entry. Otherwise the
                // method ends with the initial error text.
                if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    // Start entry with status "S" and type "TRC", the same as a one-off card
                    // charge.
                    transactionId = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "S", "TRC", CreditCardPayment.ThirdParty, "",
                        CreditCardPayment.BrowserInfo, CreditCardPayment.Amount, -1, "", CreditCardPayment.ExternalSource);

                    CreditCardPayment.TransactionID = transactionId;
                    if (transactionId != -1)
                    {
                        //At this point the transaction ID is not zero hence we can continue the transaction, then kung hindi
                        //workable ay saka pa lang tin-terminate. I.e. if error occurs after assigning the transaction id.
                        ret.ResultValue = transactionId.ToString(); //Early assignment
                        ret.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        //Keep moving outside of the error handling, if configuration is not to parameters
                        if (!DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID).IsFilled)
                        {
                            // This assignment leaves ResultText holding only the
                            // connection-failure text.
                            ret.ResultText = string.Format(" : {0}", Strings.PAYMENT_GATEWAY_CONN_FAIL);
                            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);
                            return ret;
                        }
                        
                        SoapWSDC.RequestMessage requestMessage = new SoapWSDC.RequestMessage();
                        requestMessage.ccAuthService = new SoapWSDC.CCAuthService();
                        requestMessage.ccAuthService.run = "true";
                        requestMessage.ccCaptureService = new SoapWSDC.CCCaptureService();
                        requestMessage.ccCaptureService.run = "true";
                        // The reference code here is just "customer-account", with no amount.
                        requestMessage.merchantReferenceCode = CreditCardPayment.CustomerNumber + "-" +
                            CreditCardPayment.AccountNumber;


                        // BillTo is attached with none of its fields set.
                        SoapWSDC.BillTo billTo = new SoapWSDC.BillTo();
                        requestMessage.billTo = billTo;

                        SoapWSDC.PurchaseTotals purchaseTotals = new SoapWSDC.PurchaseTotals();
                        purchaseTotals.currency = "USD";
                        // The amount is formatted with two decimals here, for example 12.5 becomes
                        // "12.50".
                        purchaseTotals.grandTotalAmount = String.Format("{0:F2}", CreditCardPayment.Amount);
                        requestMessage.purchaseTotals = purchaseTotals;

                        SoapWSDC.RecurringSubscriptionInfo recurringSub = new SoapWSDC.RecurringSubscriptionInfo();
                        // RecurringID picks the stored profile that is charged. No card number or
                        // expiry is sent.
                        recurringSub.subscriptionID = CreditCardPayment.RecurringID;
                        requestMessage.recurringSubscriptionInfo = recurringSub;

                        SoapWSDC.Subscription subscription = new SoapWSDC.Subscription();
                        // The subscription is marked as paid by credit card.
                        subscription.paymentMethod = "credit card";
                        requestMessage.subscription = subscription;

                        try
                        {
                            // The reply is mapped the same way as a one-off charge. ACCEPT stores
                            // requestID and requestToken for the log entry and the UTL045 insert.
                            SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(requestMessage);

                            string decision = reply.decision;
                            switch (decision)
                            {
                                case "ACCEPT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.AdditionalData = reply.requestID;
                                    ret.AdditionalData2 = reply.requestToken;
                                    ret.WasApproved = true;
                                    break;

                                case "REJECT":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                                    ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                                    ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                                    LogErroredResponse(reply);
                                    break;

                                case "ERROR":
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0} - {1}",
                                        Strings.SERVER_ERROR, Strings.TRY_LATER);

                                    LogErroredResponse(reply);
                                    break;

                                default:
                                    ret.ResultCode = reply.reasonCode;
                                    ret.ResultText += string.Format(" : {0}",
                                        Strings.UNKNOWN_DECISION_CODE);

                                    LogErroredResponse(reply);
                                    break;
                            }
                        }
                        catch (Exception exc1)
                        {
                            // Gateway exceptions are recorded here and processing continues to the
                            // "A" log entry.
                            ret.ResultText += string.Format(" : {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc1.Message);
                            ret.WasApproved = false;

                            DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessRecurringCreditCard - Error: " +
                                exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }

                        // Without a description lookup, only the success code adds text. Other
                        // codes leave ResultText as the branches above set it.
                        if (ret.ResultCode.Equals(RESPONSE_SUCCESS))
                        {
                            ret.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                        }
                        

                        //Finally, since transaction has succeeded up to this point, let's log the action.
                        if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber,
                                "A", "TRC", CreditCardPayment.ThirdParty, ret.ResultCode.ToString(), "[" +
                                CreditCardPayment.TransactionID + "] " + ret.AdditionalData, CreditCardPayment.Amount,
                                CreditCardPayment.TransactionID, ret.AdditionalData, CreditCardPayment.ExternalSource) == -1)
                        {
                            // A failed "A" entry clears approved, which shapes the user-facing
                            // text at the end.
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            approved = false;
                        }
                        else
                        {
                            ret.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            approved = true;
                        }

                        // The UTL045 insert is gated on gateway approval and the caller's
                        // InsertUTL045 flag.
                        if (ret.WasApproved && CreditCardPayment.InsertUTL045)
                        {
                            string ccresult = ExternalAppDA.InsertUTL045(CreditCardPayment.PortalID, CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, CreditCardPayment.TransactionCode,
                                CreditCardPayment.Amount, ret.AdditionalData, ret.AdditionalData2, CreditCardPayment.ThirdParty,
                                CreditCardPayment.TransactionID, DateTime.Now);

                            // Non-blank text returned by the insert is reported as a failure and
                            // clears approved.
                            if (ccresult.Trim() != "")
                            {
                                ret.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, ccresult.Trim());
                                approved = false;
                            }
                        }
                    }
                    else
                    {
                        // "-5" marks a failed start log entry, with no gateway call.
                        ret.ResultCode = "-5";
                        ret.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception exc2)
            {
                // The outer catch replaces ResultText with the full exception text.
                ret.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::ProcessRecurringCreditCard - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            //It is recommended that the UserFriendlyResultText should be settled before we return.
            ret.UserFriendlyResultText = BuildUserFriendlyResultText(ret.WasApproved, approved);

            return ret;
        }

        /// <summary>
        /// Stores the card with the gateway as an on-demand subscription, without charging it. It
        /// writes no log entries and needs neither data-access object. On ACCEPT, the new
        /// subscription ID is returned in AdditionalData.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {

            PaymentAuthorizationReturn ret = InitializeReturnValue();
            // UserFriendlyResultText stays empty unless the configuration check fails.
            ret.UserFriendlyResultText = string.Empty;

            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCCRecurringToken parameters: " +
                    CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                //Keep moving outside of the error handling, if configuration is not to parameters
                if (!DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID).IsFilled)
                {
                    ret.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                    // This overload receives TokenOperation.Create in place of the bookkeeping
                    // flag, which is passed as false.
                    ret.UserFriendlyResultText = BuildUserFriendlyResultText(PaymentAuthorization.TokenOperation.Create, ret.WasApproved, false);
                    return ret;
                }
                
                // This request carries no auth or capture services, only subscription creation.
                SoapWSDC.RequestMessage request = new SoapWSDC.RequestMessage();

                request.paySubscriptionCreateService = new SoapWSDC.PaySubscriptionCreateService();
                request.paySubscriptionCreateService.run = "true";
                request.merchantReferenceCode = CreditCardPayment.CustomerNumber + "-" + CreditCardPayment.AccountNumber;


                SoapWSDC.RecurringSubscriptionInfo recurringSub = new SoapWSDC.RecurringSubscriptionInfo();
                // "on-demand" frequency means no charge schedule is attached to the profile.
                recurringSub.frequency = "on-demand";                
                request.recurringSubscriptionInfo = recurringSub;

                SoapWSDC.Subscription subscription = new SoapWSDC.Subscription();
                subscription.paymentMethod = "credit card";
                request.subscription = subscription;

                // Amount is set to zero on the parameter before DecryptInfo because DecryptInfo
                // builds grandTotalAmount from it, so the request carries "0".
                CreditCardPayment.Amount = 0; //Create no charge during profile creation
                request = DecryptInfo(request, CreditCardPayment);

                try
                {
                    // Card data decrypted into the request by DecryptInfo is sent here.
                    SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(request);
                    // Drops this method's reference to the request holding decrypted card data.
                    request = new SoapWSDC.RequestMessage();
                    request = null;

                    string decision = reply.decision;
                    switch (decision)
                    {
                        case "ACCEPT":
                            // On ACCEPT, the reason code and subscription ID come from
                            // paySubscriptionCreateReply rather than from the top-level reply.
                            ret.ResultCode = reply.paySubscriptionCreateReply.reasonCode;
                            ret.AdditionalData = reply.paySubscriptionCreateReply.subscriptionID;
                            ret.WasApproved = true;
                            break;

                        case "REJECT":
                            // The other branches read the top-level reasonCode and log the reply,
                            // as in the payment methods.
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                            ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                            ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                            LogErroredResponse(reply);
                            break;

                        case "ERROR":
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - {1}",
                                Strings.SERVER_ERROR, Strings.TRY_LATER);

                            LogErroredResponse(reply);
                            break;

                        default:
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0}",
                                Strings.UNKNOWN_DECISION_CODE);

                            LogErroredResponse(reply);
                            break;
                    }
                }
                catch (Exception exc1)
                {
                    // The inner failure text uses the card processing error string, while the
                    // outer catch uses the profile-creation error string.
                    ret.ResultText += string.Format(" : {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc1.Message);
                    ret.WasApproved = false;

                    DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCCRecurringToken - Error: " +
                        exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                }

            }
            catch (Exception exc2)
            {
                // Replaces ResultText with the full exception text. No log entry or UTL045 record
                // is involved.
                ret.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCCRecurringToken - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }


            return ret;
        }

        /// <summary>
        /// Replaces the card data on an existing subscription, using the same structure as
        /// CreateCCRecurringToken. On ACCEPT, the subscription ID is returned in ResultValue rather
        /// than AdditionalData.
        /// </summary>
        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            ret.UserFriendlyResultText = string.Empty;

            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::UpdateCCRecurringToken parameters: " +
                    CreditCardPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                //Keep moving outside of the error handling, if configuration is not to parameters
                if (!DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID).IsFilled)
                {
                    ret.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                    // Passes TokenOperation.Update so the user-facing text describes an update.
                    ret.UserFriendlyResultText = BuildUserFriendlyResultText(PaymentAuthorization.TokenOperation.Update, ret.WasApproved, false);
                    return ret;
                }

                SoapWSDC.RequestMessage request = new SoapWSDC.RequestMessage();

                request.paySubscriptionUpdateService = new SoapWSDC.PaySubscriptionUpdateService();
                // Only the subscription update service is switched on.
                request.paySubscriptionUpdateService.run = "true";
                request.merchantReferenceCode = CreditCardPayment.CustomerNumber + "-" + CreditCardPayment.AccountNumber;

                SoapWSDC.RecurringSubscriptionInfo recurringSub = new SoapWSDC.RecurringSubscriptionInfo();
                // Comment2 supplies the ID of the subscription being updated.
                recurringSub.subscriptionID = CreditCardPayment.Comment2;
                request.recurringSubscriptionInfo = recurringSub;

                SoapWSDC.Subscription subscription = new SoapWSDC.Subscription();
                subscription.paymentMethod = "credit card";
                request.subscription = subscription;

                // Zeroed before DecryptInfo, which copies Amount into grandTotalAmount, so the
                // update carries no charge.
                CreditCardPayment.Amount = 0; //Create no charge during profile update
                request = DecryptInfo(request, CreditCardPayment);

                try
                {
                    // Sends the updated billing and card data produced by DecryptInfo.
                    SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(request);
                    request = new SoapWSDC.RequestMessage();
                    request = null;

                    string decision = reply.decision;
                    switch (decision)
                    {
                        case "ACCEPT":
                            // The reason code and subscription ID are read from
                            // paySubscriptionUpdateReply. Callers find the ID in ResultValue for
                            // updates and in AdditionalData for creates.
                            ret.ResultCode = reply.paySubscriptionUpdateReply.reasonCode;
                            ret.ResultValue = reply.paySubscriptionUpdateReply.subscriptionID;
                            ret.WasApproved = true;
                            break;

                        case "REJECT":
                            // Non-accept replies keep the top-level reasonCode and are written to
                            // the error log.
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                            ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                            ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                            LogErroredResponse(reply);
                            break;

                        case "ERROR":
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - {1}",
                                Strings.SERVER_ERROR, Strings.TRY_LATER);

                            LogErroredResponse(reply);
                            break;

                        default:
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0}",
                                Strings.UNKNOWN_DECISION_CODE);

                            LogErroredResponse(reply);
                            break;
                    }
                }
                catch (Exception exc1)
                {
                    // Gateway failures during the update reuse the profile-creation error text and
                    // log prefix.
                    ret.ResultText += string.Format(" : {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, exc1.Message);
                    ret.WasApproved = false;

                    DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCCRecurringToken - Error: " +
                        exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                }

            }
            catch (Exception exc2)
            {
                // Replaces ResultText with the full exception text.
                ret.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCCRecurringToken - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            return ret;
        }

        /// <summary>
        /// Stores a checking account with the gateway as an on-demand subscription with a zero
        /// amount. It writes no log entries and returns the new subscription ID in AdditionalData
        /// on ACCEPT.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            PaymentAuthorizationReturn ret = InitializeReturnValue();
            ret.UserFriendlyResultText = string.Empty;

            try
            {
                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCheckRecurringToken parameters: " +
                    eCheckPayment.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

                //Keep moving outside of the error handling, if configuration is not to parameters
                if (!DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID).IsFilled)
                {
                    ret.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                    // Reports a missing configuration as a failed token creation.
                    ret.UserFriendlyResultText = BuildUserFriendlyResultText(PaymentAuthorization.TokenOperation.Create, ret.WasApproved, false);
                    return ret;
                }

                SoapWSDC.RequestMessage request = new SoapWSDC.RequestMessage();

                request.paySubscriptionCreateService = new SoapWSDC.PaySubscriptionCreateService();
                request.paySubscriptionCreateService.run = "true";
                // Reference code "customer-account", with no amount.
                request.merchantReferenceCode = eCheckPayment.CustomerNumber + "-" + eCheckPayment.AccountNumber;

                SoapWSDC.BillTo billTo = new SoapWSDC.BillTo();

                // Trims the name and writes it back onto the parameter. A null Name throws
                // NullReferenceException, which the outer catch handles.
                eCheckPayment.Name = eCheckPayment.Name.Trim();
                int idx = eCheckPayment.Name.IndexOf(' ');
                // Splits at the first space: "A B C" gives first name "A" and last name "B C". A
                // name with no space becomes the last name only.
                if (idx > 0)
                {
                    billTo.firstName = eCheckPayment.Name.Substring(0, idx).Trim();
                    billTo.lastName = eCheckPayment.Name.Substring(idx + 1).Trim();
                }
                else
                {
                    billTo.firstName = "";
                    billTo.lastName = eCheckPayment.Name;
                }

                billTo.street1 = eCheckPayment.Address;
                billTo.city = eCheckPayment.City;
                billTo.state = eCheckPayment.State;
                billTo.postalCode = eCheckPayment.ZIPCode;
                billTo.country = eCheckPayment.Country;
                billTo.email = eCheckPayment.eMail;
                billTo.driversLicenseNumber = eCheckPayment.DL;
                // The driver's license state is filled from the billing State field.
                billTo.driversLicenseState = eCheckPayment.State;
                request.billTo = billTo;

                SoapWSDC.Check check = new SoapWSDC.Check();
                check.accountNumber = eCheckPayment.CheckAccountNumber;
                check.bankTransitNumber = eCheckPayment.RoutingNumber;
                check.checkNumber = eCheckPayment.CheckNumber;
                // The account type is fixed to "C", as in ProcessECheck.
                check.accountType = "C";
                request.check = check;

                SoapWSDC.PurchaseTotals purchaseTotals = new SoapWSDC.PurchaseTotals();
                purchaseTotals.currency = "USD";
                // The amount is a literal "0.0" rather than being taken from the parameter.
                purchaseTotals.grandTotalAmount = "0.0"; //Create no charge during profile creation
                request.purchaseTotals = purchaseTotals;

                SoapWSDC.RecurringSubscriptionInfo recurringSub = new SoapWSDC.RecurringSubscriptionInfo();
                recurringSub.frequency = "on-demand";                
                request.recurringSubscriptionInfo = recurringSub;

                SoapWSDC.Subscription subscription = new SoapWSDC.Subscription();
                // "check" marks the stored payment method, in contrast to "credit card" in the
                // card token methods.
                subscription.paymentMethod = "check";
                request.subscription = subscription;

                try
                {
                    SoapWSDC.ReplyMessage reply = SoapClient.RunTransaction(request);

                    string decision = reply.decision;
                    switch (decision)
                    {
                        case "ACCEPT":
                            // On ACCEPT, the reason code and subscription ID come from
                            // paySubscriptionCreateReply.
                            ret.ResultCode = reply.paySubscriptionCreateReply.reasonCode;
                            ret.AdditionalData = reply.paySubscriptionCreateReply.subscriptionID;
                            ret.WasApproved = true;
                            break;

                        case "REJECT":
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - ", Strings.SERVER_REJECT);
                            ret.ResultText += string.Format(" {0} {1},", Strings.ERROR_FIELDS_MISSING, FormatArray(reply.missingField));
                            ret.ResultText += string.Format(" {0} {1}", Strings.ERROR_FIELDS_INVALID, FormatArray(reply.invalidField));

                            LogErroredResponse(reply);
                            break;

                        case "ERROR":
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0} - {1}",
                                Strings.SERVER_ERROR, Strings.TRY_LATER);

                            LogErroredResponse(reply);
                            break;

                        default:
                            ret.ResultCode = reply.reasonCode;
                            ret.ResultText += string.Format(" : {0}",
                                Strings.UNKNOWN_DECISION_CODE);

                            LogErroredResponse(reply);
                            break;
                    }
                }
                catch (Exception exc1)
                {
                    // Gateway failures here are reported with the card processing error text.
                    ret.ResultText += string.Format(" : {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, exc1.Message);
                    ret.WasApproved = false;

                    DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCheckRecurringToken - Error: " +
                                    exc1.Message, System.Diagnostics.TraceEventType.Error, "Error");
                }
            }
            catch (Exception exc2)
            {
                // Replaces ResultText with the full exception text, using the profile-creation
                // error string.
                ret.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, exc2.ToString());

                DataUtilities.WriteLog("CyberSourcePaymentAuthorization::CreateCheckRecurringToken - Error: " +
                    exc2.Message, System.Diagnostics.TraceEventType.Error, "Error");
            }
            finally
            {

            }

            return ret;
        }

        public override PaymentAuthorizationReturn RefundPayment()
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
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

        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            throw new NotImplementedException();
        }

        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            throw new NotImplementedException();
        }

        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds purchaseTotals, billTo and card to the request it is given and returns that same
        /// instance. Empty parameter fields become null. The cardholder name, card number and
        /// expiry are decrypted with the parameter's PortalID, Key and ExternalSource.
        /// </summary>
        private SoapWSDC.RequestMessage DecryptInfo(SoapWSDC.RequestMessage request, CreditCardPaymentParameter CreditCardPayment)
        {
            SoapWSDC.RequestMessage requestMessage = request;

            //Put PurchaseTotals
            SoapWSDC.PurchaseTotals purchaseTotals = new SoapWSDC.PurchaseTotals();
            purchaseTotals.currency = "USD";
            // grandTotalAmount comes from Amount's default ToString, which is why the token
            // methods zero Amount before calling this.
            purchaseTotals.grandTotalAmount = CreditCardPayment.Amount.ToString();
            request.purchaseTotals = purchaseTotals;

            //Put BillTo
            SoapWSDC.BillTo billTo = new SoapWSDC.BillTo();
            // IsNullOrEmpty turns blank address and contact fields into null rather than empty
            // strings.
            billTo.street1 = String.IsNullOrEmpty(CreditCardPayment.Address) ? null : CreditCardPayment.Address;
            billTo.city = String.IsNullOrEmpty(CreditCardPayment.City) ? null : CreditCardPayment.City;
            billTo.state = String.IsNullOrEmpty(CreditCardPayment.State) ? null : CreditCardPayment.State;
            billTo.postalCode = String.IsNullOrEmpty(CreditCardPayment.ZIPCode) ? null : CreditCardPayment.ZIPCode;
            billTo.country = String.IsNullOrEmpty(CreditCardPayment.Country) ? null : CreditCardPayment.Country;
            billTo.email = String.IsNullOrEmpty(CreditCardPayment.eMail) ? null : CreditCardPayment.eMail;
            // customerID is only set when both numbers are present, for example "C1-A2". If either
            // is missing it is null.
            if (String.IsNullOrEmpty(CreditCardPayment.CustomerNumber) || String.IsNullOrEmpty(CreditCardPayment.AccountNumber))
                billTo.customerID = null;
            else
                billTo.customerID = CreditCardPayment.CustomerNumber + "-" + CreditCardPayment.AccountNumber;

            // The cardholder name is stored encrypted on the parameter and is decrypted here
            // before being split.
            string temp = DecryptString(CreditCardPayment.CardHolderName, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
            if (String.IsNullOrEmpty(temp))
            {
                // A null or empty decrypted name leaves both name fields null.
                billTo.firstName = null;
                billTo.lastName = null;
            }
            else
            {
                // Splits at the first space without trimming first, so "A B C" gives "A" and "B
                // C". A leading space gives index 0, which falls to the branch that puts the whole
                // text in lastName.
                int idx = temp.IndexOf(' ');
                if (idx > 0)
                {
                    billTo.firstName = temp.Substring(0, idx).Trim();
                    billTo.lastName = temp.Substring(idx + 1).Trim();
                }
                else
                {
                    billTo.firstName = null;
                    billTo.lastName = temp;
                }
            }                        
            // Drops the reference to the decrypted name before the same variable is reused.
            temp = string.Empty;
            temp = null;
            request.billTo = billTo;
            billTo = new SoapWSDC.BillTo();
            billTo = null;

            //Put Card info
            SoapWSDC.Card card = new SoapWSDC.Card();
            // A blank card type is sent as null. Otherwise GetCardType maps known keys and passes
            // others through.
            if (String.IsNullOrEmpty(CreditCardPayment.CardType))
                card.cardType = null;
            else
                card.cardType = GetCardType(CreditCardPayment.CardType);


            // The card number is decrypted only when an encrypted value is present. Otherwise
            // accountNumber stays null.
            if (String.IsNullOrEmpty(CreditCardPayment.CreditCardNumber))
                card.accountNumber = null;
            else
                card.accountNumber = DecryptString(CreditCardPayment.CreditCardNumber, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);

            temp = string.Empty;
            temp = null;

            // A blank expiry leaves both expiry fields null.
            if (String.IsNullOrEmpty(CreditCardPayment.ExpiryDate))
            {
                card.expirationMonth = null;
                card.expirationYear = null;
            }
            else
            {
                // The decrypted expiry is read as four characters, month then two-digit year.
                // "0927" gives month "09" and year "2027". A value shorter than four characters
                // makes Substring throw ArgumentOutOfRangeException, which the calling method's
                // outer catch handles.
                temp = DecryptString(CreditCardPayment.ExpiryDate, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                card.expirationMonth = temp.Substring(0, 2);
                // The century is fixed by putting "20" in front of the two-digit year.
                card.expirationYear = "20" + temp.Substring(2, 2);
                temp = string.Empty;
                temp = null;
            }
            // The card is attached last, after billTo, so one call fills every payment section of
            // the request.
            request.card = card;
            card = new SoapWSDC.Card();
            card = null;

            // requestMessage refers to the same object as request, so the returned message holds
            // every section set above.
            return requestMessage;
        }

        #endregion
    }
}
