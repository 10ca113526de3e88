/*
 * Carries requests from the gateway web methods to the payment processors, one class per
 * operation: card and e-check payments, charges on stored tokens, fee quotes, voids and
 * posted-back results. The classes only hold values. Builders such as those in Payment read them
 * and decrypt the card fields with the PA defaults chosen by PortalID, Key and ExternalSource.
 * Every class but PaymentParameterList prints itself through ModelText.Describe, and
 * ProcessPayment holds PaymentParameterList pairs.
 */
using System;
using System.Collections.Generic;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// A card payment as the web methods hand it to a processor (card fields encrypted with the portal's PA defaults).
  /// </summary>
  public class CreditCardPaymentParameter
  {
    /// <summary>
    /// With Key and ExternalSource, picks the PA defaults whose ENCKEY, SALT, ITERATION and VECTOR
    /// decrypt the card fields. The builder takes the first row, so a lookup that returns no rows
    /// fails there.
    /// </summary>
    public int PortalID { get; set; }
    public int TransactionID { get; set; }
    public string Key { get; set; }
    public string ThirdParty { get; set; }
    public string CustomerNumber { get; set; }
    /// <summary>
    /// Goes out as account-number beside CustomerNumber; the card itself travels only in
    /// CreditCardNumber.
    /// </summary>
    public string AccountNumber { get; set; }
    /// <summary>
    /// Arrives encrypted and is decrypted into the request's name element.
    /// </summary>
    public string CardHolderName { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string Country { get; set; }
    public string State { get; set; }
    public string ZIPCode { get; set; }
    public string eMail { get; set; }
    public string PhoneNumber { get; set; }
    public string CVV2 { get; set; }
    /// <summary>
    /// Encrypted like CardHolderName, ExpiryDate and CVV2; the builder decrypts each of the four
    /// with its own PA-defaults lookup.
    /// </summary>
    public string CreditCardNumber { get; set; }
    /// <summary>
    /// After decryption, Utilities.ExpiryMonthYear splits it and the builder takes part 0 as month
    /// and part 1 as year, so the split must yield at least two parts.
    /// </summary>
    public string ExpiryDate { get; set; }
    public string Notes { get; set; }
    public string TransactionCode { get; set; }
    public string CardType { get; set; }
    public string BrowserInfo { get; set; }
    public string Comment1 { get; set; }
    public string Comment2 { get; set; }
    public string ExternalSource { get; set; }
    public string CISAccountType { get; set; }
    public string DebitTransCode { get; set; }
    public string CreditTransCode { get; set; }
    /// <summary>
    /// Written with two decimals in invariant culture, so 1234.5 is sent as 1234.50, never 1234,50
    /// on a comma-decimal server.
    /// </summary>
    public double Amount { get; set; }
    public double FeeAmount { get; set; }
    public double TotalAmount { get; set; }
    public double DonationAmount { get; set; }
    public double UniqueId { get; set; }
    public bool InsertUTL045 { get; set; }
    public bool AmountReadOnly { get; set; }
    public bool ParamedicFee { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// An e-check payment as the web methods hand it to a processor.
  /// </summary>
  public class ECheckPaymentParameter
  {
    public int PortalID { get; set; }
    public int TransactionID { get; set; }
    public string Key { get; set; }
    public string ThirdParty { get; set; }
    public string CustomerNumber { get; set; }
    public string AccountNumber { get; set; }
    /// <summary>
    /// Unlike CardHolderName, the e-check builder reads this in clear, with no decryption.
    /// </summary>
    public string Name { get; set; }
    public string Address { get; set; }
    public string City { get; set; }
    public string County { get; set; }
    public string Country { get; set; }
    public string State { get; set; }
    public string ZIPCode { get; set; }
    public string eMail { get; set; }
    public string PhoneNumber { get; set; }
    /// <summary>
    /// Copied as-is into bank-account-type.
    /// </summary>
    public string AccountType { get; set; }
    public string CheckType { get; set; }
    public string RoutingNumber { get; set; }
    /// <summary>
    /// The bank account drawn on, sent as bank-account-number; AccountNumber is the customer's
    /// account and goes out as account-number.
    /// </summary>
    public string CheckAccountNumber { get; set; }
    public string CheckNumber { get; set; }
    public string DL { get; set; }
    public string SS { get; set; }
    public string Notes { get; set; }
    public string TransactionCode { get; set; }
    public string CardType { get; set; }
    public string BrowserInfo { get; set; }
    public string Comment1 { get; set; }
    public string Comment2 { get; set; }
    public string ExternalSource { get; set; }
    public string CISAccountType { get; set; }
    public string DebitTransCode { get; set; }
    public string CreditTransCode { get; set; }
    public double Amount { get; set; }
    public double FeeAmount { get; set; }
    public double TotalAmount { get; set; }
    public double DonationAmount { get; set; }
    public double UniqueId { get; set; }
    public bool InsertUTL045 { get; set; }
    public bool AmountReadOnly { get; set; }
    public bool ParamedicFee { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// A charge on a stored token (card or check).
  /// </summary>
  public class RecurringPaymentParameter
  {
    public int PortalID { get; set; }
    public int TransactionID { get; set; }
    public string Key { get; set; }
    public string ThirdParty { get; set; }
    /// <summary>
    /// The profile token issued when the card or bank account was saved. The recurring builder
    /// sends it as token and sends no card or bank details.
    /// </summary>
    public string RecurringID { get; set; }
    public string CustomerNumber { get; set; }
    public string AccountNumber { get; set; }
    public string TransactionCode { get; set; }
    public string CardType { get; set; }
    public string Comment1 { get; set; }
    public string Comment2 { get; set; }
    public string Notes { get; set; }
    public string ExternalSource { get; set; }
    public string BrowserInfo { get; set; }
    public string CISAccountType { get; set; }
    /// <summary>
    /// Formatted like the other amounts: 7 goes out as 7.00.
    /// </summary>
    public double Amount { get; set; }
    public double FeeAmount { get; set; }
    public bool InsertUTL045 { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// A convenience-fee quote.
  /// </summary>
  public class PaymentFeeParameter
  {
    public int PortalID { get; set; }
    public string Key { get; set; }
    public string CustomerNumber { get; set; }
    public string AccountNumber { get; set; }
    public string ThirdParty { get; set; }
    /// <summary>
    /// PaymentMethod and CardType are copied unchecked into the fee request.
    /// </summary>
    public string PaymentMethod { get; set; }
    public string CardType { get; set; }
    public string CollectionMode { get; set; }
    public string CISAccountType { get; set; }
    public double Amount { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// A void (or credit) of an earlier transaction, named by the processor's reference.
  /// </summary>
  public class TransactionVoidParameter
  {
    public int PortalID { get; set; }
    public int PK_UTL045 { get; set; }
    public string Key { get; set; }
    public string ThirdParty { get; set; }
    /// <summary>
    /// A string here, unlike the int TransactionID of the payment parameter classes.
    /// </summary>
    public string TransactionID { get; set; }
    public string Token { get; set; }
    public string BrowserInfo { get; set; }
    public string ExternalSource { get; set; }
    public double Amount { get; set; }
    public DateTime ApprovalDate { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// The values a processor's hosted page posted back, with the parameters stored before it.
  /// </summary>
  public class ProcessPayment
  {
    public int PortalID { get; set; }
    public int TransactionID { get; set; }
    public string Key { get; set; }
    public string ExternalSource { get; set; }
    public string Customer { get; set; }
    public string Account { get; set; }
    public string TransactionCode { get; set; }
    public double UniqueId { get; set; }
    public double Amount { get; set; }
    public bool InsertUTL045 { get; set; }
    /// <summary>
    /// A plain list, so a key may occur more than once, and any lookup must choose which occurrence
    /// wins.
    /// </summary>
    public List<PaymentParameterList> AuthorizationValues { get; set; }

    public override string ToString() { return ModelText.Describe(this); }
  }

  /// <summary>
  /// One name/value pair of the parameter store or of a postback.
  /// </summary>
  public class PaymentParameterList
  {
    public string Key { get; set; }
    public string Value { get; set; }

    /// <summary>
    /// Nulls print as empty text: Key "fee" with a null Value gives "fee=", and two nulls give "=".
    /// </summary>
    public override string ToString() { return (Key ?? "") + "=" + (Value ?? ""); }
  }
}
