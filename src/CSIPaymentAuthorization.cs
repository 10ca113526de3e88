/*
 * Sends payment requests to the ProcessingGateway web client as hand-built XML strings and turns
 * each reply into a PaymentAuthorizationReturn. Card, e-check and recurring card payments follow
 * one order. First, SetPaymentGatewayDA and SetExternalAppDA must both succeed. Next, an "S" log
 * entry is written and its ID becomes the transaction ID, and then the gateway is called. The
 * reply is wrapped and read into a DataSet, and a response code starting with "Y" is normalized to
 * "0" and approval. Last, an "A" log entry records the outcome, and an approved payment may add a
 * UTL045 record. Voids, fees, token creation and gateway-redirect returns reuse parts of this
 * path.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using Advanced.WebService.PaymentGateway.CSIProcessingGateway;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// Gateway-specific subclass of PaymentAuthorization. The PaymentGatewayDA and ExternalAppDA
    /// objects it relies on are inherited and are only usable after SetPaymentGatewayDA and
    /// SetExternalAppDA have returned true, which is why every data-touching method checks both
    /// first. The payment, fee, void, token-creation and return methods catch exceptions and report
    /// them through ResultText instead of throwing.
    /// </summary>
    public class CSIPaymentAuthorization : PaymentAuthorization
    {
       #region Constants
        #endregion
        #region Member Variables
        /// <summary>
        /// Lookup from the card type codes callers pass in to the values the gateway expects in
        /// CARDTYPE. It is static, so all instances share one map. It is filled once in the static
        /// constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, string> CardTypes;
        #endregion
        #region Constructor
        /// <summary>
        /// Runs once, before the first use of the class, so CardTypes is complete before any
        /// ProcessFee call reaches GetCardType. Adding a key twice here would make Dictionary.Add
        /// throw, and the type would then fail to initialize.
        /// </summary>
        static CSIPaymentAuthorization()
        {
            CardTypes = new Dictionary<string, string>();
            CardTypes.Add("AMX", "3");
            CardTypes.Add("DIS", "6");
            CardTypes.Add("MC", "5");
            CardTypes.Add("VIS", "4");
            // "CHQ" is kept as a key so it maps to an empty CARDTYPE element instead of falling
            // through and being sent as the literal text "CHQ".
            CardTypes.Add("CHQ", "");
        }
        /// <summary>
        /// Translates a caller's card type code for the fee request. Known keys are replaced, so
        /// "VIS" becomes "4" and "CHQ" becomes "". Any other value is returned unchanged, so "XYZ"
        /// stays "XYZ". Matching is case-sensitive because the dictionary uses the default
        /// comparer, so "vis" passes through untouched. A null argument makes ContainsKey throw
        /// ArgumentNullException, which ProcessFee's catch turns into an error result.
        /// </summary>
        private static string GetCardType(string cardType)
        {
            string result = null;
            if (CardTypes.ContainsKey(cardType))
            {
                result = CardTypes[cardType];
            }
            else
            {
                result = cardType;
            }
            return result;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Asks the gateway for the fee on an amount without charging anything, so no "S" entry is
        /// written, only one "A" log entry tagged "FEE". The fee comes back in ResultValue and
        /// approval in WasApproved. ResultText starts empty and is built by appending, so the text
        /// in the result reads as a chain of " : " fragments in the order the steps ran.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            bool IsDatabaseLoggingSuccess = false;
            ProcessingGateway processingGateway = null;
            XmlDocument XmlCalculate = null;
            StringReader StrRdr = null;
            DataSet dataSet = null;
            StringBuilder sbCalculateFee = null;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            returnValue.ResultCode = "-1";
            returnValue.ResultText = string.Empty;

            try
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessFee parameters: " + PaymentFee.ToString(), TraceEventType.Information, "Information");

                // When either data-access setup fails, the whole body is skipped and the method
                // returns the initial "-1" code with no gateway call and no log entry.
                if (SetPaymentGatewayDA() && SetExternalAppDA(PaymentFee.PortalID))
                {
                    PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(
                        PaymentFee.PortalID);

                    // The request carries a single line item whose ITEMAMOUNT equals the total
                    // AMOUNT, and the customer payment type is always 1. Amount is appended with
                    // the default double formatting of the current culture, so 25 is sent as "25"
                    // and 25.5 as "25.5".
                    sbCalculateFee = new StringBuilder();
                    sbCalculateFee.Append(@"<FEE>");
                    sbCalculateFee.Append(@"<CLIENTKEY>" + connInfo.Id1 + "</CLIENTKEY>");
                    sbCalculateFee.Append(@"<PAYMENTMETHOD>" + PaymentFee.PaymentMethod + "</PAYMENTMETHOD>");
                    sbCalculateFee.Append(@"<CARDTYPE>" + GetCardType(PaymentFee.CardType) + "</CARDTYPE>");
                    sbCalculateFee.Append(@"<COLLECTIONMODE>" + PaymentFee.CollectionMode + "</COLLECTIONMODE>");
                    sbCalculateFee.Append(@"<AMOUNT>" + PaymentFee.Amount + "</AMOUNT>");
                    sbCalculateFee.Append(@"<LINEITEM>");
                    sbCalculateFee.Append(@"<CUSTOMERPAYMENTTYPEID>1</CUSTOMERPAYMENTTYPEID>");
                    sbCalculateFee.Append(@"<ITEMAMOUNT>" + PaymentFee.Amount + "</ITEMAMOUNT>");
                    sbCalculateFee.Append(@"</LINEITEM>");
                    sbCalculateFee.Append(@"</FEE>");

                    processingGateway = new ProcessingGateway();
                    XmlCalculate = new XmlDocument();
                    // Assigning InnerXml parses the string, so any field value containing markup
                    // characters raises XmlException here, before the gateway is contacted, and
                    // the catch below reports it.
                    XmlCalculate.InnerXml = sbCalculateFee.ToString();

                    string resultXml = processingGateway.calculateFee(XmlCalculate).InnerXml;

                    // The gateway returns a node whose InnerXml holds only its child elements.
                    // Wrapping them back in a single FEE root lets DataSet.ReadXml infer one table
                    // whose first row carries the returned fields as columns. Reading a column the
                    // reply did not include makes the indexer throw, which ends in the catch.
                    StrRdr = new StringReader("<FEE>" + resultXml + "</FEE>");
                    dataSet = new DataSet();
                    dataSet.ReadXml(StrRdr);
                    returnValue.ResultValue = dataSet.Tables[0].Rows[0]["FEEAMOUNT"].ToString();
                    returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
                    dataSet = null;

                    // LookupResponseDescription receives returnValue by reference and reports
                    // through its return value whether it supplied the description. Only when it
                    // returns false is ResultText built locally. Because it can modify
                    // returnValue, the approval checks that follow use the code as it stands after
                    // this call.
                    bool IsFixed = LookupResponseDescription(PaymentFee.ThirdParty, PaymentFee.PortalID, ref returnValue);
                    if (!IsFixed)
                    {
                        // A code whose first character is "Y" is treated as approved. Any other
                        // code gets the not-found message with the raw code quoted. An empty code
                        // makes Substring(0, 1) throw ArgumentOutOfRangeException, which is caught
                        // below.
                        if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                        {
                            returnValue.ResultText = string.Format(" : {0}", Strings.TRAN_COMPLETED);
                        }
                        else
                        {
                            returnValue.ResultText = string.Format("{0} '{1}'. {2}.",
                                Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                        }
                    }
                    // Approved replies are rewritten to "0", so callers test for "0" instead of
                    // the gateway's own code. Declined replies keep the raw gateway code in
                    // ResultCode.
                    if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                    {
                        returnValue.ResultCode = "0";
                        returnValue.WasApproved = true;
                    }
                    else
                    {
                        returnValue.WasApproved = false;
                    }

                    // CreateLogEntry returns -1 on failure, and that return value drives
                    // IsDatabaseLoggingSuccess. The fee is parsed from ResultValue with
                    // double.Parse, so a reply without a numeric FEEAMOUNT throws here and the log
                    // entry is never written. The transaction ID argument is -1 and the external
                    // source is the literal "02", because no "S" entry exists for a fee.
                    if (PaymentGatewayDA.CreateLogEntry(PaymentFee.PortalID, PaymentFee.Key, PaymentFee.CustomerNumber,
                        PaymentFee.AccountNumber, "A", "FEE", PaymentFee.ThirdParty, returnValue.ResultCode.ToString(),
                        returnValue.ResultText, double.Parse(returnValue.ResultValue), -1, "", "02")
                        == -1)
                    {
                        returnValue.ResultText = returnValue.ResultText + ": CreateLogEntry Failed";
                        IsDatabaseLoggingSuccess = false;
                    }
                    else
                    {
                        returnValue.ResultText = returnValue.ResultText + ": Fee Calculated Successfully";
                        IsDatabaseLoggingSuccess = true;
                    }
                }
            }
            catch (Exception err)
            {
                // Unlike the other operations, the error text is appended to whatever ResultText
                // already held instead of replacing it. ResultCode and WasApproved keep the values
                // they had when the exception hit. An exception during logging can therefore leave
                // an approved fee with an error text.
                returnValue.ResultText = returnValue.ResultText + string.Format(": {0} : ",
                    Strings.PROCESS_FEE_ERR) + err.ToString();
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessFee - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                sbCalculateFee = null;
                processingGateway = null;
                XmlCalculate = null;
                StrRdr = null;
                dataSet = null;
            }

            // Built after the try block so it runs on success and after a caught exception alike.
            // It combines approval with whether the final database write succeeded.
            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                IsDatabaseLoggingSuccess);

            return returnValue;
        }

        /// <summary>
        /// Charges a card in full. The "S" log entry is written first, and its ID is sent to the
        /// gateway as TRANSACTIONID. The card fields are decrypted into the request, the reply is
        /// parsed, and an "A" entry and an optional UTL045 record follow. A gateway timeout is
        /// reported as pending (code "-6") instead of failed, and no "A" entry is written in that
        /// case.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessCreditCard(
            CreditCardPaymentParameter CreditCardPayment)
        {
            bool IsDatabaseLoggingSuccess = false;
            int TransID = -1;
            ProcessingGateway processingGateway = null;
            XmlDocument xmlCharge = null;
            StringReader strRdr = null;
            DataSet dataSet = null;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            returnValue.ResultCode = "-1";
            // The default text is the generic processing error, so any early exit before the "S"
            // entry succeeds leaves this message in place.
            returnValue.ResultText = Strings.PROCESS_CREDIT_CARD_ERR;

            try
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessCreditCard parameters: " + CreditCardPayment.ToString(),
                 TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    // The start entry is written before any gateway traffic, so a record exists
                    // even if the charge never returns. Its returned ID is stored back onto
                    // CreditCardPayment.TransactionID, and the XML, the "A" entry and the UTL045
                    // insert all read it from there. A return of -1 means the entry was not
                    // created.
                    TransID = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "S", "TRC",
                        CreditCardPayment.ThirdParty, "", CreditCardPayment.BrowserInfo, CreditCardPayment.Amount,
                        -1, "", CreditCardPayment.ExternalSource);
                    CreditCardPayment.TransactionID = TransID;

                    string CollectionMode = string.Empty;

                    // The collection mode comes from configuration keyed by the payment's external
                    // source, not from the caller.
                    CollectionMode = Advanced.WebService.PaymentGateway.DataProvider.Configuration.Manager.GetCollectionMode(CreditCardPayment.ExternalSource);

                    // Without a start entry there is no transaction ID to send, so the gateway is
                    // not called and the result becomes "-5".
                    if (TransID != -1)
                    {
                        returnValue.ResultValue = TransID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        // The organization ID is looked up per portal and sent as
                        // CSIORGANIZATIONUNITID.
                        int OrgID = PaymentGatewayDA.GetCSIOrganizationID(CreditCardPayment.PortalID);
                        PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(
                            CreditCardPayment.PortalID);

                        bool isTimeout = false;
                        string strReturn = string.Empty;
                        StringBuilder XmlString = new StringBuilder();
                        XmlString.Append(@"<TRANSACTION>");
                        XmlString.Append(@"<CLIENTKEY>" + connInfo.Id1 + "</CLIENTKEY>");
                        // The log ID is left-padded with zeros to 32 characters. For example, ID
                        // 1234 is sent as 28 zeros followed by "1234". IDs of -1 never reach this
                        // point because of the check above.
                        XmlString.Append(@"<TRANSACTIONID>" + CreditCardPayment.TransactionID.ToString().Trim().PadLeft(32, '0') + "</TRANSACTIONID>");
                        XmlString.Append(@"<PAYMENTMETHOD>0</PAYMENTMETHOD>");
                        XmlString.Append(@"<AUTHFORCE>2</AUTHFORCE>");
                        XmlString.Append(@"<COLLECTIONMODE>" + CollectionMode + "</COLLECTIONMODE>");
                        // PRC is sent as a single space. The reply's PRC value is what the code
                        // later reads into AdditionalData.
                        XmlString.Append(@"<PRC> </PRC>");
                        XmlString.Append(@"<AMOUNT>" + CreditCardPayment.Amount + "</AMOUNT>");
                        XmlString.Append(@"<FEEAMOUNT>" + CreditCardPayment.FeeAmount + "</FEEAMOUNT>");

                        // The cardholder name, CVV2, card number and expiry date arrive encrypted
                        // and are decrypted with the portal, key and external source of this
                        // payment. The name is run through EncodeSpecialCharacters because free
                        // text can hold XML markup characters.
                        string cardholderName = DecryptString(CreditCardPayment.CardHolderName,
                            CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                        XmlString.Append(@"<NAME>" + Utilities.EncodeSpecialCharacters(cardholderName) + "</NAME>");
                        cardholderName = string.Empty;
                        cardholderName = null;

                        XmlString.Append(@"<ADDRESS>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.Address) + "</ADDRESS>");
                        XmlString.Append(@"<ADDRESSTWO> </ADDRESSTWO>");
                        XmlString.Append(@"<CITY>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.City) + "</CITY>");
                        XmlString.Append(@"<COUNTY>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.County) + "</COUNTY>");
                        XmlString.Append(@"<STATE>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.State) + "</STATE>");
                        XmlString.Append(@"<ZIP>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.ZIPCode) + "</ZIP>");
                        XmlString.Append(@"<EMAIL>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.eMail) + "</EMAIL>");
                        XmlString.Append(@"<PHONE>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.PhoneNumber) + "</PHONE>");

                        // The CVV2, card number and expiry are placed into the XML exactly as
                        // DecryptString returns them, without EncodeSpecialCharacters.
                        string cvv2Number = DecryptString(CreditCardPayment.CVV2, CreditCardPayment.PortalID,
                            CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                        XmlString.Append(@"<CVV2>" + cvv2Number + "</CVV2>");
                        cvv2Number = string.Empty;
                        cvv2Number = null;

                        string ccNumber = DecryptString(CreditCardPayment.CreditCardNumber, CreditCardPayment.PortalID,
                            CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                        XmlString.Append(@"<CCNUMBER>" + ccNumber + "</CCNUMBER>");
                        ccNumber = string.Empty;
                        ccNumber = null;

                        string expireDate = DecryptString(CreditCardPayment.ExpiryDate, CreditCardPayment.PortalID,
                            CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                        XmlString.Append(@"<EXPDATE>" + expireDate + "</EXPDATE>");
                        expireDate = string.Empty;
                        expireDate = null;

                        XmlString.Append(@"<NOTES>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.Notes) + "</NOTES>");

                        // Payer and user IDs are the fixed value 1. The single line item links the
                        // charge to the customer number (PAYMENTID) and account number
                        // (PAYMENTID_SECONDARY) for the full amount.
                        XmlString.Append(@"<CSIORGANIZATIONUNITID>" + OrgID.ToString().Trim() + "</CSIORGANIZATIONUNITID>");
                        XmlString.Append(@"<CSIPAYERID>1</CSIPAYERID>");
                        XmlString.Append(@"<CSIUSERID>1</CSIUSERID>");
                        XmlString.Append(@"<LINEITEM>");
                        XmlString.Append(@"<PAYMENTID>" + CreditCardPayment.CustomerNumber + "</PAYMENTID>");
                        XmlString.Append(@"<PAYMENTID_SECONDARY>" + CreditCardPayment.AccountNumber + "</PAYMENTID_SECONDARY>");
                        XmlString.Append(@"<CUSTOMERPAYMENTTYPEID>1</CUSTOMERPAYMENTTYPEID>");
                        XmlString.Append(@"<ITEMAMOUNT>" + CreditCardPayment.Amount + "</ITEMAMOUNT>");
                        XmlString.Append(@"</LINEITEM>");
                        XmlString.Append(@"</TRANSACTION>");

                        processingGateway = new ProcessingGateway();
                        xmlCharge = new XmlDocument();
                        xmlCharge.InnerXml = XmlString.ToString();
                        // This inner try exists only to tell timeouts apart from other failures. A
                        // timeout sets isTimeout and continues to the pending branch, while
                        // anything else is rethrown to the outer catch.
                        try
                        {
                            strReturn = processingGateway.processTransaction(xmlCharge).InnerXml;
                        }
                        catch (System.TimeoutException timesOutex)
                        {
                            isTimeout = true;
                            DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessCreditCard - Timeout 1: " + timesOutex.Message, TraceEventType.Error, "Error");
                        }
                        catch (Exception timesOutex)
                        {
                            // Some clients report a timeout through a general exception whose
                            // message reads "The operation has timed out". The comparison trims
                            // and lowercases both sides, so only that exact English wording, in
                            // any letter case, counts as a timeout.
                            if (timesOutex.Message.Trim().ToLower() == "The operation has timed out".ToLower())
                            {
                                isTimeout = true;
                                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessCreditCard - Timeout 2: " + timesOutex.Message, TraceEventType.Error, "Error");
                            }
                            else
                            {
                                // A bare throw rethrows with the original stack trace, and the
                                // outer catch then records it in ResultText.
                                throw;
                            }
                        }

                        // On timeout the charge may or may not have gone through at the gateway.
                        // The code therefore sets "-6" with AdvancedStatus PendingExternal instead
                        // of Fail, writes no "A" entry and no UTL045 record, and leaves
                        // IsDatabaseLoggingSuccess false. ResultValue still holds the start
                        // entry's ID for later reconciliation.
                        if (isTimeout)
                        {
                            returnValue.ResultCode = "-6";
                            returnValue.AdvancedStatus = PaymentAuthorizationReturn.AdvStatus.PendingExternal;
                            returnValue.ResultText = Strings.CC_PROCESSING_TIMEOUT;
                        }
                        else
                        {
                            // The reply's children are wrapped in a TRANSACTION root so ReadXml
                            // infers one table. RESPONSECODE and PRC must both be present, or the
                            // indexer throws into the outer catch.
                            strRdr = new StringReader("<TRANSACTION>" + strReturn + "</TRANSACTION>");
                            dataSet = new DataSet();
                            dataSet.ReadXml(strRdr);
                            returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
                            // PRC from the reply is kept in AdditionalData. It is reused as the
                            // reference in the "A" log entry and the UTL045 insert, and
                            // FixMissingUTL045Recs later matches on it.
                            returnValue.AdditionalData = dataSet.Tables[0].Rows[0]["PRC"].ToString();
                            dataSet = null;

                            string tempString = returnValue.ResultCode.ToString().Trim().ToUpper().Substring(0, 8);

                            // Here the description is appended with += after the start entry's
                            // success text, so an unmatched code yields that text followed by " :
                            // " and the not-found message.
                            bool IsFixed = LookupResponseDescription(CreditCardPayment.ThirdParty,
                                CreditCardPayment.PortalID, ref returnValue);
                            if (!IsFixed)
                            {
                                if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                                {
                                    returnValue.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                                }
                                else
                                {
                                    returnValue.ResultText += string.Format(" : {0} '{1}'. {2}.",
                                        Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                                }
                            }
                            // Alongside WasApproved, AdvancedStatus is set to Success or Fail.
                            // This lets callers distinguish these outcomes from the
                            // PendingExternal timeout case.
                            if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                            {
                                returnValue.ResultCode = "0";
                                returnValue.WasApproved = true;
                                returnValue.AdvancedStatus = PaymentAuthorizationReturn.AdvStatus.Success;
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                returnValue.AdvancedStatus = PaymentAuthorizationReturn.AdvStatus.Fail;
                            }
                            // The browser-info argument of the answer entry is "[" + transaction
                            // ID + "] " + PRC. For example, ID 1234 with PRC "ABC" gives "[1234]
                            // ABC", the format FixMissingUTL045Recs splits on ']' to recover the
                            // reference when the reference column is blank. The external reference
                            // argument also carries the PRC.
                            if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "A", "TRC",
                                CreditCardPayment.ThirdParty, returnValue.ResultCode.ToString(), "["
                                + CreditCardPayment.TransactionID + "] " + returnValue.AdditionalData,
                                 CreditCardPayment.Amount, CreditCardPayment.TransactionID,
                                 returnValue.AdditionalData, CreditCardPayment.ExternalSource)
                                 == -1)
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                                IsDatabaseLoggingSuccess = false;
                            }
                            else
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                                IsDatabaseLoggingSuccess = true;
                            }

                            // A UTL045 record is only added for approved charges when the caller
                            // asked for it. ExternalSource and ParameterId are set on
                            // ExternalAppDA first, because the insert call does not take them as
                            // arguments. The record is dated with the local time of approval.
                            if (returnValue.WasApproved && CreditCardPayment.InsertUTL045)
                            {
                                ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                                ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;
                                string sUTL045 = ExternalAppDA.InsertUTL045(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.TransactionCode,
                                    CreditCardPayment.Amount,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    DateTime.Now);
                                // InsertUTL045 reports success with a blank string and failure
                                // with a message. Any non-blank text is appended to ResultText and
                                // marks the database logging as failed, even though the charge
                                // itself stays approved.
                                if (sUTL045.Trim() != "")
                                {
                                    returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, sUTL045.Trim());
                                    IsDatabaseLoggingSuccess = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // "-5" signals that the start entry could not be written. The card was
                        // never sent to the gateway.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception err)
            {
                // ResultText is replaced, not appended, and includes the full exception text.
                // ResultCode and WasApproved are left as they were when the exception hit. An
                // exception after approval therefore still returns "0" and approved.
                returnValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, err.ToString());
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessCreditCard - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                processingGateway = null;
                xmlCharge = null;
                strRdr = null;
                dataSet = null;
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                IsDatabaseLoggingSuccess);

            return returnValue;
        }

        /// <summary>
        /// Submits an electronic check through the same start-entry, gateway, answer-entry and
        /// UTL045 sequence as card payments. It has no separate timeout branch, so any gateway
        /// exception, including a timeout, ends in the catch with the generic e-check error.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            bool IsDatabaseLoggingSuccess = false;
            ProcessingGateway processingGateway = null;
            XmlDocument XmlCharge = null;
            StringReader StrRdr = null;
            DataSet dataSet = null;
            StringBuilder sbEFT = null;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            returnValue.ResultCode = "-1";

            try
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessECheck parameters: " +
                     eCheckPayment.ToString(), TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(eCheckPayment.PortalID))
                {
                    // The collection mode defaults to "1" and becomes "8" only for external
                    // sources "02" and "03". Unlike card payments, it does not consult
                    // configuration.
                    string sCollectionMode = "1";
                    if (eCheckPayment.ExternalSource == "02" || eCheckPayment.ExternalSource == "03")
                    {
                        sCollectionMode = "8";
                    }
                    // The start entry ID is written back to eCheckPayment.TransactionID, and the
                    // padded TRANSACTIONID, the answer entry and the UTL045 insert all read it
                    // there. If the ID is -1, the check is not sent.
                    int TransID = PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
                        eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, "S", "TRC",
                        eCheckPayment.ThirdParty, "", eCheckPayment.BrowserInfo, eCheckPayment.Amount, -1, "", eCheckPayment.ExternalSource);
                    eCheckPayment.TransactionID = TransID;
                    if (TransID != -1)
                    {
                        returnValue.ResultValue = TransID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        int OrgID = PaymentGatewayDA.GetCSIOrganizationID(eCheckPayment.PortalID);
                        PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(
                            eCheckPayment.PortalID);

                        sbEFT = new StringBuilder();
                        sbEFT.Append(@"<TRANSACTION>");
                        sbEFT.Append(@"<CLIENTKEY>" + connInfo.Id1 + "</CLIENTKEY>");
                        sbEFT.Append(@"<TRANSACTIONID>" + eCheckPayment.TransactionID.ToString().Trim().PadLeft(32, '0') + "</TRANSACTIONID>");
                        sbEFT.Append(@"<PAYMENTMETHOD>1</PAYMENTMETHOD>");
                        sbEFT.Append(@"<COLLECTIONMODE>" + sCollectionMode + "</COLLECTIONMODE>");
                        sbEFT.Append(@"<AMOUNT>" + eCheckPayment.Amount + "</AMOUNT>");
                        sbEFT.Append(@"<FEEAMOUNT>" + eCheckPayment.FeeAmount + "</FEEAMOUNT>");
                        sbEFT.Append(@"<NAME>" + Utilities.EncodeSpecialCharacters(eCheckPayment.Name) + "</NAME>");
                        sbEFT.Append(@"<ADDRESS>" + Utilities.EncodeSpecialCharacters(eCheckPayment.Address) + "</ADDRESS>");
                        sbEFT.Append(@"<ADDRESSTWO> </ADDRESSTWO>");
                        sbEFT.Append(@"<CITY>" + Utilities.EncodeSpecialCharacters(eCheckPayment.City) + "</CITY>");
                        sbEFT.Append(@"<COUNTY>" + Utilities.EncodeSpecialCharacters(eCheckPayment.County) + "</COUNTY>");
                        sbEFT.Append(@"<STATE>" + Utilities.EncodeSpecialCharacters(eCheckPayment.State) + "</STATE>");
                        sbEFT.Append(@"<ZIP>" + Utilities.EncodeSpecialCharacters(eCheckPayment.ZIPCode) + "</ZIP>");
                        sbEFT.Append(@"<EMAIL>" + Utilities.EncodeSpecialCharacters(eCheckPayment.eMail) + "</EMAIL>");
                        sbEFT.Append(@"<PHONE>" + Utilities.EncodeSpecialCharacters(eCheckPayment.PhoneNumber) + "</PHONE>");
                        // Bank account type, check type, routing number and account number are
                        // inserted as given, without EncodeSpecialCharacters.
                        sbEFT.Append(@"<ACCOUNTTYPE>" + eCheckPayment.AccountType + "</ACCOUNTTYPE>");
                        sbEFT.Append(@"<CHECKTYPE>" + eCheckPayment.CheckType + "</CHECKTYPE>");
                        sbEFT.Append(@"<ROUTINGNUMBER>" + eCheckPayment.RoutingNumber + "</ROUTINGNUMBER>");
                        sbEFT.Append(@"<ACCOUNTNUMBER>" + eCheckPayment.CheckAccountNumber + "</ACCOUNTNUMBER>");
                        // The effective date is always the day of the call in month/day/year form
                        // with zero-padded month and day. For example, month 3 and day 7 give
                        // "03/07/" followed by the four-digit year.
                        sbEFT.Append(@"<EFFECTIVEDATE>" + System.DateTime.Now.Date.Month.ToString().PadLeft(2, '0') +
                            "/" + System.DateTime.Now.Date.Day.ToString().PadLeft(2, '0') +
                            "/" + System.DateTime.Now.Year.ToString() + @"</EFFECTIVEDATE>");
                        sbEFT.Append(@"<NOTES>" + Utilities.EncodeSpecialCharacters(eCheckPayment.Notes) + "</NOTES>");

                        sbEFT.Append(@"<CSIORGANIZATIONUNITID>" + OrgID.ToString().Trim() + "</CSIORGANIZATIONUNITID>");
                        sbEFT.Append(@"<CSIPAYERID>1</CSIPAYERID>");
                        sbEFT.Append(@"<CSIUSERID>1</CSIUSERID>");
                        sbEFT.Append(@"<LINEITEM>");
                        sbEFT.Append(@"<PAYMENTID>" + eCheckPayment.CustomerNumber + "</PAYMENTID>");
                        sbEFT.Append(@"<PAYMENTID_SECONDARY>" + eCheckPayment.AccountNumber + "</PAYMENTID_SECONDARY>");
                        sbEFT.Append(@"<CUSTOMERPAYMENTTYPEID>1</CUSTOMERPAYMENTTYPEID>");
                        sbEFT.Append(@"<ITEMAMOUNT>" + eCheckPayment.Amount + "</ITEMAMOUNT>");
                        sbEFT.Append(@"</LINEITEM>");
                        sbEFT.Append(@"</TRANSACTION>");

                        processingGateway = new ProcessingGateway();
                        XmlCharge = new XmlDocument();
                        XmlCharge.InnerXml = sbEFT.ToString();
                        // A timeout or transport failure here is not caught separately. It
                        // propagates to the outer catch.
                        string returnXML = processingGateway.processTransaction(XmlCharge).InnerXml;

                        StrRdr = new StringReader("<TRANSACTION>" + returnXML + "</TRANSACTION>");
                        dataSet = new DataSet();
                        dataSet.ReadXml(StrRdr);
                        returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
                        returnValue.AdditionalData = dataSet.Tables[0].Rows[0]["PRC"].ToString();
                        dataSet = null;

                        string tempString = returnValue.ResultCode.Trim().ToUpper().Substring(0, 8);

                        // When the lookup does not supply a description, the not-found message is
                        // appended directly after the start entry's text without a " : "
                        // separator.
                        bool IsFixed = LookupResponseDescription(eCheckPayment.ThirdParty, eCheckPayment.PortalID,
                            ref returnValue);
                        if (!IsFixed)
                        {
                            if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }
                            else
                            {
                                returnValue.ResultText += string.Format("{0} '{1}'. {2}.",
                                    Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }
                        if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                        {
                            returnValue.ResultCode = "0";
                            returnValue.WasApproved = true;
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                        }
                        // The answer entry uses the same "[ID] PRC" browser-info format as card
                        // payments. It passes the start entry's ID as the transaction reference
                        // and the PRC as the external reference.
                        if (PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
                            eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber, "A", "TRQ",
                            eCheckPayment.ThirdParty, returnValue.ResultCode.ToString(), "[" +
                            eCheckPayment.TransactionID + "] " + returnValue.AdditionalData, eCheckPayment.Amount, eCheckPayment.TransactionID,
                            returnValue.AdditionalData, eCheckPayment.ExternalSource) == -1)
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            IsDatabaseLoggingSuccess = false;
                        }
                        else
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            IsDatabaseLoggingSuccess = true;
                        }

                        // An approved check adds a UTL045 record only when requested, with
                        // ExternalSource and ParameterId set on ExternalAppDA beforehand. A
                        // non-blank return from InsertUTL045 marks logging as failed.
                        if (returnValue.WasApproved && eCheckPayment.InsertUTL045)
                        {
                            ExternalAppDA.ExternalSource = eCheckPayment.ExternalSource;
                            ExternalAppDA.ParameterId = eCheckPayment.UniqueId;
                            string sUTL045 = ExternalAppDA.InsertUTL045(
                                eCheckPayment.PortalID,
                                eCheckPayment.Key,
                                eCheckPayment.CustomerNumber,
                                eCheckPayment.AccountNumber,
                                eCheckPayment.TransactionCode,
                                eCheckPayment.Amount,
                                returnValue.AdditionalData,
                                "",
                                eCheckPayment.ThirdParty,
                                eCheckPayment.TransactionID,
                                DateTime.Now);
                            if (sUTL045.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, sUTL045.Trim());
                                IsDatabaseLoggingSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception err)
            {
                // The exception text replaces ResultText. ResultCode and WasApproved keep whatever
                // values they had reached.
                returnValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_ECHECK_ERR, err.ToString());
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessECheck - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                processingGateway = null;
                XmlCharge = null;
                StrRdr = null;
                dataSet = null;
                sbEFT = null;
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                IsDatabaseLoggingSuccess);

            return returnValue;
        }


        /// <summary>
        /// Reverses an earlier payment. A "TRV" start entry is written, DoVoid sends the credit
        /// request and fills returnValue, and an answer entry is written. For approved voids, the
        /// UTL045 record named by PK_UTL045 is marked with a voided status and timestamp.
        /// </summary>
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid)
        {
            bool IsDatabaseLoggingSuccess = false;
            ProcessingGateway processingGateway = null;
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            returnValue.ResultCode = "-1";

            try
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(), TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(transactionVoid.PortalID))
                {
                    processingGateway = new ProcessingGateway();

                    if (!IsTransactionValid(processingGateway, transactionVoid, ref returnValue))
                    {
                        return returnValue;
                    }

                    int TransID = -1;
                    // Customer and account are blank on void entries. The original payment's
                    // TransactionID goes into the external-reference argument so the void entry
                    // points back to the payment it reverses.
                    TransID = PaymentGatewayDA.CreateLogEntry(transactionVoid.PortalID, transactionVoid.Key,
                        "", "", "S", "TRV", transactionVoid.ThirdParty, "", transactionVoid.BrowserInfo, transactionVoid.Amount, -1, transactionVoid.TransactionID, transactionVoid.ExternalSource);

                    if (TransID != -1)
                    {
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        // DoVoid sets ResultCode, ResultValue, AdditionalData, WasApproved and
                        // appends to ResultText. Any exception it throws, such as a malformed
                        // reply, reaches the catch below.
                        DoVoid(processingGateway, transactionVoid, ref returnValue);

                        // The answer entry references the new void entry's ID, not the original
                        // payment's. Its browser-info text is "[ID] " followed by the accumulated
                        // ResultText.
                        if (PaymentGatewayDA.CreateLogEntry(transactionVoid.PortalID, transactionVoid.Key,
                            "", "", "A", "TRV", transactionVoid.ThirdParty, returnValue.ResultCode.ToString(),
                            "[" + TransID.ToString() + "] " + returnValue.ResultText,
                            transactionVoid.Amount, TransID, returnValue.AdditionalData, transactionVoid.ExternalSource)
                        == -1)
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            IsDatabaseLoggingSuccess = false;
                        }
                        else
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            IsDatabaseLoggingSuccess = true;
                        }

                        // The status text combines the voided message with the short date and long
                        // time of the current culture. UpdateUTL045 returning false is reported in
                        // ResultText and marks logging as failed, while the void itself stays
                        // approved.
                        if (returnValue.WasApproved)
                        {
                            string sStatus = String.Format("{0} [{1} {2}]", Strings.TRAN_VOIDED, System.DateTime.Now.ToShortDateString(), System.DateTime.Now.ToLongTimeString());
                            if (!ExternalAppDA.UpdateUTL045(transactionVoid.PK_UTL045, true, sStatus))
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.UPDATE_UTL045_FAIL);
                                IsDatabaseLoggingSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        // "-5" means the void's start entry could not be written, so no credit
                        // request was sent.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}.", Strings.LOG_ENTRY_S_FAIL, Strings.TRAN_NOT_VOIDED);
                    }
                }
            }
            catch (Exception err)
            {
                // Unlike the payment methods, the catch here resets ResultCode to "-1". A void
                // that failed partway therefore never reports the approval code "0". WasApproved
                // is not reset.
                returnValue.ResultCode = "-1";
                returnValue.ResultText = string.Format(": {0}: {1}", Strings.VOID_PAYMENT_ERR, err.ToString());
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::VoidPayment - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                processingGateway = null;
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                IsDatabaseLoggingSuccess);

            return returnValue;
        }

        private bool IsTransactionValid(ProcessingGateway csi, TransactionVoidParameter transactionVoid, ref PaymentAuthorizationReturn returnValue)
        {
            return true;
        }

        /// <summary>
        /// Sends a CREDIT request for the original transaction and reads the reply into
        /// returnValue. It relies on the caller having set up PaymentGatewayDA. It catches nothing,
        /// so parse or gateway errors go to VoidPayment.
        /// </summary>
        private void DoVoid(ProcessingGateway csi, TransactionVoidParameter transactionVoid, ref PaymentAuthorizationReturn returnValue)
        {
            StringBuilder input = new StringBuilder()
               .AppendFormat("csi = {0};", csi)
               .AppendFormat("transactionVoid = {0};", transactionVoid.ToString())
               .AppendFormat("returnValue = {0}", returnValue);
            DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::DoVoid parameters: " + input.ToString(), TraceEventType.Information, "Information");

            int OrgID = PaymentGatewayDA.GetCSIOrganizationID(transactionVoid.PortalID);
            PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(transactionVoid.PortalID);
            // The original transaction ID is sent as PRC. The amount is formatted with two
            // decimals in the current culture, so 12.5 becomes "12.50" and 7 becomes "7.00".
            StringBuilder sb = new StringBuilder()
                .Append(@"<CREDIT>")
                .Append(@"<CLIENTKEY>" + connInfo.Id1 + "</CLIENTKEY>")
                .Append(@"<PRC>" + transactionVoid.TransactionID + "</PRC>")
                .Append(@"<AMOUNT>" + transactionVoid.Amount.ToString("F2") + "</AMOUNT>")
                .Append(@"<CSIORGANIZATIONUNITID>" + OrgID + "</CSIORGANIZATIONUNITID>")
                .Append(@"</CREDIT>");
            XmlDocument xmlString = new XmlDocument();
            XmlNode xmlCharge = null;
            xmlString.LoadXml(sb.ToString());
            // processCredit receives the document element itself rather than the XmlDocument used
            // by the payment calls.
            xmlCharge = csi.processCredit(xmlString.DocumentElement);

            // Here the reply's OuterXml is read as is, without an added root. The returned element
            // itself must therefore be the parent that ReadXml turns into a table carrying
            // AMOUNTCREDITED, RESPONSECODE and PRC.
            StringReader strRdr = new StringReader(xmlCharge.OuterXml);
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(strRdr);
            returnValue.ResultValue = dataSet.Tables[0].Rows[0]["AMOUNTCREDITED"].ToString();
            returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
            returnValue.AdditionalData = dataSet.Tables[0].Rows[0]["PRC"].ToString();
            dataSet = null;

            // The description is appended with " : " after the start entry's text when the lookup
            // does not supply one.
            if (!LookupResponseDescription(transactionVoid.ThirdParty, transactionVoid.PortalID, ref returnValue))
            {
                if (returnValue.ResultCode.ToString().StartsWith("Y"))
                {
                    returnValue.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                }
                else
                {
                    returnValue.ResultText += string.Format(" : {0} '{1}'. {2}.",
                        Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                }
            }
            // StartsWith("Y") returns false for an empty code instead of throwing, so an empty
            // RESPONSECODE is simply treated as not approved.
            if (returnValue.ResultCode.ToString().StartsWith("Y"))
            {
                returnValue.ResultCode = "0";
                returnValue.WasApproved = true;
            }
            else
            {
                returnValue.WasApproved = false;
            }
        }

        public override PaymentAuthorizationReturn RefundPayment()
        {
            DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::RefundPayment parameters: <no parameters>", TraceEventType.Information, "Information");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Answers with fixed values and no gateway or database access. It does not go through
        /// InitializeReturnValue, so fields other than code, value and text keep their constructor
        /// defaults.
        /// </summary>
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::GetAuthorizationType parameters: <no parameters>", TraceEventType.Information, "Information");
            PaymentAuthorizationReturn result = new PaymentAuthorizationReturn();
            result.ResultCode = "0";
            result.ResultValue = "0";
            result.ResultText = "CSIPaymentAuthorization";

            return result;
        }

        public override PaymentAuthorizationReturn GetAuthorizationCode()
        {
            DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::GetAuthorizationCode parameters: <no parameters>", TraceEventType.Information, "Information");
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reconciles PAY006 payment log rows against UTL045 rows for a portal and date range. Each
        /// PAY006 row with no matching UTL045 row gets one inserted using the given transaction
        /// code. The number inserted is returned in AdditionalData and the count message. There is
        /// no try/catch, so parse or data errors propagate to the caller.
        /// </summary>
        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate, DateTime MaxDate, string TransactionCode)
        {
            DataRow[] rows;
            PaymentAuthorizationReturn paReturned = InitializeReturnValue();

            int iCount = 0;

            // The key is abbreviated before logging, so the full key does not reach the log.
            StringBuilder parmInput = new StringBuilder()
                .AppendFormat("PortalID = {0};", PortalID.ToString())
                .AppendFormat("Key = {0};", DataUtilities.Abbreviate(Key))
                .AppendFormat("MinDate = {0};", MinDate.ToString())
                .AppendFormat("MaxDate = {0};", MaxDate.ToString())
                .AppendFormat("TransactionCode = {0}", TransactionCode);
            DataUtilities.WriteLog("CSIPaymentAuthorization::FixMissingUTL045Recs parameters: " + parmInput.ToString(), TraceEventType.Information, "Information");

            
            if (SetPaymentGatewayDA() && SetExternalAppDA(PortalID))
            {
                // The UTL045 window reaches two days past each end and the PAY006 window one day.
                // A PAY006 row dated near either edge can still find a UTL045 row dated a day
                // further out. For example, MinDate minus one day is matched against rows from
                // MinDate minus two days.
                DataSet dsUTL045 = ExternalAppDA.GetUTL045Recs(MinDate.AddDays(-2), MaxDate.AddDays(2));
                DataSet dsPAYUTL = PaymentGatewayDA.GetPAY006Recs(PortalID, MinDate.AddDays(-1), MaxDate.AddDays(1));

                // With no PAY006 rows, or when setup fails, the method still returns code "0" with
                // a count of zero.
                if (dsPAYUTL.Tables.Count > 0 && dsPAYUTL.Tables[0].Rows.Count > 0)
                {
                    // One PAY006Info instance is reused for every row. This only works because
                    // each field is reassigned on every pass. A new field added to the copy must
                    // also be set each time, or it would carry over from the previous row.
                    PAY006Info drPAY006 = new PAY006Info();
                    foreach (DataRow drPay in dsPAYUTL.Tables[0].Rows)
                    {
                        drPAY006.CustomerNumber = drPay["C_CUSTOMER"].ToString();
                        drPAY006.AccountNumber = drPay["C_ACCOUNT"].ToString();
                        drPAY006.Type = drPay["C_TYPE"].ToString();
                        // DateTime.Parse, Double.Parse and int.Parse use the current culture, and
                        // a null or malformed column value throws out of the method.
                        drPAY006.PaymentDate = DateTime.Parse(drPay["T_DATETIME"].ToString());
                        drPAY006.CallCode = drPay["C_CALLCODE"].ToString();
                        drPAY006.ThirdParty = drPay["C_THIRDPARTY"].ToString();
                        drPAY006.ControlCode = drPay["C_CONTROLCODE"].ToString();
                        drPAY006.Amount = Double.Parse(drPay["Y_AMOUNT"].ToString());
                        drPAY006.BrowserInfo = drPay["C_BROWSERINFO"].ToString();
                        drPAY006.PAY006PK = int.Parse(drPay["I_PAY006PK"].ToString());
                        drPAY006.PortalID = int.Parse(drPay["PortalID"].ToString());
                        drPAY006.ExternalReference = drPay["C_EXTREFERENCE"].ToString();

                        drPAY006.BrowserInfo = drPay["C_BROWSERINFO"].ToString();
                        
                        // old format was [codes] ref
                        if (drPAY006.ExternalReference.Trim() == "" && drPAY006.BrowserInfo.Trim().Length > 4)
                        {
                            string[] sElements = drPAY006.BrowserInfo.Split(']');
                            if (sElements.Length == 2)
                            {
                                drPAY006.ExternalReference = drPAY006.BrowserInfo.Split(']')[1].Trim();
                            }
                        }

                        // A UTL045 row counts as present when customer, account, external source
                        // (compared to the PAY006 third party) and reference all match and its
                        // amount has the opposite sign. A PAY006 amount of 25.5 searches for
                        // Y_AMOUNT = -25.5.
                        StringBuilder sbSearch = new StringBuilder();
                        sbSearch.Append(" C_CUSTOMER = '" + drPAY006.CustomerNumber + "'");
                        sbSearch.Append(" AND C_ACCOUNT = '" + drPAY006.AccountNumber + "'");
                        sbSearch.Append(" AND Y_AMOUNT = " + (drPAY006.Amount * -1));
                        sbSearch.Append(" AND C_EXTSOURCE = '" + drPAY006.ThirdParty + "'");
                        sbSearch.Append(" AND C_EXTREFERENCE = '" + drPAY006.ExternalReference + "'");
                        // Matching is only attempted when the UTL045 query returned exactly one
                        // table. With none, no rows are inserted.
                        if (dsUTL045.Tables.Count == 1)
                        {
                            rows = dsUTL045.Tables[0].Select(sbSearch.ToString());
                            if (rows.Length == 0)
                            {
                                // The missing record takes the PAY006 primary key as its
                                // transaction ID and the original payment time as its date, so it
                                // lines up with the payment rather than with the time of the
                                // repair.
                                string sUTL045 = ExternalAppDA.InsertUTL045(
                                            PortalID,
                                            Key,
                                            drPAY006.CustomerNumber,
                                            drPAY006.AccountNumber,
                                            TransactionCode,
                                            drPAY006.Amount,
                                            drPAY006.ExternalReference,
                                            "",
                                            drPAY006.ThirdParty,
                                            drPAY006.PAY006PK,
                                            drPAY006.PaymentDate);
                                // Only inserts that return a blank string are counted. Failures
                                // are logged and skipped, so the returned count can be lower than
                                // the number of missing rows.
                                if (sUTL045.Trim() == "")
                                    iCount = iCount + 1;
                                else
                                    DataUtilities.WriteLog(string.Format("{0} - {1}", Strings.INSERT_UTL045_FAIL, sUTL045.Trim()), TraceEventType.Error, "Error");
                                // This error entry is written for every missing row found, whether
                                // or not the insert that precedes it succeeded.
                                string errMsg = string.Format(Strings.UTL045_MISSING_RECORD_ID, drPAY006.PAY006PK.ToString());
                                DataUtilities.WriteLog(errMsg, TraceEventType.Error, "Error");
                            }                          
                        }
                    }
                }
            }

            // ResultCode is "0" in every case, including when nothing was checked. Callers must
            // read AdditionalData for the number of records added.
            paReturned.AdditionalData = iCount.ToString();
            paReturned.ResultCode = "0";
            paReturned.ResultText = string.Format(Strings.UTL045_MISSING_RECORD_COUNT, iCount.ToString());

            return paReturned;
        }

        /// <summary>
        /// Charges a stored card through a recurring token instead of card details. It writes the
        /// same start and answer entries as ProcessCreditCard. It has no timeout branch, so a
        /// gateway timeout ends in the generic catch instead of the pending "-6" result.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
        {
            bool IsDatabaseLoggingSuccess = false;
            int TransID = -1;
            ProcessingGateway processingGateway = null;
            XmlDocument xmlCharge = null;
            StringReader strRdr = null;
            DataSet dataSet = null;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            returnValue.ResultCode = "-1";
            returnValue.ResultText = Strings.PROCESS_CREDIT_CARD_ERR;

            try
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessRecurringCreditCard parameters: " + CreditCardPayment.ToString(),
                 TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    TransID = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "S", "TRC",
                        CreditCardPayment.ThirdParty, "", CreditCardPayment.BrowserInfo, CreditCardPayment.Amount,
                        -1, "", CreditCardPayment.ExternalSource);
                    CreditCardPayment.TransactionID = TransID;

                    string CollectionMode = string.Empty;

                    CollectionMode = Advanced.WebService.PaymentGateway.DataProvider.Configuration.Manager.GetCollectionMode(CreditCardPayment.ExternalSource);

                    if (TransID != -1)
                    {
                        returnValue.ResultValue = TransID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        int OrgID = PaymentGatewayDA.GetCSIOrganizationID(CreditCardPayment.PortalID);
                        PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(
                            CreditCardPayment.PortalID);

                        string strReturn = string.Empty;
                        StringBuilder XmlString = new StringBuilder();
                        XmlString.Append(@"<TRANSACTION>");
                        XmlString.Append(@"<CLIENTKEY>" + connInfo.Id1 + "</CLIENTKEY>");
                        XmlString.Append(@"<TRANSACTIONID>" + CreditCardPayment.TransactionID.ToString().Trim().PadLeft(32, '0') + "</TRANSACTIONID>");
                        XmlString.Append(@"<PAYMENTMETHOD>0</PAYMENTMETHOD>");
                        // Collection mode is always "7" on this path, whatever the external
                        // source.
                        XmlString.Append(@"<COLLECTIONMODE>7</COLLECTIONMODE>");
                        // AMOUNT and FEEAMOUNT are formatted to two decimals, so 10 is sent as
                        // "10.00". ITEMAMOUNT uses default formatting and is sent as "10".
                        XmlString.Append(@"<AMOUNT>" + string.Format("{0:F2}", CreditCardPayment.Amount) + "</AMOUNT>");
                        XmlString.Append(@"<FEEAMOUNT>" + string.Format("{0:F2}", CreditCardPayment.FeeAmount) + "</FEEAMOUNT>");

                        // RecurringID, obtained from an earlier token creation, identifies the
                        // stored card. No card data is decrypted on this path.
                        XmlString.Append(@"<TOKEN>" + CreditCardPayment.RecurringID + "</TOKEN>");

                        XmlString.Append(@"<NOTES>" + Utilities.EncodeSpecialCharacters(CreditCardPayment.Notes) + "</NOTES>");

                        XmlString.Append(@"<CSIORGANIZATIONUNITID>" + OrgID.ToString().Trim() + "</CSIORGANIZATIONUNITID>");
                        XmlString.Append(@"<CSIPAYERID>1</CSIPAYERID>");
                        XmlString.Append(@"<CSIUSERID>1</CSIUSERID>");
                        XmlString.Append(@"<LINEITEM>");
                        XmlString.Append(@"<PAYMENTID>" + CreditCardPayment.CustomerNumber + "</PAYMENTID>");
                        XmlString.Append(@"<PAYMENTID_SECONDARY>" + CreditCardPayment.AccountNumber + "</PAYMENTID_SECONDARY>");
                        XmlString.Append(@"<CUSTOMERPAYMENTTYPEID>1</CUSTOMERPAYMENTTYPEID>");
                        XmlString.Append(@"<ITEMAMOUNT>" + CreditCardPayment.Amount + "</ITEMAMOUNT>");
                        XmlString.Append(@"</LINEITEM>");
                        XmlString.Append(@"</TRANSACTION>");

                        processingGateway = new ProcessingGateway();
                        xmlCharge = new XmlDocument();
                        xmlCharge.InnerXml = XmlString.ToString();

                        string transResponse = processingGateway.processRecurringTransaction_ByToken(xmlCharge).InnerXml;
                        Console.WriteLine(transResponse);
                        strRdr = new StringReader("<TRANSACTION>" + transResponse + "</TRANSACTION>");
                        dataSet = new DataSet();
                        dataSet.ReadXml(strRdr);
                        returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
                        returnValue.AdditionalData = dataSet.Tables[0].Rows[0]["PRC"].ToString();
                        dataSet = null;

                        string tempString = returnValue.ResultCode.ToString().Trim().ToUpper().Substring(0, 8);

                        bool IsFixed = LookupResponseDescription(CreditCardPayment.ThirdParty,
                            CreditCardPayment.PortalID, ref returnValue);
                        if (!IsFixed)
                        {
                            if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }
                            else
                            {
                                returnValue.ResultText += string.Format(" : {0} '{1}'. {2}.",
                                    Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }
                        if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                        {
                            returnValue.ResultCode = "0";
                            returnValue.WasApproved = true;
                        }
                        else
                        {
                            returnValue.WasApproved = false;
                        }
                        // The answer entry follows the card payment format, "[ID] PRC" with the
                        // PRC as the external reference. A non-blank InsertUTL045 result below
                        // still marks logging as failed.
                        if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
                            CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber, "A", "TRC",
                            CreditCardPayment.ThirdParty, returnValue.ResultCode.ToString(), "["
                            + CreditCardPayment.TransactionID + "] " + returnValue.AdditionalData,
                             CreditCardPayment.Amount, CreditCardPayment.TransactionID,
                             returnValue.AdditionalData, CreditCardPayment.ExternalSource)
                             == -1)
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            IsDatabaseLoggingSuccess = false;
                        }
                        else
                        {
                            returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            IsDatabaseLoggingSuccess = true;
                        }

                        if (returnValue.WasApproved && CreditCardPayment.InsertUTL045)
                        {
                            string sUTL045 = ExternalAppDA.InsertUTL045(
                                CreditCardPayment.PortalID,
                                CreditCardPayment.Key,
                                CreditCardPayment.CustomerNumber,
                                CreditCardPayment.AccountNumber,
                                CreditCardPayment.TransactionCode,
                                CreditCardPayment.Amount,
                                returnValue.AdditionalData,
                                "",
                                CreditCardPayment.ThirdParty,
                                CreditCardPayment.TransactionID,
                                DateTime.Now);
                            if (sUTL045.Trim() != "")
                            {
                                returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, sUTL045.Trim());
                                IsDatabaseLoggingSuccess = false;
                            }
                        }
                    }
                    else
                    {
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                    }
                }
            }
            catch (Exception err)
            {
                returnValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, err.ToString());
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessRecurringCreditCard - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                processingGateway = null;
                xmlCharge = null;
                strRdr = null;
                dataSet = null;
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                IsDatabaseLoggingSuccess);

            return returnValue;
        }

        /// <summary>
        /// Registers a card with the gateway for later recurring charges. A fresh GUID is sent as
        /// TOKENID, and the gateway's TOKEN comes back in ResultValue. No payment log entries are
        /// written. The connection info is checked before the data-access setup, so a portal
        /// without gateway credentials fails without further work.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            ProcessingGateway processingGateway = null;
            XmlDocument xmlCharge = null;
            StringReader strRdr = null;
            DataSet dataSet = null;

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            // UserFriendlyResultText is cleared up front because the early-return paths below set
            // it themselves before returning.
            returnValue.UserFriendlyResultText = string.Empty;

            returnValue.ResultCode = "-1";
            returnValue.ResultText = Strings.CC_RECURRENT_PROFILE_FAILED;

            try
            {
                // Security Alert - Do Not Write ccNo or cvv to Log !!
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::CreateCCRecurringToken parameters: " + CreditCardPayment.ToString(),
                 TraceEventType.Information, "Information");

                PaymentGatewayConnectionInfo connInfo = DataProvider.DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);

                // IsFilled false means the portal has no usable gateway connection. The method
                // returns the failure text at once, with logging reported as failed.
                if (!connInfo.IsFilled)
                {
                    returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                    returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                        false);
                    return returnValue;
                }
                // Only abbreviated forms of the connection IDs are logged, so the log never holds
                // them in full.
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::CreateCCRecurrentProfile CSI info: User: "
                    + DataProvider.DataUtilities.Abbreviate(connInfo.Id4) + " Key: "
                    + DataProvider.DataUtilities.Abbreviate(connInfo.Id1) + " Password: "
                    + DataProvider.DataUtilities.Abbreviate(connInfo.Id2), TraceEventType.Information, "Information");

                if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID))
                {
                    int OrgID = PaymentGatewayDA.GetCSIOrganizationID(CreditCardPayment.PortalID);

                    // The token ID is generated here rather than by the gateway. The gateway's
                    // echo of it is read back into AuthCode.
                    Guid tokenId = Guid.NewGuid();
                    StringBuilder XmlString = new StringBuilder();
                    XmlString.Append(@"<RECURRINGTOKEN>");
                    XmlString.Append(string.Format("<CLIENTKEY>{0}</CLIENTKEY>", connInfo.Id1));
                    XmlString.Append(string.Format("<TOKENID>{0}</TOKENID>", tokenId.ToString()));
                    XmlString.Append(string.Format("<PAYMENTMETHOD>{0}</PAYMENTMETHOD>", 0));   // Credit(0), eCheck(1)
                    var ccNumber = DecryptString(CreditCardPayment.CreditCardNumber,
                        CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                    XmlString.Append(string.Format("<CCNUMBER>{0}</CCNUMBER>", ccNumber));
                    ccNumber = string.Empty;
                    ccNumber = null;
                    
                    var expireDate = DecryptString(CreditCardPayment.ExpiryDate, CreditCardPayment.PortalID,
                        CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                    XmlString.Append(string.Format("<EXPDATE>{0}</EXPDATE>", expireDate));
                    expireDate = string.Empty;
                    expireDate = null;

                    var cardholderName = DecryptString(CreditCardPayment.CardHolderName,
                        CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
                    XmlString.Append(string.Format("<NAME>{0}</NAME>", Utilities.EncodeSpecialCharacters(cardholderName)));
                    cardholderName = string.Empty;
                    cardholderName = null;
                    
                    XmlString.Append(string.Format("<ADDRESS>{0}</ADDRESS>", Utilities.EncodeSpecialCharacters(CreditCardPayment.Address)));
                    XmlString.Append(string.Format("<CITY>{0}</CITY>", Utilities.EncodeSpecialCharacters(CreditCardPayment.City)));
                    XmlString.Append(string.Format("<COUNTY>{0}</COUNTY>", Utilities.EncodeSpecialCharacters(CreditCardPayment.County)));
                    XmlString.Append(string.Format("<STATE>{0}</STATE>", Utilities.EncodeSpecialCharacters(CreditCardPayment.State)));
                    XmlString.Append(string.Format("<ZIP>{0}</ZIP>", Utilities.EncodeSpecialCharacters(CreditCardPayment.ZIPCode)));
                    XmlString.Append(string.Format("<COUNTRY>{0}</COUNTRY>", Utilities.EncodeSpecialCharacters(CreditCardPayment.Country)));
                    XmlString.Append(string.Format("<EMAIL>{0}</EMAIL>", Utilities.EncodeSpecialCharacters(CreditCardPayment.eMail)));
                    if (string.IsNullOrEmpty(CreditCardPayment.PhoneNumber))
                    {
                        DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::CreateCCRecurringToken empty phone number passed, setting to 555-555-5555", TraceEventType.Error, "Error");
                        CreditCardPayment.PhoneNumber = "555-555-5555";
                    }

                    // Dashes, parentheses and spaces are removed from the phone number before
                    // escaping. For example, "(12) 345-6789" is sent as "123456789".
                    XmlString.Append(string.Format("<PHONE>{0}</PHONE>", Utilities.EncodeSpecialCharacters(CreditCardPayment.PhoneNumber.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", ""))));

                    XmlString.Append(@"</RECURRINGTOKEN>");

                    processingGateway = new ProcessingGateway();
                    xmlCharge = new XmlDocument();
                    xmlCharge.InnerXml = XmlString.ToString();

                    string resultXML = processingGateway.recurringTransaction_TokenCreation(xmlCharge).InnerXml;
                    Console.WriteLine(resultXML);
                    strRdr = new StringReader("<RECURRINGTOKEN>" + resultXML + "</RECURRINGTOKEN>");
                    dataSet = new DataSet();
                    dataSet.ReadXml(strRdr);
                    returnValue.ResultCode = dataSet.Tables[0].Rows[0]["RESPONSECODE"].ToString();
                    // TOKEN goes into ResultValue and the echoed TOKENID into AuthCode. Callers
                    // that later charge the card pass TOKEN as RecurringID to
                    // ProcessRecurringCreditCard.
                    returnValue.ResultValue = dataSet.Tables[0].Rows[0]["TOKEN"].ToString();
                    returnValue.AuthCode = dataSet.Tables[0].Rows[0]["TOKENID"].ToString();
                    dataSet = null;

                    var tempString = returnValue.ResultCode.ToString().Trim().ToUpper().Substring(0, 8);

                    bool IsFixed = LookupResponseDescription(CreditCardPayment.ThirdParty,
                        CreditCardPayment.PortalID, ref returnValue);
                    if (!IsFixed)
                    {
                        if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                        {
                            returnValue.ResultText = string.Format(" : {0}", Strings.TRAN_COMPLETED);
                        }
                        else
                        {
                            returnValue.ResultText += string.Format(" : {0} '{1}'. {2}.",
                                Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                        }
                    }
                    // On approval ResultText is overwritten, not appended, so earlier fragments
                    // are dropped, and the code is normalized to "0".
                    if (returnValue.ResultCode.ToString().Substring(0, 1) == "Y")
                    {
                        returnValue.ResultText = string.Format(" : {0}", Strings.TRAN_COMPLETED);
                        returnValue.ResultCode = "0";
                        returnValue.WasApproved = true;
                    }
                    else
                    {
                        returnValue.WasApproved = false;
                    }
                    // Any code other than "0" returns early with the failed message as the
                    // user-facing text. The finally block still runs, but the closing
                    // BuildUserFriendlyResultText call is skipped.
                    if (!returnValue.ResultCode.Equals("0")) // FAILURE
                    {
                        returnValue.WasApproved = false;
                        returnValue.ResultText += string.Format(" : {0}", "Transaction authorization failed");
                        returnValue.UserFriendlyResultText = Strings.CC_RECURRENT_PROFILE_FAILED;
                        return returnValue;
                    }
                    else // SUCCESS
                    {
                        returnValue.UserFriendlyResultText = Strings.USER_FRIENDLY_RESULT_TEXT_TOKEN_CREATE_SUCCESS;
                        returnValue.WasApproved = true;
                        returnValue.ResultText += string.Format(" : {0}", "Transaction successfully authorized ");
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions replace ResultText with the failure message and the exception text.
                // They then fall through to the closing user-friendly text.
                returnValue.ResultText = string.Format(": {0}: {1}", Strings.CC_RECURRENT_PROFILE_FAILED, err.ToString());
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::CreateCCRecurringToken - Error: " + err.Message, TraceEventType.Error, "Error");
            }
            finally
            {
                processingGateway = null;
                xmlCharge = null;
                strRdr = null;
                dataSet = null;
            }

            // This call is reached after success, after a caught exception, or when the
            // data-access setup fails. It passes TokenOperation.Create and logging success as
            // true, since this operation writes no database log.
            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(TokenOperation.Create, returnValue.WasApproved,
                true);

            return returnValue;
        }
        /// <summary>
        /// Updating is done by creating a token again through CreateCCRecurringToken. Each update
        /// sends a new TOKENID and returns whatever token the gateway issues for it.
        /// </summary>
        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            PaymentAuthorizationReturn pResult = CreateCCRecurringToken(CreditCardPayment);
            return pResult;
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
        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Records the outcome of a payment whose authorization values arrive from outside the
        /// gateway calls in this class. The caller's key is validated, and the stored payment
        /// parameters are loaded to restore customer, account, amount and UTL045 settings. A
        /// response code of "2" is mapped to approval. An "A" entry is then logged with third party
        /// "CSI", and a UTL045 record is added if requested.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            bool bKey = false;
            // With an invalid key nothing is read or written. The method returns the initialized
            // result after logging the error.
            if (DataProvider.DataUtilities.IsValidKey(input.PortalID, input.Key))
            {
                bKey = true;
            }
            else
            {
                DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessReturn:  Invalid Key", TraceEventType.Error, "Error");
            }

            string sMessage = string.Empty;
            bool bLog = true;
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();
            string sExtSource = "CSI";

            if (bKey)
            {
                try
                {
                    DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessReturn parameters: " + input.ToString(),
                     TraceEventType.Information, "Information");

                    if (SetPaymentGatewayDA() && SetExternalAppDA(input.PortalID))
                    {
                        string sTxnCode = string.Empty;
                        string sUserID = string.Empty;

                        // The parameters stored for this portal, key, external source and unique
                        // ID supply the payment details. Values on input are overwritten when a
                        // matching key is found, and keys not listed in the switch are ignored.
                        List<PaymentParameterList> PPList = DataUtilities.RetrieveParameters(input.PortalID, input.Key, input.ExternalSource, input.UniqueId);

                        // Fewer than six stored parameters is treated as not found. It clears bKey
                        // so the later branch reports "-5" instead of logging a result against an
                        // incomplete payment.
                        if (PPList.Count > 5)
                        {
                            foreach (PaymentParameterList pp in PPList)
                            {
                                switch (pp.Key)
                                {
                                    case "C_CUSTOMER":
                                        input.Customer = pp.Value;
                                        break;
                                    case "C_ACCOUNT":
                                        input.Account = pp.Value;
                                        break;
                                    case "C_BROWSERINFO":
                                        sTxnCode = pp.Value;
                                        break;
                                    case "C_USERID":
                                        sUserID = pp.Value;
                                        break;
                                    case "L_INSERTUTL045":
                                        // Boolean.Parse and Double.Parse throw on malformed stored
                                        // values. The catch below then reports the generic card
                                        // processing error.
                                        input.InsertUTL045 = Boolean.Parse(pp.Value);
                                        break;
                                    case "C_TRANSACTIONCODE":
                                        input.TransactionCode = pp.Value;
                                        break;
                                    case "Y_SUBMITAMOUNT":
                                        input.Amount = Double.Parse(pp.Value);
                                        break;
                                }
                            }
                        }
                        else
                        {
                            bKey = false;
                            string sMsg = "CSIPaymentAuthorization::ProcessReturn.  No values found in Parameters table: {0} {1} {2} {3}";
                            DataProvider.DataUtilities.WriteLog(String.Format(sMsg, input.PortalID, input.Key, input.ExternalSource, input.UniqueId), TraceEventType.Error, "Error");
                            
                        }
                        if (bKey)
                        {
                            string sResponseCode = string.Empty;
                            string sAdditionaData = string.Empty;

                            // Only the lowercase keys "responsecode" and "prc" are read, and the
                            // switch is case-sensitive. If a key appears more than once, the last
                            // value wins. A missing response code leaves an empty string, which is
                            // treated as not approved.
                            foreach (PaymentParameterList pp in input.AuthorizationValues)
                            {
                                switch (pp.Key)
                                {
                                    case "responsecode":
                                        sResponseCode = pp.Value;
                                        break;
                                    case "prc":
                                        sAdditionaData = pp.Value;
                                        break;
                                }
                            }

                            returnValue.ResultCode = sResponseCode;
                            returnValue.AdditionalData = sAdditionaData;

                            // Unlike the direct gateway calls, this path approves only the exact
                            // code "2". That code is rewritten to "0", and every other code keeps
                            // its raw value with the not-approved text.
                            if (returnValue.ResultCode == "2")
                            {
                                returnValue.ResultCode = "0";
                                returnValue.WasApproved = true;
                                returnValue.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED); 
                            }
                            else
                            {
                                returnValue.WasApproved = false;
                                returnValue.ResultText += string.Format(" : {0}", Strings.PAYMENT_NOT_APPROVED);
                            }

                            // The third party is always "CSI" here, and the browser-info text
                            // follows the "[transaction ID] PRC" shape used elsewhere. A -1 return
                            // clears bLog, which feeds the user-facing text.
                            if (PaymentGatewayDA.CreateLogEntry(input.PortalID, input.Key,
                                input.Customer, input.Account, "A", "TRC",
                                sExtSource, returnValue.ResultCode.ToString(), "["
                                + input.TransactionID + "] " + returnValue.AdditionalData,
                                input.Amount, input.TransactionID,
                                returnValue.AdditionalData, input.ExternalSource)
                                == -1)
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                                bLog = false;
                            }
                            else
                            {
                                returnValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                                bLog = true;
                            }

                            // ExternalAppDA's ExternalSource and ParameterId are taken from the
                            // input before the insert. The UTL045 record uses "CSI" as its
                            // external source and the current local time as its date.
                            if (returnValue.WasApproved && input.InsertUTL045)
                            {
                                ExternalAppDA.ExternalSource = input.ExternalSource;
                                ExternalAppDA.ParameterId = input.UniqueId;
                                string sUTL045 = ExternalAppDA.InsertUTL045(
                                    input.PortalID,
                                    input.Key,
                                    input.Customer,
                                    input.Account,
                                    input.TransactionCode,
                                    input.Amount,
                                    returnValue.AdditionalData,
                                    "",
                                    sExtSource,
                                    input.TransactionID,
                                    DateTime.Now);
                                if (sUTL045.Trim() != "")
                                {
                                    returnValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, sUTL045.Trim());
                                    bLog = false;
                                }
                            }
                        }
                        else
                        {
                            // Reached only when the stored parameters were not found. No log entry
                            // is written in that case.
                            returnValue.ResultCode = "-5";
                            returnValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
                        }
                    }
                }
                catch (Exception err)
                {
                    // The exception text replaces ResultText. ResultCode and WasApproved keep the
                    // values they had reached.
                    returnValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, err.ToString());
                    DataProvider.DataUtilities.WriteLog("CSIPaymentAuthorization::ProcessReturn - Error: " + err.Message, TraceEventType.Error, "Error");
                }
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved,
                bLog);

            return returnValue;
        }

        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
