/*
 * Connects the shared payment-authorization contract to the Payflow Pro SDK. The charge, e-check,
 * recurring-charge and void operations follow one pattern. First a start entry ("S") is written
 * through PaymentGatewayDA and a UserInfo and PayflowConnectionData are built from the portal's
 * stored connection info. Then one or more SDK transactions are submitted, the TransactionResponse
 * is copied into a PaymentAuthorizationReturn and an outcome entry ("A") is written. An approved
 * payment is then posted as ledger rows through ExternalAppDA. Card payments either run as a
 * single Sale or as an Authorization that is voided on an "N" ZIP or CVV2 check and otherwise
 * captured, while voids first query the original to choose between void and credit.
 * SetPaymentGatewayDA and SetExternalAppDA must both succeed before either data-access object is
 * touched, and ExternalAppDA's ExternalSource and ParameterId are shared settings assigned before
 * inserts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Net.Mail;
using System.Security;
using System.Web;
using System.Web.UI; 
using System.Text;

using Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;

using PayPal.Payments.DataObjects;
using PayPal.Payments.Common;
using PayPal.Payments.Common.Utility;
using PayPal.Payments.Transactions;

using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// Payflow Pro implementation of PaymentAuthorization. It declares no fields of its own:
    /// per-call state lives in locals, in the parameter objects it changes (TransactionID,
    /// TransactionCode, Customer, Account) and in the inherited data-access objects.
    /// </summary>
    public class PFPPaymentAuthorization:PaymentAuthorization
    {
        #region "Enum Declarations"
        /// <summary>
        /// Chooses which SDK transaction SubmitTransaction builds. The switch there has cases for
        /// Authorization, Sale and ValidateAccount only, so Capture yields a null Response from
        /// that method.
        /// </summary>
        private enum CreditCardTransactionType
        {
            /// <summary>
            /// Used by DoAuthorizationAndCapture and by the fallback in CreateCCRecurringToken; the
            /// resulting PNREF is later captured or voided.
            /// </summary>
            Authorization,
            Capture,
            /// <summary>
            /// Used by DoSale, where one request both authorizes and settles the payment.
            /// </summary>
            Sale,
            /// <summary>
            /// Sent by SubmitTransaction as a BaseTransaction of type "A"; CreateCCRecurringToken
            /// submits it with a zero amount.
            /// </summary>
            ValidateAccount
        }

        /// <summary>
        /// Result of GetTransactionRefundStatus. VoidPayment voids a Voidable transaction, credits
        /// a Creditable one and reverses nothing for Invalid.
        /// </summary>
        private enum TransactionRefundStatus
        {
            /// <summary>
            /// Chosen when the inquiry reports a DateToSettle but an empty SettleDate.
            /// </summary>
            Voidable,
            /// <summary>
            /// Chosen when the inquiry reports both DateToSettle and SettleDate, so a credit rather
            /// than a void is sent.
            /// </summary>
            Creditable,
            /// <summary>
            /// The explicit -1 keeps it apart from Voidable (0) and Creditable (1). It is also the
            /// starting value, so every inquiry outcome that does not match a date rule returns
            /// Invalid.
            /// </summary>
            Invalid = -1
        }
        
        #endregion "Enum Declarations"

        #region "PaymentAuthorization Interface Method Implementations"
        #region "ProcessFee"
        /// <summary>
        /// Process a fee.  Fees defined in the 'Utility' external source table and charged to the customer
        /// should be processed at authorization time.  Fee assessed during authorization to a customer using a
        /// 'credit card' external source is not currently considered.
        /// </summary>
        /// <param name="PaymentFee">The fee parameters.</param>
        /// <returns>PaymentAuthorizationReturn</returns>
        public override PaymentAuthorizationReturn ProcessFee( PaymentFeeParameter PaymentFee ) {
            // Payflow Pro provides the opportunity to have fees that the customer are responsible for
            // charged by Payflow Pro rather than this utility.  The Payflow Pro fees are considered 
            // invalid at settlement time and transaction are not processed.
            // This implementation returns a '0' fee assiciated with the transaction so that this utility
            // doesn't apply a fee - FeesChargedByUtility is false in the web.config file.

            string thisMethodName = "PFPPaymentAuthorization::ProcessFee";
            // Each operation starts from its own fresh result object, so nothing carries over
            // between calls on the same instance.
            PaymentAuthorizationReturn returnValue = InitializeReturnValue(); 

            try
            {
                // The parameter dump is inside the try, so a null PaymentFee ends in the catch as
                // a "-1" result instead of throwing to the caller.
                DataUtilities.WriteLog((thisMethodName + " parameters: " + PaymentFee.ToString()), TraceEventType.Information, "Information");
                
                // "0" is the success code that every other path in this class tests with
                // Equals("0").
                returnValue.ResultCode = "0";
                returnValue.ResultText = "Default 0.00 fee amount assigned.";
                returnValue.WasApproved = true;
                // The fee travels back as text in ResultValue; "0.00" tells the caller that no fee
                // is added by this gateway at this step.
                returnValue.ResultValue = "0.00";
                returnValue.UserFriendlyResultText = Strings.PROCESS_FEE_SUCCESS;

                DataUtilities.WriteLog((thisMethodName + " Default 0.00 fee amount assigned."), TraceEventType.Information, "Information");
            }
            catch (Exception ex)
            {
                // The error text is appended to whatever ResultText already holds. The code then
                // becomes "-1" and approval is cleared, so a failure after the fields above were
                // set still reads as a failure.
                returnValue.ResultText += String.Format(": {0} : ", Strings.PROCESS_FEE_ERR) + ex.ToString();
                DataUtilities.WriteLog((thisMethodName + " - Error: " + ex.Message), TraceEventType.Error, "Error");
                returnValue.ResultCode = "-1";
                returnValue.WasApproved = false;
            }

            return returnValue;
        }
        #endregion "ProcessFee"
        #region "ProcessCreditCard"
        
        /// <summary>
        /// Process a payment.  Check if dual authorization is being used - if so 
        /// and if the transaction is coming from the portal that is using dual 
        /// authorization, do dual authorization.
        /// </summary>
        /// <param name="CreditCardPayment"></param>
        /// <returns></returns>
        public override PaymentAuthorizationReturn ProcessCreditCard( CreditCardPaymentParameter CreditCardPayment ) {
            // Two-step authorize-and-capture is used only when Manager reports dual authorization
            // and the ExternalSource is exactly "01". Any other source, and every source when the
            // flag is off, goes through DoSale.
            if ( Manager.IsPFPDualAuthorization() && ( CreditCardPayment.ExternalSource == "01" ) ) {
                return DoAuthorizationAndCapture( CreditCardPayment );
            }else {
                return DoSale( CreditCardPayment );
            }
        }

        #region "AuthorizationAndCapture"
          
        /// <summary>
        /// Do an authorization followed by a capture if successful.  Use this method when the 
        /// underlying account is set up for authorization so transactions are put on 'hold'
        /// until they are explicitly captured.  Authorizations last 72 hours.
        /// </summary>
        /// <param name="CreditCardPayment"></param>
        /// <returns></returns>
        private PaymentAuthorizationReturn DoAuthorizationAndCapture( CreditCardPaymentParameter CreditCardPayment ) {
            // Feeds BuildUserFriendlyResultText. It becomes true only after the outcome log entry
            // is written, and goes back to false if a ledger insert returns text.
            bool wasUTL045Inserted = false;
            // -1 matches the failure value CreateLogEntry returns; it is replaced by the start
            // entry's ID.
            int transactionsTableID = -1;
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();                

            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");

                // If either data-access setter returns false, all work is skipped and the method
                // falls through to the end. There it only sets the friendly text on the initial
                // result.
                if ( SetPaymentGatewayDA() && SetExternalAppDA( CreditCardPayment.PortalID ) ) {
                    // Check to see if the fees are being charged by this utility or using a Utility fee
                    bool feesChargedByUtility = AreFeesChargedByUtility();
                    
                    // if fees are charged by this utility and is being passed as an argument, we need to charge it as well
                    double transAmount = CreditCardPayment.Amount;
                    // With fees charged here, the fee is folded into the card amount. For example,
                    // Amount 50.00 and FeeAmount 2.50 give transAmount 52.50, which is sent on the
                    // invoice and recorded in both log entries.
                    if ( feesChargedByUtility ) {
                        transAmount += CreditCardPayment.FeeAmount;
                    }

                    // Start entry: status "S", type "TRC", no result code, browser info as detail
                    // and -1 in the link slot. Its returned ID is stored as the payment's
                    // TransactionID so that the outcome entry and ledger rows can refer back to
                    // it.
                    transactionsTableID = PaymentGatewayDA.CreateLogEntry(
                        CreditCardPayment.PortalID,
                        CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber,
                        CreditCardPayment.AccountNumber,
                        "S",
                        "TRC",
                        CreditCardPayment.ThirdParty,
                        "",
                        CreditCardPayment.BrowserInfo,
                        transAmount,
                        -1,
                        "",
                        CreditCardPayment.ExternalSource
                    );            

                    // populate the IDs used...
                    CreditCardPayment.TransactionID = transactionsTableID;

                    // The card is contacted only when the start entry was written. Otherwise the
                    // result becomes "-5" and no Payflow request is made.
                    if ( transactionsTableID != -1 ) {
                        /* Successful log of entry so let's process the authorization */
                        returnValue.ResultValue = transactionsTableID.ToString();
                        // ResultText is replaced here; every later step appends to it, so its
                        // final form is a chain of " : "-separated notes.
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        // Connection settings are looked up per portal. When IsFilled is false the
                        // method returns before any Payflow request, leaving the start entry
                        // without a matching outcome entry.
                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( CreditCardPayment.PortalID );
                        if (!connectionInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, wasUTL045Inserted);
                            return returnValue;
                        }

                        // Login, partner and password are logged only through Abbreviate, not in
                        // full.
                        DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture PFP info: " +
                            $"User: {DataUtilities.Abbreviate(connectionInfo.Id4)} Key: {DataUtilities.Abbreviate(connectionInfo.Id1)} Password: {DataUtilities.Abbreviate(connectionInfo.Id2)}",
                            TraceEventType.Information,
                            "Information");

                        // The UserInfo constructor takes login, partner, vendor, password in that
                        // order, so the Id4, Id1, Id3, Id2 sequence must not be reordered.
                        UserInfo user = 
                            new UserInfo( 
                                connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                                connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                                connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                                connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                        );

                        // Url1 is the only setting passed; the connection object carries no other
                        // options from this code.
                        PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);
                    
                        // BillTo is assigned to the invoice before SubmitTransaction because that
                        // method writes FirstName and LastName into invoice.BillTo. Without it,
                        // that write would hit a null reference.
                        Invoice invoice = new Invoice();
                        // Convert.ToDecimal turns the double amount into the decimal the SDK
                        // Currency needs; for example 52.5 becomes 52.5m.
                        Currency amt = new Currency( System.Convert.ToDecimal(transAmount) );
                        invoice.Amt = amt;                        
                        BillTo billTo = new BillTo();
                        billTo.Street = CreditCardPayment.Address;
                        billTo.City = CreditCardPayment.City;
                        billTo.Zip = CreditCardPayment.ZIPCode;
                        billTo.Email = CreditCardPayment.eMail;
                        invoice.BillTo = billTo;
                        invoice.Comment1 = CreditCardPayment.Comment1;
                        invoice.Comment2 = CreditCardPayment.Comment2;
                       
                        // This step only places an authorization. The charge is completed later by
                        // a capture that refers to it by PNREF.
                        Response trans = SubmitTransaction( CreditCardPayment, user, connection, invoice, CreditCardTransactionType.Authorization );

                        // Get results of the transaction

                        string avsStreetmatch = null;
                        // These stay null when no response arrives. Since null never equals "N",
                        // only an explicit "N" from Payflow can trigger the void below.
                        string avsZipMatch = null;
                        string cvv2Match = null;

                        // A null Response or TransactionResponse leaves ResultCode, AdditionalData
                        // and AuthCode as they were initialized.
                        if ( trans != null )
                        {
                            TransactionResponse resp = trans.TransactionResponse;

                            if ( resp != null )
                            {
                                returnValue.ResultCode = resp.Result.ToString();
                                // AdditionalData carries the PNREF, which the void or the capture
                                // below uses to reference this authorization.
                                returnValue.AdditionalData = resp.Pnref;
                                returnValue.AuthCode = resp.AuthCode;

                                // AVSAddr is logged but not used in the void decision; only AVSZip
                                // and CVV2Match are.
                                avsStreetmatch = resp.AVSAddr;
                                avsZipMatch = resp.AVSZip;
                                cvv2Match = resp.CVV2Match;
                            }
                        }

                        DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture Result of CVV2 and Address validation: " +
                            $"AVSStreetMatch: {avsStreetmatch}, AVSPostalCodeMatch: {avsZipMatch}, CVV2Match: {cvv2Match}", TraceEventType.Information, "Information");

                        // Was there a failure?
                        bool lookedUp = LookupResponseDescription( CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ref returnValue );
                       
                        // When LookupResponseDescription finds no stored text for the code, a
                        // short phrase is appended so ResultText still says whether the
                        // authorization went through.
                        if ( !lookedUp ) {
                            // We didn't find a matching response code.  Log an entry with our value.
                            if (returnValue.ResultCode.Equals("0"))
                            {
                                returnValue.ResultText += " : Authorization transaction completed successfully";
                            }
                            else {
                                returnValue.ResultText += " : Authorization transaction failed";
                            }
                        }

                        DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture Result of Authorization Transaction: " +
                            $"ResultCode: {returnValue.ResultCode}, PNRef: {returnValue.AdditionalData}, AuthCode: {returnValue.AuthCode}",
                            TraceEventType.Information,
                            "Information");

                        // Any code other than "0" ends the method here, with no outcome entry, no
                        // ledger rows and no capture.
                        if ( returnValue.ResultCode.Equals( "0" ) ) {
                            returnValue.WasApproved = true;
                        }
                        else {
                            returnValue.WasApproved = false;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );
                            return returnValue;
                        }
                        
                        //Transaction Successful so lets void it, if CVV2 or AVS match failed
                        returnValue.ResultCode = "-999";

                        // ResultCode was just set to "-999". As a result, if the void below
                        // returns no response, the code cannot read as "0" and the "Error voiding"
                        // text is appended.
                        bool isCVV2MatchOrAVSMatchSuccessful = true;

                        // Only the ZIP and CVV2 checks count. "N" in either voids the
                        // authorization, while any other value, including null or "Y", lets the
                        // capture proceed. For example, AVSZip "Y" with CVV2Match "N" still voids.
                        if ( "N".Equals( avsZipMatch ) || "N".Equals( cvv2Match ) ) {
                            isCVV2MatchOrAVSMatchSuccessful = false;
                            // Approval is cleared before the void, so the payment is reported as
                            // not approved even when the void itself succeeds.
                            returnValue.WasApproved = false;
                        }

                        // Is the authorized transaction a valid one? A 'valid' transaction is one with
                        // an acceptable AVS and CVV2 code - if not void the transaction here ...
                        if ( !isCVV2MatchOrAVSMatchSuccessful ) {
                            // Void transaction
                            connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);

                            // The void references the authorization by the PNREF in
                            // AdditionalData, over a newly built connection object with the same
                            // URL.
                            VoidTransaction voidTrans = 
                                new VoidTransaction( 
                                    returnValue.AdditionalData,
                                    user,
                                    connection,
                                    PayflowUtility.RequestId);

                            trans = voidTrans.SubmitTransaction();

                            if ( trans != null ) {
                                TransactionResponse resp = trans.TransactionResponse;
                                if ( resp != null ) {
                                    // The void's own result, PNREF and auth code replace the
                                    // authorization's, so the caller receives the void's PNREF.
                                    returnValue.ResultCode = resp.Result.ToString();
                                    returnValue.AdditionalData = resp.Pnref;
                                    returnValue.AuthCode = resp.AuthCode;
                                    
                                    DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture Result of Void Transaction: " +
                                        $"ResultCode: {returnValue.ResultCode}, PNRef: {returnValue.AdditionalData}, AuthCode: {returnValue.AuthCode}",
                                        TraceEventType.Information,
                                        "Information");
                                }
                            }

                            // Here "0" means the void succeeded. WasApproved still stays false, so
                            // the caller sees a declined payment either way.
                            if (returnValue.ResultCode.Equals("0"))
                            {
                                returnValue.ResultText += " : Transaction voided sucessfully";
                            }
                            else {
                                returnValue.ResultText += " : Error voiding a transaction";
                            }

                            // Returns before any outcome entry or ledger insert, so a voided
                            // authorization leaves only the start entry in the log.
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );
                            return returnValue;
                        }
                            
                        // Perform the capture to actually process the transaction
                        connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);
                        
                        // The capture references the authorization's PNREF and is built without an
                        // invoice of its own.
                        CaptureTransaction capTrans = 
                            new CaptureTransaction(
                                returnValue.AdditionalData,
                                user,
                                connection,
                                PayflowUtility.RequestId );

                        trans = capTrans.SubmitTransaction();

                        if (trans != null)
                        {
                            TransactionResponse resp = trans.TransactionResponse;
                            if (resp != null)
                            {
                                // After capture, AdditionalData holds the capture's PNREF, and
                                // that value is what the outcome entry and ledger rows record.
                                returnValue.ResultCode = resp.Result.ToString();
                                returnValue.AdditionalData = resp.Pnref;
                                returnValue.AuthCode = resp.AuthCode;
                            }
                        }

                        // A second lookup runs for the capture code. Texts from both lookups pile
                        // up in ResultText, authorization first.
                        lookedUp = LookupResponseDescription(CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ref returnValue);

                        if (!lookedUp)
                        {
                            if (returnValue.ResultCode.Equals("0"))
                            {
                                returnValue.ResultText += " : Delayed Capture transaction completed successfully";
                            }
                            else {
                                returnValue.ResultText += " : Delayed Capture transaction failed";
                            }
                        }

                        DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture Result of Capture Transaction: " + 
                            $"ResultCode: {returnValue.ResultCode}, PNRef: {returnValue.AdditionalData}, AuthCode: {returnValue.AuthCode}",
                            TraceEventType.Information,
                            "Information");

                        // A capture code other than "0" returns here without an outcome entry or
                        // ledger rows; the authorization is not voided on this path.
                        if ( returnValue.ResultCode.Equals( "0" ) ) {
                            returnValue.WasApproved = true;
                        }
                        else {
                            returnValue.WasApproved = false;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );
                            return returnValue;
                        }

                        /* Log the result of the attempt to charge the card */
                        
                        if ( PaymentGatewayDA.CreateLogEntry(
                            CreditCardPayment.PortalID,
                            CreditCardPayment.Key,
                            CreditCardPayment.CustomerNumber,
                            CreditCardPayment.AccountNumber,
                            "A",
                            "TRC",
                            CreditCardPayment.ThirdParty,
                            returnValue.ResultCode.ToString(),
                            "[" + CreditCardPayment.TransactionID.ToString() + "] " + returnValue.AdditionalData,
                            transAmount,
                            CreditCardPayment.TransactionID,
                            returnValue.AdditionalData,
                            CreditCardPayment.ExternalSource
                            ) == -1) {
                            // The outcome entry records status "A", the capture code, "[start ID]
                            // PNREF" as detail and the start entry's ID as link. A -1 return only
                            // adds failure text and leaves wasUTL045Inserted false, because the
                            // charge already stands.
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            wasUTL045Inserted = false;
                        }else {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            // True here is the starting assumption that the ledger checks below
                            // may reverse.
                            wasUTL045Inserted = true;
                        }

                        // Insert the transaction regardless of whether the log entry failed because
                        // we already charged the CC.  We manage log entry failures reporting it to 
                        // the user below ...
                        if ( returnValue.WasApproved && CreditCardPayment.InsertUTL045 ) {
                            // Ledger rows are written only for an approved payment whose caller
                            // set InsertUTL045. Each insert returns text, and non-empty text after
                            // trimming is treated as failure at the end.
                            String utlInsertionResult = String.Empty;
                            // There are three layouts. A regular payment without utility fees
                            // writes one row. With utility fees it writes the payment including
                            // the fee plus a negative fee row. A ParamedicFee payment writes one
                            // row through InsertUTL045_2 with that flag passed.
                            if ( !CreditCardPayment.ParamedicFee ) {                       
                                // These settings on the shared ExternalAppDA must be assigned
                                // before its inserts run so they carry this payment's source and
                                // unique ID.
                                ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                                ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;

                                if ( !feesChargedByUtility ) {                         
                                    // The payment row excludes the donation: Amount 60.00 with
                                    // DonationAmount 10.00 posts 50.00, and the donation is posted
                                    // as its own pair further down.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045(
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        CreditCardPayment.TransactionCode,
                                        ( CreditCardPayment.Amount - CreditCardPayment.DonationAmount ),
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now);
                                }
                                else{
                                    // With fees included, the row uses transAmount: Amount 60.00,
                                    // FeeAmount 2.50 and DonationAmount 10.00 post 52.50.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045( 
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        CreditCardPayment.TransactionCode,
                                        ( transAmount - CreditCardPayment.DonationAmount ),
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now);

                                    // The transaction code for the convenience fee is looked up
                                    // with the fixed argument "LNK".
                                    String cCConvenienceFeeTransCode = ExternalAppDA.GetTransCodeForCCConvenienceFee("LNK" );

                                    // Posts the negated fee under the convenience-fee code, for
                                    // example -2.50, offsetting the fee included in the row above.
                                    // Its return text replaces the previous insert's, so only this
                                    // call's text is checked later.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        cCConvenienceFeeTransCode,
                                        -CreditCardPayment.FeeAmount,
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now,
                                        false,
                                        false );
                                }
                            }
                            else {
                                // The paramedic row passes the ParamedicFee flag as true and false
                                // as the last flag, with the amount net of the donation as in the
                                // regular case.
                                utlInsertionResult = ExternalAppDA.InsertUTL045_2( 
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.TransactionCode,
                                    ( CreditCardPayment.Amount - CreditCardPayment.DonationAmount ),
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    CreditCardPayment.ParamedicFee,
                                false);

                                                       }
                        
                            // A donation above zero adds a pair of rows: the negated donation
                            // under DebitTransCode and the positive donation under
                            // CreditTransCode, both with the last flag true. A zero or negative
                            // donation adds none.
                            if ( CreditCardPayment.DonationAmount > 0.0 ) {
                                utlInsertionResult =  ExternalAppDA.InsertUTL045_2(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.DebitTransCode,
                                    -CreditCardPayment.DonationAmount,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true );

                                // The credit row's return text replaces the debit row's, so only
                                // the last insert performed reaches the check below.
                                utlInsertionResult =  ExternalAppDA.InsertUTL045_2(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.CreditTransCode,
                                    CreditCardPayment.DonationAmount ,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true);

                            }

                            // Only the text of the last insert performed is examined. If it is
                            // non-empty after trimming, it is appended to ResultText and
                            // wasUTL045Inserted is cleared.
                            if ( utlInsertionResult.Trim() != "" ) {
                                returnValue.ResultText += String.Format(" : {0} - {1}",Strings.INSERT_UTL045_FAIL, utlInsertionResult.Trim() );
                                wasUTL045Inserted = false;
                            }
                        }
                    } else {
                        // "-5" marks a failed start entry; at this point no Payflow request has
                        // been made.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = String.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED );
                    }
                }
            }
            catch ( Exception ex ) {
                // The exception replaces all accumulated ResultText with the error and stack
                // trace. ResultCode and WasApproved keep whatever values they held when it was
                // thrown.
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::DoAuthorizationAndCapture - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            // The friendly text is built from the final approval and ledger flags on every path
            // that reaches the end, including after a caught exception.
            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );

            return returnValue;
        }
        #endregion "AuthorizationAndCapture"
        #region "Sale"
        /// <summary>
        /// Process a Sale transaction.  Sales processing is immediate and no voiding or other processing is allowed.
        /// </summary>
        /// <param name="CreditCardPayment"></param>
        /// <returns></returns>
        private PaymentAuthorizationReturn DoSale( CreditCardPaymentParameter CreditCardPayment ) {
            // The bookkeeping is the same as in DoAuthorizationAndCapture. lookedUp is declared
            // outside the try because the friendly text chosen at the end depends on it even after
            // an exception.
            bool wasUTL045Inserted = false;
            int transactionsTableID = -1;            
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();
            bool lookedUp = false;
            
            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::DoSale parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");

                // If either data-access setter fails, the method skips to the end with lookedUp
                // false, so the friendly text is built from the flags.
                if ( SetPaymentGatewayDA() && SetExternalAppDA( CreditCardPayment.PortalID ) ) {
                    // Check to see if the fees are being charged by this utility or using a Utility fee
                    bool feesChargedByUtility = AreFeesChargedByUtility();
                    
                    // if fees are charged by this utility and is being passed as an argument, we need to charge it as well
                    double transAmount = CreditCardPayment.Amount;
                    // As in the two-step path, a utility fee is added to the card amount; for
                    // example 80.00 plus 3.00 charges 83.00.
                    if ( feesChargedByUtility ) {
                        transAmount += CreditCardPayment.FeeAmount;
                    }
                    
                    // The start entry is the same as the two-step path's: "S", "TRC", link -1. Its
                    // ID becomes the payment's TransactionID.
                    transactionsTableID = PaymentGatewayDA.CreateLogEntry(
                        CreditCardPayment.PortalID,
                        CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber,
                        CreditCardPayment.AccountNumber,
                        "S",
                        "TRC",
                        CreditCardPayment.ThirdParty,
                        "",
                        CreditCardPayment.BrowserInfo,
                        transAmount,
                        -1,
                        "",
                        CreditCardPayment.ExternalSource
                    );            

                    // populate the IDs used...
                    CreditCardPayment.TransactionID = transactionsTableID;

                    // No Payflow request is sent unless the start entry was written.
                    if ( transactionsTableID != -1 ) {
                        /* Successful log of entry so let's process the authorization */
                        returnValue.ResultValue = transactionsTableID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        // Missing connection settings return early with the start entry already
                        // written and no outcome entry.
                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( CreditCardPayment.PortalID );
                        if (!connectionInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, wasUTL045Inserted);
                            return returnValue;
                        }

                        DataUtilities.WriteLog("PFPPaymentAuthorization::DoSale PFP info: " +
                            $"User: {DataUtilities.Abbreviate(connectionInfo.Id4)} Key: {DataUtilities.Abbreviate(connectionInfo.Id1)} Password: {DataUtilities.Abbreviate(connectionInfo.Id2)}",
                            TraceEventType.Information,
                            "Information");

                        // UserInfo argument order is login, partner, vendor, password.
                        UserInfo user = 
                            new UserInfo( 
                                connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                                connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                                connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                                connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                        );

                        PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);
                    
                        // BillTo must be on the invoice before SubmitTransaction, which fills in
                        // the name fields.
                        Invoice invoice = new Invoice();
                        Currency amt = new Currency( System.Convert.ToDecimal(transAmount) );
                        invoice.Amt = amt;                        
                        BillTo billTo = new BillTo();
                        billTo.Street = CreditCardPayment.Address;
                        billTo.City = CreditCardPayment.City;
                        billTo.Zip = CreditCardPayment.ZIPCode;
                        billTo.Email = CreditCardPayment.eMail;
                        invoice.BillTo = billTo;
                        invoice.Comment1 = CreditCardPayment.Comment1;
                        invoice.Comment2 = CreditCardPayment.Comment2;
                        // One Sale request authorizes and settles together. No AVS or CVV2 result
                        // is examined on this path, so a mismatch does not stop the payment.
                        Response trans = 
                            SubmitTransaction(
                                CreditCardPayment,
                                user,
                                connection,
                                invoice,
                                CreditCardTransactionType.Sale );
                       
                        // A missing response leaves ResultCode, PNREF and auth code as
                        // initialized.
                        if ( trans != null ) {
                            TransactionResponse resp = trans.TransactionResponse;
                            if ( resp != null ) {
                                returnValue.ResultCode = resp.Result.ToString();
                                returnValue.AdditionalData = resp.Pnref;
                                returnValue.AuthCode = resp.AuthCode;
                            }
                        }               
                        
                        // Was there a failure?
                        lookedUp = LookupResponseDescription( CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ref returnValue );

                        // For an unknown non-zero code the appended text quotes the code and asks
                        // to contact support; for example code "23" appears as '23'.
                        if ( !lookedUp ) {
                            // We didn't find a matching response code in the text file.  Log
                            // an entry with our value.
                            if ( returnValue.ResultCode.Equals( "0" ) ) {
                                returnValue.ResultText += string.Format (" : {0}", Strings.TRAN_COMPLETED );
                            }else {
                                returnValue.ResultText += String.Format( "{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }

                        // Only "0" counts as approved; every other code, including a missing one,
                        // is declined.
                        if ( returnValue.ResultCode.Equals( "0" ) ) {
                            returnValue.WasApproved = true;
                        }
                        else {
                            returnValue.WasApproved = false;
                            // A decline is logged as an error with the whole result. Unlike the
                            // two-step path, the method continues and still writes the outcome
                            // entry.
                            DataUtilities.WriteLog("PFPPaymentAuthorization::Authorization fails from PFP - Error: " + returnValue.ToString(),
                                                   TraceEventType.Error, "Error");
                        }

                        // The outcome entry is written for approved and declined results alike,
                        // with the Sale's PNREF and the start entry's ID as link.
                        if ( PaymentGatewayDA.CreateLogEntry(
                            CreditCardPayment.PortalID,
                            CreditCardPayment.Key,
                            CreditCardPayment.CustomerNumber,
                            CreditCardPayment.AccountNumber,
                            "A",
                            "TRC",
                            CreditCardPayment.ThirdParty,
                            returnValue.ResultCode.ToString(),
                            "[" + CreditCardPayment.TransactionID.ToString() + "] " + returnValue.AdditionalData,
                            transAmount,
                            CreditCardPayment.TransactionID,
                            returnValue.AdditionalData,
                            CreditCardPayment.ExternalSource
                            ) == -1 ) {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            wasUTL045Inserted = false;
                        }else {
                            // Success of the outcome entry sets the flag that the ledger checks
                            // below may clear again.
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            wasUTL045Inserted = true;
                        }

                        // Insert the transaction regardless of whether the log entry failed because
                        // we already charged the CC.  We manage log entry failures reporting it to 
                        // the user below ...
                        if ( returnValue.WasApproved && CreditCardPayment.InsertUTL045 ) {
                            // On this path ExternalSource and ParameterId are assigned before all
                            // branches, including the ParamedicFee one.
                            ExternalAppDA.ExternalSource = CreditCardPayment.ExternalSource;
                            ExternalAppDA.ParameterId = CreditCardPayment.UniqueId;

                            string utlInsertionResult = string.Empty;

                            // Row layout is the same as in the two-step path: regular without
                            // fees, regular with a fee row, or the paramedic variant.
                            if (!CreditCardPayment.ParamedicFee) {
                                if ( !feesChargedByUtility ) {                         
                                    // The row posts Amount minus DonationAmount; for example 30.00
                                    // with 5.00 donated posts 25.00.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045(
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        CreditCardPayment.TransactionCode,
                                        ( CreditCardPayment.Amount - CreditCardPayment.DonationAmount ),
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now);

                                }
                                else{

                                    // Posts transAmount minus the donation. For example, Amount
                                    // 30.00, fee 1.00 and donation 5.00 give 26.00, and the fee is
                                    // offset by the next row.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045(
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        CreditCardPayment.TransactionCode,
                                        ( transAmount - CreditCardPayment.DonationAmount ),
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now
                                    );
 
                                    String cCConvenienceFeeTransCode = ExternalAppDA.GetTransCodeForCCConvenienceFee("LNK");

                                    // A negative fee row under the code looked up with "LNK". Its
                                    // text overwrites the previous result before the final check.
                                    utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                        CreditCardPayment.PortalID,
                                        CreditCardPayment.Key,
                                        CreditCardPayment.CustomerNumber,
                                        CreditCardPayment.AccountNumber,
                                        cCConvenienceFeeTransCode,
                                        -CreditCardPayment.FeeAmount,
                                        returnValue.AdditionalData,
                                        "",
                                        CreditCardPayment.ThirdParty,
                                        CreditCardPayment.TransactionID,
                                        System.DateTime.Now,
                                        false,
                                        false );
                                }
                            }
                            else {
                                // The paramedic variant passes ParamedicFee through and false as
                                // the last flag.
                                utlInsertionResult = ExternalAppDA.InsertUTL045_2( 
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.TransactionCode,
                                    ( CreditCardPayment.Amount - CreditCardPayment.DonationAmount ),
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    CreditCardPayment.ParamedicFee,
                                    false);
                            }
                        
                            // A donation above zero is posted as a negated debit row and a
                            // positive credit row, both with the last flag true.
                            if ( CreditCardPayment.DonationAmount > 0.0 ) {
                                utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.DebitTransCode,
                                    -CreditCardPayment.DonationAmount,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true );

                                utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    CreditCardPayment.CreditTransCode,
                                    CreditCardPayment.DonationAmount ,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true); 
                            }

                            // Non-empty text from the last insert performed is reported and clears
                            // the ledger flag.
                            if ( utlInsertionResult.Trim() != "" ) {
                                returnValue.ResultText += String.Format(" : {0} - {1}",
                                    Strings.INSERT_UTL045_FAIL, utlInsertionResult.Trim() );
                                wasUTL045Inserted = false;
                            }
                        }
                    } else {
                        // The start entry could not be written, so the code is "-5" and the card
                        // was not charged.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = String.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED );
                    }
                }
            }
            catch ( Exception ex ) {
                // The stack trace replaces ResultText. The result code and approval keep the
                // values they had when the exception occurred.
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::DoSale - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            // When a stored description was found for the code, the friendly text is that
            // description via GetResponseDescription; otherwise it is built from the approval and
            // ledger flags.
            if ( lookedUp ) {
                returnValue.UserFriendlyResultText = GetResponseDescription( CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, returnValue.ResultCode.ToString() );
            } else {
                returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );
            }

            return returnValue;
        }

        #endregion "Sale"
        #endregion "ProcessCreditCard"
        #region "ProcessECheck"
        /// <summary>
        /// Handle the processing of a payment resulting from the parameters passed to the service
        /// in the ProcessECheck call.
        /// </summary>
        /// <param name="eCheckPayment">ECheckPaymentParameter</param>
        /// <returns>PaymentAuthorizationReturn</returns>
        public override PaymentAuthorizationReturn ProcessECheck ( ECheckPaymentParameter eCheckPayment ) {
            // Same flags as the card paths. The e-check path has no fee handling, so the raw
            // Amount is used throughout.
            bool wasUTL045Inserted = false;
            int transactionsTableID = -1;            
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessECheck parameters: " + eCheckPayment.ToString(), TraceEventType.Information, "Information");

                // If either data-access setter fails, all work is skipped and only the friendly
                // text is set at the end.
                if ( SetPaymentGatewayDA() && SetExternalAppDA( eCheckPayment.PortalID ) ) {
                    // Log our key parameters...
                    transactionsTableID = PaymentGatewayDA.CreateLogEntry(
                        eCheckPayment.PortalID,
                        eCheckPayment.Key,
                        eCheckPayment.CustomerNumber,
                        eCheckPayment.AccountNumber,
                        "S",
                        "TRQ",
                        eCheckPayment.ThirdParty,
                        "",
                        eCheckPayment.BrowserInfo,
                        eCheckPayment.Amount,
                        -1,
                        "",
                        eCheckPayment.ExternalSource
                    );

                    // The check path's start entry, written just above, uses type "TRQ" instead of
                    // "TRC". Its ID becomes the check's TransactionID for the outcome entry and
                    // ledger rows.
                    eCheckPayment.TransactionID = transactionsTableID;

                    // A Payflow request is sent only after the start entry was written.
                    if ( transactionsTableID != -1 ) {
                        /* Successful log of entry so let's process the authorization */
                        returnValue.ResultValue = transactionsTableID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( eCheckPayment.PortalID );
                        // Missing connection settings return before any request, leaving the start
                        // entry unmatched.
                        if (!connectionInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, wasUTL045Inserted);
                            return returnValue;
                        }
                        UserInfo user = 
                            new UserInfo( 
                                connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                                connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                                connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                                connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                        );

                        PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);

                        // The check invoice adds State and empty PO and invoice numbers to the
                        // fields the card paths send.
                        Invoice invoice = new Invoice();
                        Currency amt = new Currency( System.Convert.ToDecimal(eCheckPayment.Amount) );
                        invoice.Amt = amt;
                        invoice.PoNum = "";
                        invoice.InvNum = "";
                        BillTo billTo = new BillTo();
                        billTo.Street = eCheckPayment.Address;
                        billTo.Zip = eCheckPayment.ZIPCode;
                        billTo.City = eCheckPayment.City;
                        billTo.State = eCheckPayment.State;
                        billTo.Email = eCheckPayment.eMail;
                        invoice.BillTo = billTo;
                        invoice.Comment1 = eCheckPayment.Comment1;
                        invoice.Comment2 = eCheckPayment.Comment2;

                            // Routing number, account number and check number are joined without
                            // separators into the one account string CheckPayment takes. For
                            // example, routing 123456789, account 5555 and check 1001 give
                            // "12345678955551001".
                            string accountString = eCheckPayment.RoutingNumber + eCheckPayment.CheckAccountNumber + eCheckPayment.CheckNumber;
                        CheckPayment check = new CheckPayment(accountString);
                        check.Name = eCheckPayment.Name;
                        CheckTender tndr = new CheckTender(check);
                        tndr.ChkNum = eCheckPayment.CheckNumber;
                        // CheckType "1" selects "C" and sends SS with DL empty. Any other value
                        // selects "P" and sends SS if it is present, else DL, so one of the two is
                        // always sent empty.
                        if ( eCheckPayment.CheckType.Equals("1") ) {
                            tndr.ChkType = "C";
                            tndr.SS = eCheckPayment.SS;
                            tndr.DL = "";
                        }else {
                            tndr.ChkType = "P";
                            if ( string.IsNullOrEmpty(eCheckPayment.SS) ) {
                                tndr.SS = "";
                                tndr.DL = eCheckPayment.DL;
                            }else {
                                tndr.SS = eCheckPayment.SS;
                                tndr.DL = "";
                            }
                        }

                        // The check runs as a single Sale with the check tender. Unlike the card
                        // paths, AuthCode is not copied from the response.
                        SaleTransaction S = new SaleTransaction( user,connection,invoice,tndr,PayflowUtility.RequestId);
                        Response resp = S.SubmitTransaction();

                        if ( resp != null ) {
                            TransactionResponse trxnResponse = resp.TransactionResponse;
                            if ( trxnResponse != null ) {
                                returnValue.ResultCode = trxnResponse.Result.ToString();
                                returnValue.AdditionalData = trxnResponse.Pnref;
                            }
                        }

                        // Was there a failure?
                        bool lookedUp = LookupResponseDescription( eCheckPayment.ThirdParty, eCheckPayment.PortalID, ref returnValue );

                        // For an unknown code the appended text names it. A successful code
                        // appends TRAN_COMPLETED directly, without the " : " separator used on
                        // other paths.
                        if ( !lookedUp ) {
                            // We didn't find a matching response code in the text file.  Log
                            // an entry with our value.
                            if (returnValue.ResultCode.Equals("0")) {
                                returnValue.ResultText += Strings.TRAN_COMPLETED;
                            }else {
                                returnValue.ResultText += String.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }
            
                        // Only "0" approves the check; every other code declines it.
                        if ( returnValue.ResultCode.ToString().Equals( "0" ) ) {
                            returnValue.WasApproved = true;
                        }else {
                            returnValue.WasApproved = false;
                        }
                            
                        // The outcome entry uses type "TRQ", the Sale's PNREF and the start
                        // entry's ID as link.
                        if ( PaymentGatewayDA.CreateLogEntry(
                            eCheckPayment.PortalID,
                            eCheckPayment.Key,
                            eCheckPayment.CustomerNumber,
                            eCheckPayment.AccountNumber,
                            "A",
                            "TRQ",
                            eCheckPayment.ThirdParty,
                            returnValue.ResultCode.ToString(),
                            "[" + eCheckPayment.TransactionID.ToString() + "] " + returnValue.AdditionalData,
                            eCheckPayment.Amount,
                            eCheckPayment.TransactionID,
                            returnValue.AdditionalData,
                            eCheckPayment.ExternalSource
                            ) == -1 )
                        {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            wasUTL045Inserted = false;
                        }
                        else {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            wasUTL045Inserted = true;
                        }

                        // Insert the transaction regardless of whether the log entry failed because
                        // we already charged the CC.  We manage log entry failures reporting it to 
                        // the user below ...
                        if ( returnValue.WasApproved && eCheckPayment.InsertUTL045 ) {
                            // The shared ExternalAppDA is given this check's source and unique ID
                            // before any insert.
                            ExternalAppDA.ExternalSource = eCheckPayment.ExternalSource;
                            ExternalAppDA.ParameterId = eCheckPayment.UniqueId;

                            string utlInsertionResult = string.Empty;
                            // There is no fee branch for checks. The payment row is Amount minus
                            // donation, for example 100.00 with 15.00 donated posts 85.00, or the
                            // paramedic variant when ParamedicFee is set.
                            if ( !eCheckPayment.ParamedicFee ) {
                                utlInsertionResult = ExternalAppDA.InsertUTL045(
                                    eCheckPayment.PortalID,
                                    eCheckPayment.Key,
                                    eCheckPayment.CustomerNumber,
                                    eCheckPayment.AccountNumber,
                                    eCheckPayment.TransactionCode,
                                    ( eCheckPayment.Amount - eCheckPayment.DonationAmount ),
                                    returnValue.AdditionalData,
                                    "",
                                    eCheckPayment.ThirdParty,
                                    eCheckPayment.TransactionID,
                                    System.DateTime.Now);
                            }
                            else {
                                utlInsertionResult = ExternalAppDA.InsertUTL045_2( 
                                    eCheckPayment.PortalID,
                                    eCheckPayment.Key,
                                    eCheckPayment.CustomerNumber,
                                    eCheckPayment.AccountNumber,
                                    eCheckPayment.TransactionCode,
                                    ( eCheckPayment.Amount - eCheckPayment.DonationAmount ),
                                    returnValue.AdditionalData,
                                    "",
                                    eCheckPayment.ThirdParty,
                                    eCheckPayment.TransactionID,
                                    System.DateTime.Now,
                                    eCheckPayment.ParamedicFee,
                                    false);
                            }


                            // A donation above zero adds the same debit/credit pair as the card
                            // paths, using the check's trans codes.
                            if ( eCheckPayment.DonationAmount > 0.0 ) {
                                utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                    eCheckPayment.PortalID,
                                    eCheckPayment.Key,
                                    eCheckPayment.CustomerNumber,
                                    eCheckPayment.AccountNumber,
                                    eCheckPayment.DebitTransCode,
                                    -eCheckPayment.DonationAmount,
                                    returnValue.AdditionalData,
                                    "",
                                    eCheckPayment.ThirdParty,
                                    eCheckPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true );

                                utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                    eCheckPayment.PortalID,
                                    eCheckPayment.Key,
                                    eCheckPayment.CustomerNumber,
                                    eCheckPayment.AccountNumber,
                                    eCheckPayment.CreditTransCode,
                                    eCheckPayment.DonationAmount,
                                    returnValue.AdditionalData,
                                    "",
                                    eCheckPayment.ThirdParty,
                                    eCheckPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,true);
                            }
                            
                            // Only the last insert's text is examined; non-empty text is reported
                            // and clears the ledger flag.
                            if ( utlInsertionResult.Trim() != "" ) {
                                returnValue.ResultText += String.Format(" : {0} - {1}",
                                                                        Strings.INSERT_UTL045_FAIL, 
                                                                        utlInsertionResult.Trim() );
                                wasUTL045Inserted = false;
                            }
                        }
                    }else {
                        // "-5": the start entry failed, so no check was submitted.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = String.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED );
                    }
                }
            }
            catch ( Exception ex ) {
                // The error text uses PROCESS_ECHECK_ERR instead of the card error string.
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_ECHECK_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessECheck - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );

            return returnValue;
        }

        #endregion "ProcessECheck"
        #region "VoidPayment"
        /// <summary>
        /// Reverses an earlier payment identified by its Payflow PNREF in TransactionID. It writes
        /// a "TRV" start entry, asks GetTransactionRefundStatus whether the original can be voided
        /// or must be credited, and runs DoVoid or DoCredit. It then writes the outcome entry and,
        /// on approval, marks the ledger row PK_UTL045 as voided.
        /// </summary>
        public override PaymentAuthorizationReturn VoidPayment ( TransactionVoidParameter transactionVoid ) {
            // Set true by a written outcome entry and cleared if the ledger row update fails.
            bool wasUTL045Inserted = false;
            int fromTransactionsTableID = -1;
            
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();
            
            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(), TraceEventType.Information, "Information");

                if ( SetPaymentGatewayDA() && SetExternalAppDA( transactionVoid.PortalID ) ) {
                    // Customer and account numbers are blank. The original PNREF goes in the slot
                    // that payment start entries leave empty.
                    fromTransactionsTableID = PaymentGatewayDA.CreateLogEntry(
                        transactionVoid.PortalID,
                        transactionVoid.Key,
                            "", //CustomerNumber ... 
                            "", //AccountNumber ...
                            "S",
                        "TRV",
                        transactionVoid.ThirdParty,
                        "",
                        transactionVoid.BrowserInfo,
                        transactionVoid.Amount,
                        -1,
                        transactionVoid.TransactionID,
                        transactionVoid.ExternalSource
                    );

                    // Was there a problem logging???
                    if ( fromTransactionsTableID != -1 ) {
                        // Unlike the payment paths, ResultValue is not set to the start entry's ID
                        // here.
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( transactionVoid.PortalID );
                        // Missing connection settings return before the inquiry, with only the
                        // start entry written.
                        if (!connectionInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, wasUTL045Inserted);
                            return returnValue;
                        }

                        UserInfo user = 
                            new UserInfo( 
                                connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                                connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                                connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                                connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                        );

                        // The same user and connection objects serve the inquiry and the void or
                        // credit that follows.
                        PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);

                        // GetTransactionRefundStatus writes the inquiry's code and PNREF into
                        // returnValue. Invalid has no case, so those values stand, WasApproved
                        // stays as initialized and nothing is reversed.
                        switch ( GetTransactionRefundStatus(transactionVoid.TransactionID,
                                                            user,
                                                            connection,
                                                            ref returnValue )
                        ) {
                            // Already settled, so the money is returned with a credit against the
                            // original PNREF.
                            case TransactionRefundStatus.Creditable:
                                DoCredit( transactionVoid, user, connection, ref returnValue );
                                break;
                            // Not yet settled, so the original is voided.
                            case TransactionRefundStatus.Voidable:
                                DoVoid( transactionVoid, user, connection, ref returnValue );
                                break;
                        }

                        // The outcome entry links to this void's own start entry
                        // (fromTransactionsTableID) and records the void or credit PNREF in
                        // AdditionalData.
                        if ( PaymentGatewayDA.CreateLogEntry(
                            transactionVoid.PortalID,
                            transactionVoid.Key,
                            "", //CustomerNumber ... 
                            "", //AccountNumber ...
                            "A",
                            "TRV",
                            transactionVoid.ThirdParty,
                            returnValue.ResultCode.ToString(),
                            "[" + fromTransactionsTableID.ToString() + "] " + returnValue.AdditionalData,
                            transactionVoid.Amount,
                            fromTransactionsTableID,
                            returnValue.AdditionalData,
                            transactionVoid.ExternalSource
                            ) == -1 ) {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            wasUTL045Inserted = false;
                        }else{
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            wasUTL045Inserted = true;
                        }

                        // Only an approved void or credit updates the ledger row. The note joins
                        // TRAN_VOIDED with the current short date and long time in the server's
                        // culture.
                        if ( returnValue.WasApproved ) {
                            string voidMessage = string.Format("{0} [{1} {2}]",
                                Strings.TRAN_VOIDED,
                                System.DateTime.Now.ToShortDateString(),
                                System.DateTime.Now.ToLongTimeString());
                            // A false return adds failure text and clears the ledger flag, so the
                            // friendly text shows that the ledger row was not marked.
                            if( !ExternalAppDA.UpdateUTL045( transactionVoid.PK_UTL045, true, voidMessage ) ) {
                                returnValue.ResultText += String.Format(" : {0}", Strings.UPDATE_UTL045_FAIL);
                                wasUTL045Inserted = false;
                            }
                        }
                    }else{
                        // "-5": the start entry failed, so no inquiry or reversal ran.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = String.Format("{0}. {1}.", Strings.LOG_ENTRY_S_FAIL, Strings.TRAN_NOT_VOIDED);
                    }
                }
            }
            catch ( Exception ex ) {
                // The stack trace replaces ResultText; code and approval keep their values at the
                // time of the exception.
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.VOID_PAYMENT_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::VoidPayment - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );
            return returnValue;
        }

        /// <summary>
        /// Voids the original by its PNREF and writes the void's code and new PNREF into the
        /// caller's returnValue, replacing what the inquiry left there. WasApproved becomes true
        /// only for code "0".
        /// </summary>
        private void DoVoid(
            TransactionVoidParameter transactionVoid,
            UserInfo user,
            PayflowConnectionData connection,
            ref PaymentAuthorizationReturn returnValue
        ) {
            // The user and connection are logged only through Abbreviate, not in full; returnValue
            // is formatted through its ToString.
            StringBuilder sb = new StringBuilder().
                AppendFormat("transactionVoid = {0};", transactionVoid.ToString()).
                AppendFormat("user = {0};", DataUtilities.Abbreviate(user.ToString())).
                AppendFormat("connection = {0};", DataUtilities.Abbreviate(connection.ToString())).
                AppendFormat("returnValue = {0}", returnValue);
            DataUtilities.WriteLog("PFPPaymentAuthorization::DoVoid parameters: " + sb.ToString(), TraceEventType.Information, "Information");

            VoidTransaction trans = 
                new VoidTransaction( 
                    transactionVoid.TransactionID,
                    user,
                    connection,
                    PayflowUtility.RequestId);

            // A null response or TransactionResponse leaves the inquiry's code and PNREF in
            // returnValue, so approval then depends on the inquiry code.
            Response resp = trans.SubmitTransaction();

            if ( resp != null ) {
                TransactionResponse trxnResponse = resp.TransactionResponse;
                if ( trxnResponse != null ) {
                    returnValue.ResultCode = trxnResponse.Result.ToString();
                    returnValue.AdditionalData = trxnResponse.Pnref;
                }
            }

            // Was there a failure?
            bool lookedUp = LookupResponseDescription( transactionVoid.ThirdParty, transactionVoid.PortalID, ref returnValue );
            // A successful code appends TRAN_COMPLETED with no separator on this path; an unknown
            // failing code is quoted with a request to contact support.
            if ( !lookedUp ) {
                // We didn't find a matching response code in the text file.  Log an entry with our value.
                if (returnValue.ResultCode.Equals("0"))
                {
                    returnValue.ResultText += Strings.TRAN_COMPLETED;
                }else {
                    returnValue.ResultText += String.Format( "{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                }
            }

            // Approval follows the code alone: "0" approves, anything else declines.
            if ( returnValue.ResultCode.Equals( "0" ) ) {
                returnValue.WasApproved = true;
            }
            else {
                returnValue.WasApproved = false;
            }
        }

        /// <summary>
        /// Same flow as DoVoid, but issues a CreditTransaction against the original PNREF for a
        /// transaction already settled. transactionVoid.Amount is not passed to the credit.
        /// </summary>
        private void DoCredit(
            TransactionVoidParameter transactionVoid, 
            UserInfo user,
            PayflowConnectionData connection,
            ref PaymentAuthorizationReturn returnValue
        ) {
            StringBuilder sb = new StringBuilder().
                AppendFormat("transactionVoid = {0};", transactionVoid.ToString()).
                AppendFormat("user = {0};", DataUtilities.Abbreviate(user.ToString())).
                AppendFormat("connection = {0};", DataUtilities.Abbreviate(connection.ToString())).
                AppendFormat("returnValue = {0}", returnValue);
            DataUtilities.WriteLog("PFPPaymentAuthorization::DoCredit parameters: " + sb.ToString(), TraceEventType.Information, "Information");

            CreditTransaction trans = 
                new CreditTransaction( 
                    transactionVoid.TransactionID,
                    user,
                    connection,
                    PayflowUtility.RequestId);

            // A missing response leaves the inquiry's code and PNREF in returnValue.
            Response resp = trans.SubmitTransaction();

            if ( resp != null ) {
                TransactionResponse trxnResponse = resp.TransactionResponse;
                if ( trxnResponse != null ) {
                    returnValue.ResultCode = trxnResponse.Result.ToString();
                    returnValue.AdditionalData = trxnResponse.Pnref;
                }
            }

            // Was there a failure?
            bool lookedUp = LookupResponseDescription( transactionVoid.ThirdParty, transactionVoid.PortalID, ref returnValue );
            // On this path the success text uses the " : " separator, unlike DoVoid.
            if ( !lookedUp ) {
                // We didn't find a matching response code in the text file.  Log an entry with our value.
                if (returnValue.ResultCode.Equals("0"))
                {
                    returnValue.ResultText += String.Format(" : {0}", Strings.TRAN_COMPLETED);
                }else {
                    returnValue.ResultText += String.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                }
            }

            // Approval follows the credit's code: only "0" approves.
            if ( returnValue.ResultCode.Equals( "0" ) ) {
                returnValue.WasApproved = true;
            }
            else {
                returnValue.WasApproved = false;
            }
        }
        #endregion "VoidPayment"
        #region "SubmitTransaction"
        
        /// <summary>
        /// Builds the card tender from the decrypted card fields and submits the transaction named
        /// by transactionType. It also writes FirstName and LastName into invoice.BillTo, so the
        /// caller's invoice must already hold a BillTo. It returns the SDK Response, or null when
        /// no case matches.
        /// </summary>
        private Response SubmitTransaction( CreditCardPaymentParameter CreditCardPayment,
                                           UserInfo User, 
                                           PayflowConnectionData Connection,
                                           Invoice invoice,
                                           CreditCardTransactionType transactionType ) {
            
            PayPal.Payments.DataObjects.CreditCard cc;

            // Unscramble away the encrypted text that is sent to us.
            string creditCardNumber = DecryptString(CreditCardPayment.CreditCardNumber, 
                                                    CreditCardPayment.PortalID,
                                                   CreditCardPayment.Key, 
                                                   CreditCardPayment.ExternalSource);
           
            // Each encrypted field is decrypted with the same portal ID, key and external source
            // as the card number above.
            string expirationDate = DecryptString(CreditCardPayment.ExpiryDate, 
                                                    CreditCardPayment.PortalID,
                                                   CreditCardPayment.Key, 
                                                   CreditCardPayment.ExternalSource);            

            string cardHolderName = DecryptString(CreditCardPayment.CardHolderName, 
                                                    CreditCardPayment.PortalID,
                                                   CreditCardPayment.Key, 
                                                   CreditCardPayment.ExternalSource);

            string cvv2 = DecryptString(CreditCardPayment.CVV2, 
                                                    CreditCardPayment.PortalID,
                                                   CreditCardPayment.Key, 
                                                   CreditCardPayment.ExternalSource);        

            /* Payflow Pro API takes only one 'Name' while this service uses 
             * last name and first name.  Split them apart ...
             */
            cardHolderName = cardHolderName.Trim();
            // The name is split at its first space. For example, "First Middle Last" gives
            // FirstName "First" and LastName "Middle Last". The Trim above keeps a leading space
            // from producing position 0.
            int iter = cardHolderName.IndexOf(" ");
            if ( iter > 0 ) {
                // Set firstName
                invoice.BillTo.FirstName = cardHolderName.Substring(0, iter).Trim();
                // Get the last name
                invoice.BillTo.LastName = cardHolderName.Substring( iter + 1).Trim();
            }else {
                // With no space, or an empty name, FirstName is empty and the whole name goes to
                // LastName.
                invoice.BillTo.FirstName = "";
                invoice.BillTo.LastName = cardHolderName;
            }

            bool isSendEmailForEmptyExpiryDate = false;
            // The alert is off unless the isSendEmailForEmptyExpiryDate setting exists and equals
            // "TRUE" after upper-casing, so "true" and "True" also enable it.
            if ( ConfigurationManager.AppSettings["isSendEmailForEmptyExpiryDate"] != null &&
                ( ConfigurationManager.AppSettings["isSendEmailForEmptyExpiryDate"].ToUpper() == "TRUE" ) ) {
                    isSendEmailForEmptyExpiryDate = true;
            }

            if ( isSendEmailForEmptyExpiryDate ) {
                // The alert fires for an empty decrypted expiry or one equal to the other fixed
                // value compared here. The card is still submitted afterwards; the alert does not
                // stop the transaction.
                if ( expirationDate == string.Empty || expirationDate == "00/ar" ) {
                    String msgBody = "Empty expiry date has been submitted to PayPal.  \r\n";
                    // The alert body and the error log line carry the card holder name and the
                    // expiry value as decrypted.
                    msgBody += String.Format("CardHolderName: {0}  ExpiryDate: {1}  \r\n", cardHolderName, expirationDate);
                    DataUtilities.WriteLog("PFPPaymentAuthorization::SubmitTransaction:  " + msgBody,
                                           TraceEventType.Error,
                                           "Error");
                    SendAlertEmail(msgBody);
                }
            }

            /* We're good to make a credit card transaction so let's try ...
             */
            cc = new PayPal.Payments.DataObjects.CreditCard(creditCardNumber,expirationDate);
            // After the CVV2 and name are copied into the card object, the locals are cleared and
            // set to null. cc and tend are dropped the same way, leaving no local references to
            // the card data.
            cc.Cvv2 = cvv2;
            cc.Name = cardHolderName;
            cvv2 = string.Empty;
            cvv2 = null;
            cardHolderName = string.Empty;
            cardHolderName = null;

            CardTender tend = new CardTender(cc);
            cc = null;

            Response response = null;

            // Authorization and Sale use the SDK's typed transactions, and ValidateAccount builds
            // a BaseTransaction with type "A". Capture matches no case, so response stays null.
            switch ( transactionType ) {
                case CreditCardTransactionType.Authorization:
                    AuthorizationTransaction authTrans = 
                        new AuthorizationTransaction(
                            User,
                            Connection, 
                            invoice,
                            tend,
                            PayflowUtility.RequestId);
                    // A fresh request ID is taken from PayflowUtility.RequestId for each
                    // transaction built here.
                    response = authTrans.SubmitTransaction();               
                    authTrans = null;
                    break;
                case CreditCardTransactionType.Sale:
                    SaleTransaction saleTrans = 
                        new SaleTransaction(
                            User,
                            Connection,
                                invoice,
                            tend,
                            PayflowUtility.RequestId );        
                    response = saleTrans.SubmitTransaction();                                                
                    saleTrans = null;
                    break;
                case CreditCardTransactionType.ValidateAccount:
                    BaseTransaction validateAccountTrans = 
                        new BaseTransaction(
                            "A",
                            User,
                            Connection,
                            invoice,
                            tend,
                            PayflowUtility.RequestId );        
                    response = validateAccountTrans.SubmitTransaction();                                                
                    validateAccountTrans = null;
                    break;
            }

            tend = null;

            return response;
        }
        /// <summary>
        /// Use SMTP to send an alert email.  The smtpServer is obtained from the web.config appsettings.  Check the web.config file
        /// for more info.  This functionality was added to alert Customer Support Operations when expiration dates are blank or Empty 
        /// as noted by a defect found in SAN-142.
        /// </summary>
        /// <param name="msgBody"></param>
        private void SendAlertEmail( String msgBody) {
            try {
                string smtpServer = ConfigurationManager.AppSettings["smtpServer"];
                string emailAddressFrom = ConfigurationManager.AppSettings["emailAddressFrom"];
                string emailAddressesTo = ConfigurationManager.AppSettings["emailAddressesTo"];
                string emailSubject = ConfigurationManager.AppSettings["emailSubject"];
               
                // All four settings, smtpServer, emailAddressFrom, emailAddressesTo and
                // emailSubject, must be non-empty. If any is missing, the values are logged and no
                // mail is sent.
                if ( String.IsNullOrEmpty(smtpServer) || String.IsNullOrEmpty(emailAddressFrom) || String.IsNullOrEmpty(emailAddressesTo) || String.IsNullOrEmpty(emailSubject) ) {
                    string errorMsg = "PFPPaymentAuthorization::SendAlertEmail - unable to sent email due to invalid web.config setup.  smtpServer: ({0}) emailAddressFrom: ({1})  emailAddressesTo: ({2})  emailSubject: ({3})";
                    errorMsg = String.Format(errorMsg, smtpServer, emailAddressFrom, emailAddressesTo, emailSubject);
                    DataUtilities.WriteLog(errorMsg,
                                                TraceEventType.Error,
                                                "Error");
                }else {
                    // The message and the client are both disposed by the using blocks once Send
                    // returns or throws.
                    using ( MailMessage mailMessage = new MailMessage() )
                    using ( SmtpClient smtpClient = new SmtpClient(smtpServer) ) {
                        mailMessage.From = new MailAddress(emailAddressFrom);
                        mailMessage.Subject = emailSubject;
                        mailMessage.Body = msgBody;

                        // support user sending to multiple users separated by a semicolon.
                        string[] emails = emailAddressesTo.Split(';');
                        // The recipient setting is split on ';', so two addresses separated by a
                        // semicolon give two recipients. An empty piece, as from a trailing ';',
                        // makes MailAddress throw, and the catch below logs it with nothing sent.
                        foreach ( String emailTo in emails ) {
                            mailMessage.To.Add(new MailAddress(emailTo));
                        }

                        smtpClient.Send(mailMessage);
                    }
                }

            }
            catch (Exception ex) {
                    // Every exception is caught and logged here, so a mail problem does not
                    // interrupt SubmitTransaction.
                    DataUtilities.WriteLog("PFP::SendAlertEmail - Error: " + ex.Message,
                                          TraceEventType.Error,
                                         "Error");
            }
        }
        #endregion "SubmitTransaction"
        #region "CreateCCRecurringToken"
        /// <summary>
        /// This creates a recurring 'token' for credit cards type payments.  There are three types of recurring payments: ACH,
        /// Credit Card and Check that are each implemented in their own respective CreateXXRecurringToken interface methods
        /// where XX is the payment instrument type.  This method implements the CreateCCRecurringToken as a means to 
        /// acquire an account on file with the PFP backend.  
        /// </summary>
        /// <param name="CreditCardPayment">Details about the payment used to tie a recurring token to a specific payment</param>
        /// <returns>PaymentAuthorizationReturn</returns>
        public override PaymentAuthorizationReturn CreateCCRecurringToken ( CreditCardPaymentParameter CreditCardPayment ) {
            // No start or outcome log entries are written on this path, and the data-access
            // objects are not set up.
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();
            // The friendly text starts empty and is set only on a connection failure or when the
            // final code is not "0".
            returnValue.UserFriendlyResultText = String.Empty;
            
            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::CreateCCRecurrentProfile parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");

                PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( CreditCardPayment.PortalID );
                // Missing connection settings return before any request, with the friendly text
                // built from an unapproved state.
                if (!connectionInfo.IsFilled) {
                    returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                    returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, false);
                    return returnValue;
                }

                DataUtilities.WriteLog("PFPPaymentAuthorization::CreateCCRecurrentProfile PFP info: " +
                    $"User: {DataUtilities.Abbreviate(connectionInfo.Id4)} Key: {DataUtilities.Abbreviate(connectionInfo.Id1)} Password: {DataUtilities.Abbreviate(connectionInfo.Id2)}",
                    TraceEventType.Information,
                    "Information");

                UserInfo user = 
                    new UserInfo( 
                        connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                        connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                        connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                        connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                );

                PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);
                    
                Invoice invoice = new Invoice();
                // The ValidateAccount request is sent with an amount of 0.
                Currency amt = new Currency( System.Convert.ToDecimal(0) );
                invoice.Amt = amt;                        
                BillTo billTo = new BillTo();
                billTo.Street = CreditCardPayment.Address;
                billTo.City = CreditCardPayment.City;
                billTo.Zip = CreditCardPayment.ZIPCode;
                billTo.Email = CreditCardPayment.eMail;
                invoice.BillTo = billTo;
                invoice.Comment1 = CreditCardPayment.Comment1;
                invoice.Comment2 = CreditCardPayment.Comment2;
                // The card fields go through the same decryption and name split as a payment.
                Response trans = SubmitTransaction( CreditCardPayment, user, connection, invoice, CreditCardTransactionType.ValidateAccount );

                // Get results of the transaction
                if ( trans != null )
                {
                    TransactionResponse resp = trans.TransactionResponse;

                    if ( resp != null )
                    {
                        returnValue.ResultCode = resp.Result.ToString();
                        // Here the PNREF goes into ResultValue, not AdditionalData; it is the
                        // value the caller receives for this validation.
                        returnValue.ResultValue = resp.Pnref;
                        returnValue.AuthCode = resp.AuthCode;
                    }
                }

                // Any non-"0" code is logged as an error before the "12" fallback is considered.
                if ( !returnValue.ResultCode.Equals("0") ) {
                    DataUtilities.WriteLog(
                        String.Format("PFPPaymentAuthorization::CreateCCRecurrentProfile - ValidateAccount failed with response of {0}",returnValue.ResultCode),
                            TraceEventType.Error,
                            "Error");
                }

                // Response code 12 indicates that the acount isn't set up for ValidateAccount transactions.  One technique to help
                // mitigate the fact that the account (e.g., CC) isn't set up for "A" (i.e., account creation) transactions is to
                // authorize a small amount and to void the transaction if the authorization is good.
                if ( returnValue.ResultCode.Equals( "12" ) ) {
                    DataUtilities.WriteLog("PFPPaymentAuthorization::CreateCCRecurrentProfile - Trying authorization/void technique",
                        TraceEventType.Error,
                        "Error");

                    trans = null;
                    // The ValidateAccount result is discarded by starting from a fresh return
                    // object before the fallback authorization.
                    returnValue = InitializeReturnValue();
                    returnValue.UserFriendlyResultText = String.Empty;
                    // new decimal(1) makes the fallback authorization 1.00, reusing the same
                    // invoice and BillTo.
                    amt = new Currency(new decimal(1));
                    invoice.Amt = amt;                        
                    
                    // The fallback authorization's PNREF and code replace those of the failed
                    // validation.
                    trans = SubmitTransaction( CreditCardPayment, user, connection, invoice, CreditCardTransactionType.Authorization );

                    // Get results of the transaction
                    if ( trans != null )
                    {
                        TransactionResponse resp = trans.TransactionResponse;

                        if ( resp != null )
                        {
                            returnValue.ResultCode = resp.Result.ToString();
                            returnValue.ResultValue = resp.Pnref;
                            returnValue.AuthCode = resp.AuthCode;
                        }

                        // Authorization transaction submitted,, so void it immediately.
                        string newResultCode = "";
                        VoidTransaction voidTrans = null;
                        // The authorization is voided by the PNREF now in ResultValue, whether or
                        // not it was approved.
                        voidTrans = new VoidTransaction(returnValue.ResultValue,user,connection,PayflowUtility.RequestId);
                        Response voidResponse = voidTrans.SubmitTransaction();

                        // newResultCode stays empty when no response arrives. The check below
                        // treats that as a failed void, which is only logged and leaves ResultCode
                        // unchanged.
                        if ( voidResponse != null ){
                            if ( voidResponse.TransactionResponse != null )
                                newResultCode = voidResponse.TransactionResponse.Result.ToString();
                        }

                        if ( newResultCode.Equals("0")) {
                            returnValue.ResultText += String.Format(" : {0}","Transaction successfully voided "); // don't localize - isn't viewable by user
                        }else {
                            DataUtilities.WriteLog(
                                String.Format("PFPPaymentAuthorization::CreateCCRecurrentProfile - void failed?  Result Code: {0}",newResultCode),
                                TraceEventType.Error,
                                "Error");
                        }
                    }
                } 

                // The outcome rests on the ValidateAccount code, or on the fallback authorization
                // code after a "12"; the void result has no effect. For example, ValidateAccount
                // "12", authorization "0" and void "1" still end approved.
                if ( !returnValue.ResultCode.Equals("0") ) {
                    returnValue.WasApproved = false;
                    returnValue.ResultText += String.Format(" : {0}","Transaction authorization failed");
                    // A failed validation gets the fixed CC_RECURRENT_PROFILE_FAILED text instead
                    // of one built from flags.
                    returnValue.UserFriendlyResultText = Strings.CC_RECURRENT_PROFILE_FAILED;
                    return returnValue;
                }

                returnValue.WasApproved = true;
                returnValue.ResultText += String.Format(" : {0}","Transaction successfully authorized ");

            }
            catch (Exception ex) {
                // The stack trace replaces ResultText; other fields keep the values they had at
                // the time of the exception.
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::CreateCCRecurrentProfile - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            return returnValue;
        }

        #endregion "CreateCCRecurringToken"
        #region "UpdateCCRecurringToken"
        /// <summary>
        /// This updates a credit card recurring 'token.'  Refer to notes in CreateCCRecurringToken for more
        /// information and refer to CreateCCRecurringToken for more information.
        /// </summary>
        /// <param name="CreditCardPayment">See CreateCCRecurringToken for details</param>
        /// <returns>PaymentAuthorizationReturn containing the results of the CC ValidateAccount call</returns>
        public override PaymentAuthorizationReturn UpdateCCRecurringToken ( CreditCardPaymentParameter CreditCardPayment ) {
                DataUtilities.WriteLog("PFPPaymentAuthorization::UpdateCCRecurringToken parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");
                // Updating runs the same validation as creating. A new PNREF is returned in
                // ResultValue, and nothing here refers to the earlier token.
                PaymentAuthorizationReturn returnValue = CreateCCRecurringToken( CreditCardPayment );
                return returnValue;
        }
        #endregion UpdateCCRecurringToken
        #region "ProcessRecurringCreditCard"
        /// <summary>
        /// Handle the processing of a recurring credit card payment resulting from the parameters passed to the service
        /// in the ProcessRecurringCreditCard call.
        /// </summary>
        /// <param name="CreditCardPayment">RecurringPaymentParameter</param>
        /// <returns>PaymentAuthorizationReturn</returns>
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard (RecurringPaymentParameter CreditCardPayment ) {
            // Same flags and gating as the single card payment, but the charge refers to a stored
            // transaction instead of card fields.
            bool wasUTL045Inserted = false;
            int transactionsTableID = -1;
            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            try
            {
                DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessRecurrentCreditCard parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");

                if ( SetPaymentGatewayDA() && SetExternalAppDA( CreditCardPayment.PortalID ) ) {
                    // Check to see if the fees are being charged by this utility or using a Utility fee
                    bool feesChargedByUtility = AreFeesChargedByUtility();
                    
                    // if fees are charged by this utility and is being passed as an argument, we need to charge it as well
                    double transAmount = CreditCardPayment.Amount;
                    // A utility fee is added to the charge; for example 40.00 plus 1.50 charges
                    // 41.50.
                    if ( feesChargedByUtility ) {
                        transAmount += CreditCardPayment.FeeAmount;
                    }

                    // The start entry uses "S", "TRC" and link -1; its ID becomes the payment's
                    // TransactionID.
                    transactionsTableID = PaymentGatewayDA.CreateLogEntry(
                        CreditCardPayment.PortalID,
                        CreditCardPayment.Key,
                        CreditCardPayment.CustomerNumber,
                        CreditCardPayment.AccountNumber,
                        "S",
                        "TRC",
                        CreditCardPayment.ThirdParty,
                        "",
                        CreditCardPayment.BrowserInfo,
                        transAmount,
                        -1,
                        "",
                        CreditCardPayment.ExternalSource
                    );    
                    
                    // populate the IDs used...
                    CreditCardPayment.TransactionID = transactionsTableID;

                    // The reference charge is sent only after the start entry was written.
                    if ( transactionsTableID != -1 ) {
                        /* Successful log of entry so let's process the authorization */
                        returnValue.ResultValue = transactionsTableID.ToString();
                        returnValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;
                        
                        PaymentGatewayConnectionInfo connectionInfo = DataUtilities.GetPaymentGatewayConnectionInfo( CreditCardPayment.PortalID );
                        // Missing connection settings return before the charge, with only the
                        // start entry written.
                        if (!connectionInfo.IsFilled)
                        {
                            returnValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
                            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText(returnValue.WasApproved, wasUTL045Inserted);
                            return returnValue;
                        }
                        
                        DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessRecurrentCreditCard PFP info: " +
                            $"User: {DataUtilities.Abbreviate(connectionInfo.Id4)} Key: {DataUtilities.Abbreviate(connectionInfo.Id1)} Password: {DataUtilities.Abbreviate(connectionInfo.Id2)}", 
                            TraceEventType.Information,
                            "Information");

                        UserInfo user = 
                            new UserInfo( 
                                connectionInfo.Id4 /*merchLogin      merchant user defined to access this site (Login ID created for the Payflow Pro account)*/,
                                connectionInfo.Id1 /*partner             partner ID (value = 'TestPRO' for test account / value = 'PayPal' for production)*/,
                                connectionInfo.Id3 /*vendor              host supplied merchant id (receipt of server setup form)*/,
                                connectionInfo.Id2 /*merchPasswd     user defined password to access this account on this site*/
                        );

                        PayflowConnectionData connection = new PayflowConnectionData(connectionInfo.Url1 /*url*/);
                    
                        // The invoice carries only the amount and comments. No BillTo is set, and
                        // no card data is decrypted on this path.
                        Invoice invoice = new Invoice();
                        Currency amt = new Currency( System.Convert.ToDecimal(transAmount) );
                        invoice.Amt = amt;                        
                        invoice.Comment1 = CreditCardPayment.Comment1;
                        invoice.Comment2 = CreditCardPayment.Comment2;

                        // Tender type "C" with a null payment device, because the card is
                        // identified by the referenced transaction instead.
                        BaseTender bTender = new BaseTender("C", null);

                        // A ReferenceTransaction of type "S" charges the invoice amount against
                        // the earlier PNREF held in RecurringID.
                        ReferenceTransaction refTrans = 
                            new ReferenceTransaction(
                                "S",
                                CreditCardPayment.RecurringID,
                                user,
                                connection,
                                invoice,
                                bTender,
                                PayflowUtility.RequestId);        
                        Response response = refTrans.SubmitTransaction();

                        if ( response != null ) {
                            TransactionResponse resp = response.TransactionResponse;
                            if ( resp != null ) {
                                returnValue.ResultCode = resp.Result.ToString();
                                returnValue.AdditionalData = resp.Pnref;
                                returnValue.AuthCode = resp.AuthCode;
                            }
                        }
                        
                        // Was there a failure?
                        bool lookedUp = LookupResponseDescription( CreditCardPayment.ThirdParty, CreditCardPayment.PortalID, ref returnValue );
                       
                        // For an unknown code the appended text names it; a successful code
                        // appends TRAN_COMPLETED with a separator.
                        if ( !lookedUp ) {
                            // We didn't find a matching response code.  Log an entry with our value.
                            if (returnValue.ResultCode.Equals("0"))
                            {
                                returnValue.ResultText += String.Format(" : {0}", Strings.TRAN_COMPLETED);
                            }else {
                                returnValue.ResultText += String.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                            }
                        }
                        
                        // Only "0" approves the recurring charge.
                        if ( returnValue.ResultCode.Equals( "0" ) ) {
                            returnValue.WasApproved = true;
                        }else {
                            returnValue.WasApproved = false;
                        }

                        /* Log the result of the attempt to charge the card */

                            if ( PaymentGatewayDA.CreateLogEntry(
                               CreditCardPayment.PortalID,
                               CreditCardPayment.Key,
                               CreditCardPayment.CustomerNumber,
                               CreditCardPayment.AccountNumber,
                               "A",
                               "TRC",
                               CreditCardPayment.ThirdParty,
                               returnValue.ResultCode.ToString(),
                               "[" + CreditCardPayment.TransactionID.ToString() + "] " + returnValue.AdditionalData,
                               transAmount,
                               CreditCardPayment.TransactionID,
                               returnValue.AdditionalData,
                               CreditCardPayment.ExternalSource
                             ) == -1 ) {
                            // A failed outcome entry only adds text; the charge stands and the
                            // ledger step below still runs if approved.
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            wasUTL045Inserted = false;
                        }else {
                            returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            wasUTL045Inserted = true;
                        }

                        // Insert the transaction regardless of whether the log entry failed because
                        // we already charged the CC.  We manage log entry failures reporting it to 
                        // the user below ...
                        if ( returnValue.WasApproved && CreditCardPayment.InsertUTL045 ) {
                            // Only the fee split applies on this path: there are no paramedic or
                            // donation rows, and the full Amount is posted. For example, Amount
                            // 40.00 without utility fees posts 40.00.
                            String utlInsertionResult = String.Empty;

                            if ( !feesChargedByUtility ) {
                                    utlInsertionResult = ExternalAppDA.InsertUTL045(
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
                                        System.DateTime.Now);
                            }
                            else{
                                // With utility fees the row posts transAmount, for example 41.50.
                                // The next insert offsets the fee with a -1.50 row under the "LNK"
                                // fee code.
                                utlInsertionResult = ExternalAppDA.InsertUTL045(
                                    CreditCardPayment.PortalID, 
                                    CreditCardPayment.Key, 
                                    CreditCardPayment.CustomerNumber, 
                                    CreditCardPayment.AccountNumber, 
                                    CreditCardPayment.TransactionCode, 
                                    transAmount, 
                                    returnValue.AdditionalData, 
                                    "", 
                                    CreditCardPayment.ThirdParty, 
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now
                                );

                                String cCConvenienceFeeTransCode = ExternalAppDA.GetTransCodeForCCConvenienceFee("LNK");

                                utlInsertionResult = ExternalAppDA.InsertUTL045_2(
                                    CreditCardPayment.PortalID,
                                    CreditCardPayment.Key,
                                    CreditCardPayment.CustomerNumber,
                                    CreditCardPayment.AccountNumber,
                                    cCConvenienceFeeTransCode,
                                    -CreditCardPayment.FeeAmount,
                                    returnValue.AdditionalData,
                                    "",
                                    CreditCardPayment.ThirdParty,
                                    CreditCardPayment.TransactionID,
                                    System.DateTime.Now,
                                    false,
                                    false );
                            }

                            // Non-empty text from the last insert is reported and clears the
                            // ledger flag.
                            if ( utlInsertionResult.Trim() != "" ) {
                                returnValue.ResultText += String.Format(" : {0} - {1}",Strings.INSERT_UTL045_FAIL, utlInsertionResult.Trim() );
                                wasUTL045Inserted = false;
                            }
                        }
                    } else {
                        // "-5": the start entry failed, so no charge was sent.
                        returnValue.ResultCode = "-5";
                        returnValue.ResultText = String.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED );
                    }
                }
            }
            catch ( Exception ex ) {
                returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString() );
                DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessRecurrentCreditCard - Error: " + ex.Message, TraceEventType.Error, "Error");
            }
            finally {
            }

            returnValue.UserFriendlyResultText = BuildUserFriendlyResultText( returnValue.WasApproved, wasUTL045Inserted );

            return returnValue;
        }
        #endregion "ProcessRecurringCreditCard"

        #region "RefundPayment"
        /// <summary>
        /// Runs an inquiry on the original PNREF and classifies the result from OrigResult,
        /// DateToSettle and SettleDate. It also writes the inquiry's code and PNREF into
        /// returnValue, and VoidPayment keeps those when no reversal follows.
        /// </summary>
        private TransactionRefundStatus GetTransactionRefundStatus(
            string thirdPartyTransactionID,
            PayPal.Payments.DataObjects.UserInfo user,
            PayPal.Payments.DataObjects.PayflowConnectionData connection,
            ref Advanced.WebService.PaymentGateway.DataProvider.PaymentAuthorizationReturn returnValue
        ) {
            // Calling ToString on a null thirdPartyTransactionID throws before any inquiry;
            // VoidPayment's catch then handles it.
            StringBuilder sb = new StringBuilder().
                AppendFormat("thirdPartyTransactionID = {0};", thirdPartyTransactionID.ToString()).
                AppendFormat("user = {0};", DataUtilities.Abbreviate(user.ToString())).
                AppendFormat("connection = {0};", DataUtilities.Abbreviate(connection.ToString())).
                AppendFormat("returnValue = {0}", returnValue);
            DataUtilities.WriteLog("PFPPaymentAuthorization::GetTransactionRefundStatus parameters: " + sb.ToString(), TraceEventType.Information, "Information");

            // Starts as Invalid so that a missing response, or a failed original, returns Invalid.
            TransactionRefundStatus trs = TransactionRefundStatus.Invalid; 
            InquiryTransaction inqTrans = new InquiryTransaction(thirdPartyTransactionID, user, connection, PayflowUtility.RequestId);
            // The inquiry is submitted with verbosity "MEDIUM" and reads OrigResult, RespMsg,
            // DateToSettle and SettleDate from the response.
            inqTrans.Verbosity = "MEDIUM";
            Response resp = inqTrans.SubmitTransaction();

            if ( resp != null ) {
                TransactionResponse trxnResponse = resp.TransactionResponse;
                if ( trxnResponse != null ) {
                    returnValue.ResultCode = trxnResponse.Result.ToString();
                    returnValue.AdditionalData = trxnResponse.Pnref;

                    // If the original's result is not "0", ResultText is replaced with not-found
                    // text that quotes OrigResult in slot {3} and RespMsg in slot {4}, and the
                    // status stays Invalid.
                    if ( !trxnResponse.OrigResult.Equals("0") ) {
                        returnValue.ResultText = string.Format("{0}: {1} = {3}, {2} = {4}.",
                            Strings.TRAN_NOT_FOUND,
                            Strings.RESPONSE_CODE,
                            Strings.RESPONSE_TEXT,
                            trxnResponse.OrigResult,
                            trxnResponse.RespMsg );
                    }
                    else if ( !string.IsNullOrEmpty( trxnResponse.DateToSettle ) ) {
                        // With DateToSettle set, a non-empty SettleDate gives Creditable and an
                        // empty one gives Voidable. For example, DateToSettle set with SettleDate
                        // empty returns Voidable.
                        if ( !string.IsNullOrEmpty( trxnResponse.SettleDate ) )
                            trs = TransactionRefundStatus.Creditable;
                        else
                            trs = TransactionRefundStatus.Voidable;
                    }
                    else {
                        // No DateToSettle on an otherwise successful original gives Invalid, so
                        // VoidPayment reverses nothing.
                        trs = TransactionRefundStatus.Invalid;
                    }
                }
            }

            return trs;
        }
        #endregion "RefundPayment"

        #region "Operations Payflow Pro does not offer"
        /// <summary>
        /// Each operation in this region throws NotImplementedException, so callers must not route
        /// these requests to this gateway.
        /// </summary>
        public override PaymentAuthorizationReturn RefundPayment () {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn ProcessRecurringCheck ( RecurringPaymentParameter eCheckPayment ) {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn DeleteCCRecurringToken ( CreditCardPaymentParameter CreditCardPayment ) {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn CreateCheckRecurringToken ( ECheckPaymentParameter eCheckPayment ) {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn UpdateCheckRecurringToken ( ECheckPaymentParameter eCheckPayment ) {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn DeleteCheckRecurringToken ( ECheckPaymentParameter eCheckPayment ) {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn GetAuthorizationCode () {
            throw new NotImplementedException();
        }
        public override PaymentAuthorizationReturn GetTransactionStatus ( int portalId, string origTransactionId ) {
            throw new NotImplementedException();
        }
        #endregion "Operations Payflow Pro does not offer"

        #region "GetAuthorizationType"
        /// <summary>
        /// Identifies this implementation by returning code "0", value "0" and the class name as
        /// text; no gateway or database call is made.
        /// </summary>
        public override Advanced.WebService.PaymentGateway.DataProvider.PaymentAuthorizationReturn GetAuthorizationType () {
            DataUtilities.WriteLog("PFPPaymentAuthorization::GetAuthorizationType parameters: <no parameters>", TraceEventType.Information, "Information");
            return new PaymentAuthorizationReturn() {
                ResultCode = "0",
                ResultValue = "0",
                ResultText = "PFPPaymentAuthorization"
            };
        }
        #endregion "GetAuthorizationType"
        #region "FixMissingUTL045Recs"
        public override Advanced.WebService.PaymentGateway.DataProvider.PaymentAuthorizationReturn FixMissingUTL045Recs (
            int PortalID, 
            string Key, 
            DateTime MinDate, 
            DateTime MaxDate, 
            string TransactionCode
        ) {
            // Logs every argument, including Key in full, and then returns
            // default(PaymentAuthorizationReturn).
            StringBuilder sb = new StringBuilder().
                AppendFormat("PortalID = {0};", PortalID.ToString()).
                AppendFormat("Key = {0};", Key).
                AppendFormat("MinDate = {0};", MinDate.ToString()).
                AppendFormat("MaxDate = {0};", MaxDate.ToString()).
                AppendFormat("TransactionCode = {0}", TransactionCode);
            DataUtilities.WriteLog("PFPPaymentAuthorization::FixMissingUTL045Recs parameters: " + sb.ToString(), TraceEventType.Information, "Information");
            return default(PaymentAuthorizationReturn);
        }
        #endregion "FixMissingUTL045Recs"
    
        #region "Method added as part of refactoring on 26th Oct 2012"

        #region "ProcessReturn"
        /// <summary>
        /// Process the result values returned for a transaction: validate the key, read the stored
        /// parameters, record the outcome and insert the payment when it was approved.
        /// </summary>
        /// <param name="input">See the interface description for more details</param>
        /// <returns>PaymentAuthorizationReturn</returns>
        public override PaymentAuthorizationReturn ProcessReturn (
            ProcessPayment input
        ) {
            // Unlike the other payment paths, no start entry is written here. The outcome entry
            // links to input.TransactionID, and result values come from input.AuthorizationValues
            // rather than from a Payflow request made by this class.
            DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessReturn - Start: ", TraceEventType.Information, "Information");

            PaymentAuthorizationReturn returnValue = InitializeReturnValue();

            // An invalid key sets "-1" and "Invalid Key" and dumps the input fields and every
            // authorization value to the error log. The "0" test below then skips all processing.
            if ( DataUtilities.IsValidKey(input.PortalID,input.Key) ) {
                returnValue.ResultCode = "0";
            }else {
                returnValue.ResultCode = "-1";
                returnValue.ResultValue = "Invalid Key";
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(String.Format("Account: {0}",input.Account));
                sb.AppendLine(String.Format("Amount: {0}",input.Amount));
                sb.AppendLine(String.Format("Customer: {0}",input.Customer));
                sb.AppendLine(String.Format("InsertUTL045: {0}",input.InsertUTL045));
                sb.AppendLine(String.Format("Key: {0}",input.Key));
                sb.AppendLine(String.Format("PortalID: {0}",input.PortalID));
                sb.AppendLine(String.Format("TransactionCode: {0}",input.TransactionCode));
                sb.AppendLine(String.Format("TransactionID: {0}",input.TransactionID));
                sb.AppendLine("---------------------");

                foreach ( PaymentParameterList vp in input.AuthorizationValues ) {
                        PaymentParameterList pvp = vp;
                        sb.AppendLine(string.Format("Key: {0}    Value: {1}",pvp.Key,pvp.Value));
                }

                sb.AppendLine("---------------------");

                DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessReturn - Invalid Key" + sb.ToString(), TraceEventType.Error, "Error");
            }

            if ( returnValue.ResultCode == "0" ) {
                // If either data-access setter fails, the method returns with ResultCode "0" from
                // the key check and WasApproved as initialized.
                if ( SetPaymentGatewayDA() && SetExternalAppDA( input.PortalID ) ) {
                    // declaration statement section
                    string result = string.Empty;
                    string pnref = string.Empty;
                    string authcode = string.Empty;
                    // "PFP" stands in for ThirdParty throughout this method: response lookup,
                    // outcome entry and ledger row.
                    string providerCardType = "PFP";
                    // "0" is passed to GetCreditCardType when no "cardtype" value arrives.
                    string authorizationCardType = "0";
                    // Acts as the go-ahead flag here. It starts true and drops to false only when
                    // too few stored parameters come back.
                    bool wasUTL045Inserted = true;

                    string securityToken = string.Empty;
                    string databaseTransactionCode = string.Empty;

                    List<PaymentParameterList> parameterList = 
                        DataUtilities.RetrieveParameters(
                            input.PortalID, 
                            input.Key, 
                            input.ExternalSource, 
                            input.UniqueId );

                    // More than five stored parameters are required. Five or fewer, including
                    // none, skip all processing and only log an error, while six or more are
                    // walked and known keys applied.
                    if ( parameterList.Count > 5 ) {
                        foreach ( PaymentParameterList vp in parameterList ) {
                            PaymentParameterList pvp = vp;

                            // Recognized keys overwrite the customer, account, InsertUTL045 and
                            // transaction code on input; keys not listed are ignored.
                            switch ( pvp.Key ) {
                                case "C_CUSTOMER":
                                    input.Customer = pvp.Value;
                                    break;
                                case "C_ACCOUNT":
                                    input.Account = pvp.Value;
                                    break;
                                case "C_BROWSERINFO":
                                    securityToken = pvp.Value;
                                    break;
                                case "C_USERID":
                                    databaseTransactionCode = pvp.Value;
                                    break;
                                case "L_INSERTUTL045":
                                    // Boolean.Parse accepts "True" or "False" in any letter case
                                    // and throws on other text. This loop is outside the try
                                    // below, so such an exception reaches the caller.
                                    input.InsertUTL045 = Boolean.Parse( pvp.Value );
                                    break;
                                case "C_TRANSCODE":
                                    input.TransactionCode = pvp.Value;
                                    break;
                            }
                        }
                    } else {
                            wasUTL045Inserted = false;
                            DataUtilities.WriteLog(
                                String.Format ("PFPPaymentAuthorization::ProcessReturn.  No values found in Parameters table: {0} {1} {2} {3}",
                                    input.PortalID, input.Key, input.ExternalSource, input.UniqueId),
                                            TraceEventType.Error,
                                            "Error");
                    }

                    if ( wasUTL045Inserted ) {
                        // we're good to perform processing because we've got all the pieces of the puzzle that we need
                        foreach ( PaymentParameterList vp in input.AuthorizationValues ) {
                            PaymentParameterList pvp = vp;

                            // Keys are matched exactly in lower case. A missing "result" leaves
                            // result empty, and a missing "cardtype" keeps "0".
                            switch ( pvp.Key ) {
                                case "result":
                                    result = pvp.Value;
                                    break;
                                case "pnref":
                                    pnref = pvp.Value;
                                    break;
                                case "authcode":
                                    authcode = pvp.Value;
                                    break;
                                case "cardtype":
                                    authorizationCardType = pvp.Value;
                                    break;
                            }
                        }

                        try {
                            // Update the transaction status
                            if ( result != string.Empty ) {
                                // A non-empty result is taken as the response code, together with
                                // the PNREF and auth code.
                                returnValue.ResultCode = result;
                                returnValue.AdditionalData = pnref;
                                returnValue.AuthCode = authcode;
                            } else {
                                // An empty result becomes "-999", which fails the "0" test and is
                                // looked up like any other code.
                                returnValue.ResultCode = "-999";
                            }
                            
                            // Was there a failure?
                            bool lookedUp = LookupResponseDescription( providerCardType, input.PortalID, ref returnValue );
                            
                            // When no stored text matches, the appended text reports success or
                            // quotes the code with a request to contact support.
                            if ( !lookedUp ) {
                                // We didn't find a matching response code in the text file.  Log
                                // an entry with our value.
                                if (returnValue.ResultCode.Equals("0")) {
                                    returnValue.ResultText += string.Format(" : {0}",Strings.TRAN_COMPLETED);
                                }else{
                                    returnValue.ResultText += String.Format("{0} '{1}'. {2}.", Strings.CANT_LOCATE_RESP_CODE, returnValue.ResultCode, Strings.CONTACT_SUPPORT);
                                }
                            }

                            if ( returnValue.ResultCode.Equals( "0" ) ) {
                                returnValue.WasApproved = true;
                            }
                            else {
                                returnValue.WasApproved = false;
                            }

                            // The outcome entry uses status "A", type "TRC", "PFP", and
                            // "[TransactionID] PNREF" as detail, linked to input.TransactionID.
                            if ( PaymentGatewayDA.CreateLogEntry(
                                input.PortalID,
                                input.Key,
                                input.Customer,
                                input.Account,
                            "A",
                            "TRC",
                            providerCardType,
                            returnValue.ResultCode.ToString(),
                            "[" + input.TransactionID + "] " + returnValue.AdditionalData,
                            input.Amount,
                            input.TransactionID,
                            returnValue.AdditionalData,
                            input.ExternalSource
                            ) == -1 ) {
                                // A failed outcome entry only adds text here; no flag is cleared
                                // on this path.
                                returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
                            }else {
                                returnValue.ResultText += String.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
                            }

                            // Insert the transaction regardless of whether the log entry failed because
                            // we already charged the CC.  We manage log entry failures reporting it to 
                            // the user below ...
                            if ( returnValue.WasApproved && input.InsertUTL045 ) {
                                // if we have no transaction code coming in, we need to make an assumption to create one based on card ...                            
                                if ( String.IsNullOrEmpty(input.TransactionCode) ) {
                                    // With no transaction code from the caller or the stored
                                    // parameters, one is derived from the card type:
                                    // GetCreditCardType maps authorizationCardType to a provider
                                    // code, and GetPaymentCode maps that to a transaction code.
                                    DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessReturn - Blank Transcode",TraceEventType.Information,"Information");

                                    String providerCardTypeToUse = "VIS";
                                    // get the card type based on the code coming from the authorization
                                    providerCardTypeToUse = DataUtilities.GetCreditCardType ( input.PortalID, authorizationCardType);
                                    String creditCardTranscode = DataUtilities.GetPaymentCode( providerCardTypeToUse, input.PortalID );

                                    // When no code is found, only an error is logged, and the
                                    // insert below runs with the empty transaction code.
                                    if ( !String.IsNullOrEmpty(creditCardTranscode) ) {
                                        DataUtilities.WriteLog(
                                            String.Format("PFPPaymentAuthorization::ProcessReturn - Found transcode for VIS: {0}",creditCardTranscode),
                                            TraceEventType.Information,
                                            "Information");
                                        input.TransactionCode = creditCardTranscode;
                                    }else {
                                        DataUtilities.WriteLog(
                                            "PFPPaymentAuthorization::ProcessReturn - Unable to find transcode for 'VIS' using GetPaymentCode",
                                            TraceEventType.Error,
                                            "Error");
                                    }
                                }

                                // The shared ExternalAppDA is given this return's source and
                                // unique ID before the insert.
                                ExternalAppDA.ExternalSource = input.ExternalSource;
                                ExternalAppDA.ParameterId = input.UniqueId;

                                // A single row posts the full input.Amount; this path has no fee,
                                // paramedic or donation handling.
                                string utlInsertionResult = ExternalAppDA.InsertUTL045(
                                    input.PortalID, 
                                    input.Key, 
                                    input.Customer, 
                                    input.Account, 
                                    input.TransactionCode, 
                                    input.Amount, 
                                    returnValue.AdditionalData, 
                                    "", 
                                    providerCardType, 
                                    input.TransactionID, 
                                    System.DateTime.Now
                                );

                                // Non-empty insert text is appended to ResultText.
                                if ( utlInsertionResult.Trim() != "" ) {
                                    returnValue.ResultText += String.Format(" : {0} - {1}",
                                        Strings.INSERT_UTL045_FAIL, utlInsertionResult.Trim() );
                                } 
                            }
                        }
                        catch ( Exception ex ) { 
                            // The stack trace replaces ResultText; the code and approval keep the
                            // values they held when the exception occurred.
                            returnValue.ResultText = String.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, ex.ToString() );
                            DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessReturn - Error: " + ex.Message, TraceEventType.Error, "Error");
                        }
                    }
                }
            }
           
            DataUtilities.WriteLog("PFPPaymentAuthorization::ProcessReturn - End: ", TraceEventType.Information, "Information");

            return returnValue;
        }
        #endregion "ProcessReturn"
        #endregion "Method added as part of refactoring on 26th Oct 2012"
        #endregion "PaymentAuthorization Interface Method Implementations"

        #region "Utility methods"
        /// <summary>
        /// Fees count as charged here unless the FeesChargedByUtility setting is missing, empty or
        /// exactly lower-case "false". Any other text, such as "False" or "no", returns true.
        /// </summary>
        private bool AreFeesChargedByUtility() {
            bool result = true;  // default to some setting.

            string feesChargedByUtility = System.Configuration.ConfigurationManager.AppSettings["FeesChargedByUtility"];

            if ( String.IsNullOrEmpty( feesChargedByUtility ) || "false".Equals( feesChargedByUtility ) )
                result = false;

            return result;
        }

        /// <summary>
        /// Returns the PayflowLinkVersion setting, or "1" when it is missing or empty.
        /// </summary>
        private string PayflowLinkVersion() {
            string result = "1";  // default to some setting.

            string feesChargedByUtility = System.Configuration.ConfigurationManager.AppSettings["PayflowLinkVersion"];

            if ( !String.IsNullOrEmpty( feesChargedByUtility ) )
                result = feesChargedByUtility;

            return result;
        }
        #endregion "Utility methods"
    }
}
