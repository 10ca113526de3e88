  /*
   * Holds a recurring card charge as string fields. Build takes the amounts, the recurring id and
   * the user fields from a recurring payment parameter, and AsNameValueCollection emits all twelve
   * fields as name/value pairs. Build does not set the merchant code or the password, so they stay
   * empty until assigned.
   */
  using System;
  using System.Collections.Specialized;
  using Advanced.WebService.PaymentGateway.DataProvider ;
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class RecurringCCPayment
    {
      public string L2GMerchantCode = "";
      public string Password = "";
      public string SettleMerchantCode = "";
      public string TransactionAmount = "";
      public string MerchantAmount = "";
      public string ConvenienceFee = "";
      public string OriginalTransactionId = "";
      public string UserPart1 = "";
      public string UserPart2 = "";
      public string UserPart3 = "";
      public string UserPart4 = "";
      public string UserPart5 = "";
  
      public NameValueCollection AsNameValueCollection()
      {
        NameValueCollection data = new NameValueCollection() ;
        
        data.Add("L2GMerchantCode",  L2GMerchantCode) ;
        data.Add("Password", Password) ;
        data.Add("SettleMerchantCode", SettleMerchantCode) ;
        data.Add("TransactionAmount", TransactionAmount) ;
        data.Add("MerchantAmount", MerchantAmount) ;
        data.Add("ConvenienceFee", ConvenienceFee) ;
        data.Add("OriginalTransactionId", OriginalTransactionId) ;
        data.Add("UserPart1", UserPart1) ;
        data.Add("UserPart2", UserPart2) ;
        data.Add("UserPart3", UserPart3) ;
        data.Add("UserPart4", UserPart4) ;
        data.Add("UserPart5", UserPart5) ;
  
        return data ;
      }
  
      public static RecurringCCPayment Build(RecurringPaymentParameter par)
      {
        RecurringCCPayment rccp= new RecurringCCPayment() ;
  
        // Amounts use two decimals, and the transaction amount is the amount plus the fee before
        // formatting.
        rccp.MerchantAmount = string.Format("{0:F2}", par.Amount) ;
        rccp.ConvenienceFee = string.Format("{0:F2}", par.FeeAmount) ;
        rccp.TransactionAmount = string.Format("{0:F2}", par.Amount + par.FeeAmount) ;
        rccp.OriginalTransactionId = par.RecurringID ;
        rccp.UserPart1 = par.AccountNumber ;
        rccp.UserPart2 = par.CustomerNumber ;
        // Notes must hold at least four colon-separated parts: "a:b:c:M1" gives UserPart3 a,
        // UserPart4 b, UserPart5 c and settle code M1. Fewer parts make the indexing throw, and
        // any parts past the fourth are dropped.
        string[] tmp = par.Notes.Split(new char[] {':'});
        rccp.UserPart3 = tmp[0];
        rccp.UserPart4 = tmp[1];
        rccp.UserPart5 = tmp[2];
        rccp.SettleMerchantCode = tmp[3];
  
        return rccp ;
      }
    }
  }
