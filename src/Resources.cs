/*
 * Holds two fixed plain-text message bodies with CRLF line breaks, one for card and one for
 * e-check payments. They share the CUSTOMER, NAME, NOW, PAYAMT, FEEAMT and TOTAL placeholders and
 * differ only in the payment-method lines.
 */
namespace Advanced.WebService.PaymentGateway
{
  /// <summary>
  /// Confirmation e-mail templates; the <<...>> placeholders are replaced by PaymentAuthorization.
  /// </summary>
  public static class Resources
  {
    public const string CreditCardPaymentConfirmationTemplate =
      "Dear <<CUSTOMER>>,\r\n\r\n" +
      "Thank you for your credit card payment.\r\n\r\n" +
      "Card holder: <<NAME>>\r\n" +
      "Card number: <<CREDITCARD>>\r\n" +
      "Expiry date: <<EXPIRY>>\r\n" +
      "Date: <<NOW>>\r\n" +
      "Payment amount: <<PAYAMT>>\r\n" +
      "Convenience fee: <<FEEAMT>>\r\n" +
      "Total: <<TOTAL>>\r\n";

    /// <summary>
    /// Whatever fills this template must also handle ACCOUNTNUMBER, ROUTINGNUMBER and
    /// EFFECTIVEDATE, which the card template lacks.
    /// </summary>
    public const string ECheckPaymentConfirmationTemplate =
      "Dear <<CUSTOMER>>,\r\n\r\n" +
      "Thank you for your electronic check payment.\r\n\r\n" +
      "Bank account number: <<ACCOUNTNUMBER>>\r\n" +
      "Routing number: <<ROUTINGNUMBER>>\r\n" +
      "Account holder: <<NAME>>\r\n" +
      "Effective date: <<EFFECTIVEDATE>>\r\n" +
      "Date: <<NOW>>\r\n" +
      "Payment amount: <<PAYAMT>>\r\n" +
      "Convenience fee: <<FEEAMT>>\r\n" +
      "Total: <<TOTAL>>\r\n";
  }
}
