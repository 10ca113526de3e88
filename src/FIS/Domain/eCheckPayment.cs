  /*
   * Holds an electronic check payment as string fields. Build fills them from a check payment
   * parameter, and AsNameValueCollection flattens them into sixteen name/value pairs under the
   * field names. Build leaves L2GMerchantCode and Password empty for the caller to set.
   */
  using System;
  using System.Collections.Specialized;
  using Advanced.WebService.PaymentGateway.DataProvider ;
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class eCheckPayment
    {
      public string L2GMerchantCode = "";
      public string Password = "";
      public string SettleMerchantCode = "";
      public string TransactionAmount = "";
      public string MerchantAmount = "";
      public string ConvenienceFee = "";
      public string AccountNumber = "";
      public string RoutingNumber = "";
      public string CheckNumber = "";
      public string BillingEmail = "";
      public string BillingPhone = "";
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
        data.Add("AccountNumber", AccountNumber) ;
        data.Add("RoutingNumber", RoutingNumber) ;
        data.Add("CheckNumber", CheckNumber) ;
        data.Add("BillingEmail", BillingEmail) ;
        data.Add("BillingPhone", BillingPhone) ;
        data.Add("UserPart1", UserPart1) ;
        data.Add("UserPart2", UserPart2) ;
        data.Add("UserPart3", UserPart3) ;
        data.Add("UserPart4", UserPart4) ;
        data.Add("UserPart5", UserPart5) ;
  
        return data ;
      }
  
      public static eCheckPayment Build(ECheckPaymentParameter par)
      {
        eCheckPayment ecp = new eCheckPayment() ;
  
        // Each amount is formatted to two decimals in the current culture, and TransactionAmount
        // is summed before formatting: Amount 20 and FeeAmount 0.75 give "20.00", "0.75" and
        // "20.75".
        ecp.MerchantAmount = string.Format("{0:F2}", par.Amount);
        ecp.ConvenienceFee = string.Format("{0:F2}", par.FeeAmount);
        ecp.TransactionAmount = string.Format("{0:F2}", par.Amount + par.FeeAmount);
        // The bank account goes to AccountNumber, while the parameter's own AccountNumber moves to
        // UserPart1, so the two account fields must not be swapped.
        ecp.AccountNumber = par.CheckAccountNumber;
        ecp.RoutingNumber = par.RoutingNumber;
        ecp.CheckNumber = par.CheckNumber;
        ecp.BillingEmail = par.eMail;
        ecp.BillingPhone = par.PhoneNumber;
        ecp.UserPart1 = par.AccountNumber;
        ecp.UserPart2 = par.CustomerNumber;
        // Notes is split on colons and read by position into UserPart3 to UserPart5 and
        // SettleMerchantCode. It needs at least four parts or the indexing throws, and a null
        // Notes throws before any split.
        string[] tmp = par.Notes.Split(new char[] {':'});
        ecp.UserPart3 = tmp[0];
        ecp.UserPart4 = tmp[1];
        ecp.UserPart5 = tmp[2];
        ecp.SettleMerchantCode = tmp[3];
  
        return ecp ;
      }
    }
  }
