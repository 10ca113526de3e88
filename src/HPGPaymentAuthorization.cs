/*
 * Plugs the HPG provider into the PaymentAuthorization contract without performing any payment
 * work. Each override except GetAuthorizationType throws NotImplementedException on entry, before
 * it logs or reads its arguments. GetAuthorizationType needs no input: it writes one Information
 * entry through DataUtilities.WriteLog and returns a new result naming the provider. It can
 * therefore be called at any time and in any order.
 */
using System;

using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway
{
    /// <summary>
    /// The "HPG" provider: only its name is known, so every operation but GetAuthorizationType throws.
    /// </summary>
    public class HPGPaymentAuthorization : PaymentAuthorization
    {
        //************************************************************************
        public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
        {
            // Throws before PaymentFee is read, so even a null argument ends in
            // NotImplementedException rather than NullReferenceException.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
        {
            // No processor is called and nothing is logged here, unlike GetAuthorizationType.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter TransactionVoid)
        {
            // The void parameter is never read; the exception is the only outcome.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn RefundPayment()
        {
            // Takes no parameters, so which payment to refund is not part of this signature.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
            // Token creation, update and deletion all throw the same way, so this provider issues
            // no stored card or bank token.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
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
        public override PaymentAuthorizationReturn GetAuthorizationType()
        {
            // Logging comes first, so each call is recorded even though no input exists to report.
            DataUtilities.WriteLog("HPGPaymentAuthorization::GetAuthorizationType parameters: <no parameters>", System.Diagnostics.TraceEventType.Information, "Information");
            PaymentAuthorizationReturn pay = new PaymentAuthorizationReturn();
            // Both codes are the fixed string "0", so only ResultText tells this provider's answer
            // apart.
            pay.ResultCode = "0";
            pay.ResultValue = "0";
            // A fixed literal, so renaming the class does not change this text.
            pay.ResultText = "HPGPaymentAuthorization";
            return pay;
        }

        //************************************************************************
        public override PaymentAuthorizationReturn GetAuthorizationCode()
        {
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key, DateTime MinDate, DateTime MaxDate, string TransactionCode)
        {
            // The portal, key, date range and transaction code are neither read nor checked, and
            // no UTL045 row is touched.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            // The posted-back values in input are not read.
            throw new NotImplementedException();
        }

        //************************************************************************
        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            // portalId and origTransactionId are not read, and no status is looked up.
            throw new NotImplementedException();
        }
    }
}
