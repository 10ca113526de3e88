  /*
   * Holds the fields of one card payment as strings. Build fills them from a card payment
   * parameter, and AsNameValueCollection flattens them into name/value pairs. Build fills the
   * amount, card, billing and user fields but leaves L2GMerchantCode and Password empty, so a
   * caller must set those two before flattening.
   */
  using System.Collections.Specialized;
  using BSN = Advanced.WebService.PaymentGateway.DataProvider;
  
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class CCPayment
    {
      public string L2GMerchantCode = "";
      public string Password = "";
      public string SettleMerchantCode = "";
      public string TransactionAmount = "";
      public string MerchantAmount = "";
      public string ConvenienceFee = "";
      public string AccountNumber = "";
      public string ExpirationMonth = "";
      public string ExpirationYear = "";
      public string TrackOne = "";
      public string TrackTwo = "";
      public string CVV2 = "";
      public string BillingAddress = "";
      public string BillingZip = "";
      public string UserPart1 = "";
      public string UserPart2 = "";
  
      /// <summary>
      /// Adds all sixteen fields under their own names, each once and in declaration order; an
      /// empty field still appears as a key with an empty value.
      /// </summary>
      public NameValueCollection AsNameValueCollection()
      {
        NameValueCollection data = new NameValueCollection() ;
        
        data.Add("L2GMerchantCode",  L2GMerchantCode) ;
        data.Add("Password", Password) ;
        data.Add("SettleMerchantCode", SettleMerchantCode) ;
        data.Add("TransactionAmount", TransactionAmount) ;
        data.Add("MerchantAmount", MerchantAmount) ;
        data.Add("ConvenienceFee", ConvenienceFee) ;
        data.Add("AccountNumber", AccountNumber) ;
        data.Add("ExpirationMonth", ExpirationMonth) ;
        data.Add("ExpirationYear", ExpirationYear) ;
        data.Add("TrackOne", TrackOne) ;
        data.Add("TrackTwo", TrackTwo) ;
        data.Add("CVV2", CVV2) ;
        data.Add("BillingAddress", BillingAddress) ;
        data.Add("BillingZip", BillingZip) ;
        data.Add("UserPart1", UserPart1) ;
        data.Add("UserPart2", UserPart2) ;
  
        return data ;
      }
  
      public static CCPayment Build(BSN.CreditCardPaymentParameter par)
      {
        CCPayment ccp = new CCPayment() ;
  
        ccp.SettleMerchantCode = par.Notes;
        // Amounts are written with two decimals, and TransactionAmount is their sum: Amount 10.5
        // and FeeAmount 1.25 give "10.50", "1.25" and "11.75".
        ccp.MerchantAmount = string.Format("{0:F2}", par.Amount);
        ccp.ConvenienceFee = string.Format("{0:F2}", par.FeeAmount);
        ccp.TransactionAmount = string.Format("{0:F2}", par.Amount + par.FeeAmount);
        ccp.AccountNumber = par.CreditCardNumber;
        ccp.CVV2 = par.CVV2;
        // The expiry helper's result is read by position, with element 0 as the month and element
        // 1 as the year, so it must hold at least two entries.
        string[] exp = Utilities.ExpiryMonthYear(par.ExpiryDate);
        ccp.ExpirationMonth = exp[0];
        ccp.ExpirationYear = exp[1];
        // Address, city and state are joined with a comma and a space into one billing line, while
        // the ZIP code goes into its own field.
        ccp.BillingAddress = string.Format("{0}, {1}, {2}", par.Address, par.City, par.State);
        ccp.BillingZip = par.ZIPCode;
        ccp.UserPart1 = par.AccountNumber;
        ccp.UserPart2 = par.CustomerNumber;
  
        return ccp ;
   }
    
  }
}
