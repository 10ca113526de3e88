/*
 * Implements payment authorization for the HAM source, where voiding and handling the processor's
 * posted-back result carry the logic. ProcessReturn first checks the caller's portal key. It then
 * sets up the payment-gateway and external-app data access and fills in customer, account, flag
 * and transaction-code values from the stored parameter table. Next it reads the status and
 * transaction ID the processor returned and turns them into a result code, a response description
 * and an approval flag. It writes a gateway log entry and, for approved payments with InsertUTL045
 * set, inserts the UTL045 record. VoidPayment never contacts the processor and returns a fixed
 * not-supported code with the original transaction ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway
{
    public class HAMPaymentAuthorization : PaymentAuthorization
    {
        /// <summary>
        /// Result code that marks a void as not performed; the failure codes ProcessReturn sets
        /// itself, -1 and -999, are negative as well.
        /// </summary>
        private const string RESPONSE_VOID_NOT_SUPPORTED = "-900";

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        //  Void is not supported by Hamer; the void has to be done manually
        //  on the processor's site.  The original transaction ID is returned.
        //************************************************************************
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid)
        {
            DataUtilities.WriteLog("HAMPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
            PaymentAuthorizationReturn pay = InitializeReturnValue();

            pay.UserFriendlyResultText = "Void is not supported by Hamer." + Environment.NewLine + "Please go to Hamer web site and void it manually.";
            pay.ResultCode = RESPONSE_VOID_NOT_SUPPORTED;
            pay.ResultText = "Void is not supported";
            // The amount is echoed with two decimals in current-culture format, e.g. 12.5 becomes
            // "12.50", and the original transaction ID goes into AdditionalData, the same field
            // ProcessReturn fills with the processor's transaction ID.
            pay.ResultValue = transactionVoid.Amount.ToString("F2");
            pay.AdditionalData = transactionVoid.TransactionID;
            // WasApproved is true even though nothing was voided, so the -900 ResultCode is the
            // field that shows the void did not take place.
            pay.WasApproved = true;

            return pay;
        }

        //************************************************************************
        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn RefundPayment()
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn GetAuthorizationCode()
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, String Key, DateTime MinDate, DateTime MaxDate, String TransactionCode)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn UpdateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn DeleteCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn GetTransactionStatus(Int32 portalId, String origTransactionId)
        {
            throw new NotImplementedException();
        }

        // ************************************************************
        //  Verifies the key, reads the values returned by the
        //  processor, logs the transaction and, when approved,
        //  optionally inserts the UTL045 record.  The result is
        //  returned to the calling component.
        //
        //  Pertinent input parameters are:
        //    input.Key         - used to verify the caller.
        //    input.PortalID    - used to verify the caller.
        //    input.AuthorizationValues - values returned by the processor.
        //
        //    Return          - Returned to the calling program.
        //  ************************************************************
        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - Start: ",
                System.Diagnostics.TraceEventType.Information, "Information");
            // Starts from the base-class default result; the later steps overwrite or append to
            // its fields rather than building a new one.
            PaymentAuthorizationReturn pay = InitializeReturnValue();

            //*******************************
            //  Verify the information
            //*******************************
            if (DataUtilities.IsValidKey(input.PortalID, input.Key))
            {
                // A valid PortalID/Key pair sets ResultCode to "0", which is the gate the
                // processing block below tests; with an invalid pair it becomes "-1" and nothing
                // further runs.
                pay.ResultCode = "0";
            }
            else
            {
                // An invalid key returns -1 with "Invalid Key" in ResultValue rather than
                // ResultText, and the whole request, including every processor-posted pair, is
                // written to the error log.
                pay.ResultCode = "-1";
                pay.ResultValue = "Invalid Key";

                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("Account: {0}", input.Account));
                sb.AppendLine(string.Format("Amount: {0}", input.Amount));
                sb.AppendLine(string.Format("Customer: {0}", input.Customer));
                sb.AppendLine(string.Format("InsertUTL045: {0}", input.InsertUTL045));
                sb.AppendLine(string.Format("Key: {0}", input.Key));
                sb.AppendLine(string.Format("PortalID: {0}", input.PortalID));
                sb.AppendLine(string.Format("TransactionCode: {0}", input.TransactionCode));
                sb.AppendLine(string.Format("TransactionID: {0}", input.TransactionID));
                sb.AppendLine("---------------------");

                // Enumerating AuthorizationValues requires it to be non-null; a null collection
                // makes the foreach throw.
                foreach (PaymentParameterList item in input.AuthorizationValues)
                {
                    PaymentParameterList p = item;
                    sb.AppendLine(string.Format("Key: {0}    Value: {1}", p.Key, p.Value));
                }
                sb.AppendLine("---------------------");

                DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - Invalid Key" + sb.ToString(),
                    System.Diagnostics.TraceEventType.Error, "Error");
            }

            //*******************************
            //  Process the record
            //*******************************
            if (pay.ResultCode == "0")
            {
                // Both data-access objects must be ready before anything is read or written.
                // Because && stops at the first false, SetExternalAppDA is not called when
                // SetPaymentGatewayDA fails, and in either case pay is returned holding only the
                // key-check fields.
                if (SetPaymentGatewayDA() && SetExternalAppDA(input.PortalID))
                {
                    // ll_return holds the processor status, and an empty value means none was
                    // posted. ls_transid and ls_authcode both come from the same txnid value.
                    // ls_source "HAM" tags the response lookup, the log entry and the UTL045
                    // insert.
                    String ll_return = string.Empty,
                           ls_transid = string.Empty,
                           ls_authcode = string.Empty,
                           ls_source = "HAM",
                           ls_browserInfo = string.Empty,
                           ls_userId = string.Empty;
                    Boolean lb_retrieveResult = true;

                    //*******************************
                    //  Retrieve any parameters that
                    //  may have not been passed into
                    //  the webservice
                    //*******************************
                    List<PaymentParameterList> list = DataUtilities.RetrieveParameters(input.PortalID, input.Key, input.ExternalSource, input.UniqueId);

                    // Stored values are used only when more than five rows come back. With five or
                    // fewer, lb_retrieveResult turns false, an error is logged, and the
                    // processor's values are never read.
                    if (list.Count > 5)
                    {
                        foreach (PaymentParameterList item in list)
                        {
                            PaymentParameterList p = item;
                            // Stored values overwrite what the caller passed in, unknown keys are
                            // ignored, and for a repeated key the last row wins. Boolean.Parse
                            // accepts only "true"/"false" in any case, with surrounding whitespace
                            // allowed. A FormatException from it is raised outside the try below
                            // and so propagates out of ProcessReturn.
                            switch (p.Key)
                            {
                                case "C_CUSTOMER": input.Customer = p.Value; break;
                                case "C_ACCOUNT": input.Account = p.Value; break;
                                case "C_BROWSERINFO": ls_browserInfo = p.Value; break;
                                case "C_USERID": ls_userId = p.Value; break;
                                case "L_INSERTUTL045": input.InsertUTL045 = Boolean.Parse(p.Value); break;
                                case "C_TRANSCODE": input.TransactionCode = p.Value; break;
                            }
                        }
                    }
                    else
                    {
                        lb_retrieveResult = false;
                        DataUtilities.WriteLog(string.Format("HAMPaymentAuthorization::ProcessReturn.  No values found in Parameters table: {0} {1} {2} {3}", input.PortalID, input.Key, input.ExternalSource, input.UniqueId), 
                            System.Diagnostics.TraceEventType.Error, "Error");
                    }

                    //***************************
                    //  Read the values returned
                    //  by the processor
                    //***************************
                    if (lb_retrieveResult)
                    {
                        foreach (PaymentParameterList item in input.AuthorizationValues)
                        {
                            PaymentParameterList p = item;
                            // A csts of "Approved" maps to "0", and any other status is kept
                            // verbatim as the result code, e.g. "Declined" becomes ResultCode
                            // "Declined". txnid fills both the transaction ID and the auth code. A
                            // posted transcode is read after the stored C_TRANSCODE, so it takes
                            // precedence.
                            switch (p.Key)
                            {
                                case "csts":
                                    if (p.Value == "Approved") { ll_return = "0"; }
                                    else { ll_return = p.Value; } break;
                                case "txnid": ls_transid = p.Value; ls_authcode = p.Value; break;
                                case "transcode": input.TransactionCode = p.Value; break;
                            }
                        }

                        try
                        {
                            //***************************
                            //  Parse through the results
                            //  of the attempt.
                            //***************************
                            if (ll_return != string.Empty)
                            {
                                pay.ResultCode = ll_return;
                                pay.AdditionalData = ls_transid;
                                pay.AuthCode = ls_authcode;
                            }
                            else
                            {
                                pay.ResultCode = "-999";
                            }

                            //*******************************
                            //  Retrieve the result
                            //  message from the table.
                            //*******************************
                            bool looked = LookupResponseDescription(ls_source, input.PortalID, ref pay);
                            // LookupResponseDescription receives pay by ref and reports whether a
                            // description was found for this source, portal and code. When it was
                            // not, fallback text is appended to the existing ResultText: a
                            // completion note for "0", and otherwise a can't-locate message naming
                            // the code.
                            if (!looked)
                            {
                                if (pay.ResultCode.Equals("0"))
                                {
                                    pay.ResultText = pay.ResultText + string.Format(" : {0}", Strings.TRAN_COMPLETED);
                                }
                                else
                                {
                                    pay.ResultText = pay.ResultText + string.Format("{0} '{1}'. {2}.",
                                        Strings.CANT_LOCATE_RESP_CODE, pay.ResultCode, Strings.CONTACT_SUPPORT);
                                }
                            }

                            //*******************************
                            //  Set the approval flag
                            //*******************************
                            if (pay.ResultCode.Equals("0"))
                            {
                                // Approval depends only on ResultCode being exactly "0".
                                // "Approved" becomes "0" and gives true, while "-999" or any
                                // status other than Approved gives false.
                                pay.WasApproved = true;
                            }
                            else
                            {
                                pay.WasApproved = false;
                            }

                            // ************************************************************
                            //  Log this to the payment gateway log with the original
                            //  TransID and the ID returned by the processor.
                            // ************************************************************
                            int i = PaymentGatewayDA.CreateLogEntry(
                                input.PortalID, input.Key, input.Customer, input.Account,
                                "A", "TRC", ls_source,
                                pay.ResultCode.ToString(), "[" + input.TransactionID + "] " + pay.AdditionalData,
                                input.Amount, input.TransactionID, pay.AdditionalData, input.ExternalSource
                                );

                            // The log entry pairs the caller's TransactionID with the processor's,
                            // written as "[caller id] processor id", e.g. "[1001] 5550". A return
                            // of -1 counts as failure and any other value as success. Either
                            // outcome is appended to ResultText and leaves the approval flag
                            // unchanged.
                            if (i == -1)
                            {
                                pay.ResultText = pay.ResultText + string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            }
                            else
                            {
                                pay.ResultText = pay.ResultText + string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            }

                            //*******************************
                            //  Auto-insert TRC
                            //*******************************
                            if (pay.WasApproved && input.InsertUTL045)
                            {
                                // The insert runs only for an approved payment with InsertUTL045
                                // set, a flag that may have come from the stored L_INSERTUTL045
                                // row. If no transaction code came from the caller, the stored
                                // parameters or the processor, the portal's VIS payment code is
                                // used. If that is empty too, an error is logged and the insert
                                // still goes ahead with the blank code.
                                if (string.IsNullOrEmpty(input.TransactionCode))
                                {
                                    DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - Blank Transcode", System.Diagnostics.TraceEventType.Information, "Information");
                                    string visTransCode = DataUtilities.GetPaymentCode("VIS", input.PortalID);
                                    if (!String.IsNullOrEmpty(visTransCode))
                                    {
                                        DataUtilities.WriteLog(string.Format("HAMPaymentAuthorization::ProcessReturn - Found transcode for VIS: {0}", visTransCode), System.Diagnostics.TraceEventType.Information, "Information");
                                        input.TransactionCode = visTransCode;
                                    }
                                    else { DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - Unable to find transcode for 'VIS' using GetPaymentCode", System.Diagnostics.TraceEventType.Error, "Error"); }
                                }

                                // ExternalSource and ParameterId are set on the shared
                                // ExternalAppDA object just before InsertUTL045 is called,
                                // alongside the explicit arguments.
                                ExternalAppDA.ExternalSource = input.ExternalSource;
                                ExternalAppDA.ParameterId = input.UniqueId;
                                // Both the processor's transaction ID (AdditionalData) and the
                                // caller's TransactionID are passed, stamped with the local time
                                // of this call.
                                String ls_results = ExternalAppDA.InsertUTL045(
                                    input.PortalID, input.Key, input.Customer, input.Account,
                                    input.TransactionCode, input.Amount, pay.AdditionalData,
                                    "", ls_source, input.TransactionID, DateTime.Now
                                    );
                                // A non-blank trimmed result is treated as an error message and
                                // appended to ResultText; the approval flag already set stays
                                // unchanged.
                                if (ls_results.Trim() != "")
                                {
                                    pay.ResultText = pay.ResultText + string.Format(" : {0} - {1}",
                                        Strings.INSERT_UTL045_FAIL, ls_results.Trim());
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // An exception from any step in the try replaces ResultText outright,
                            // dropping the text appended so far. ResultCode and WasApproved keep
                            // whatever values were set before the failure.
                            pay.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
                            DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
                        }
                    }
                }
            }

            DataUtilities.WriteLog("HAMPaymentAuthorization::ProcessReturn - End: ", System.Diagnostics.TraceEventType.Information, "Information");
            return pay;
        }
    }
}
