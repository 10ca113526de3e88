  /*
   * Carries the merchant code, password and original transaction id for a status lookup. Build
   * sets all three from its arguments, and AsNameValueCollection emits them as three pairs under
   * the same field names.
   */
  using System.Collections.Specialized;
  
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class ExpandedStatusRequest
    {
      public string L2GMerchantCode = "";
      public string Password = "";
      public string OriginalTransactionId = "";
  
      public NameValueCollection AsNameValueCollection()
      {
        NameValueCollection data = new NameValueCollection() ;
        
        data.Add("L2GMerchantCode",  L2GMerchantCode) ;
        data.Add("Password", Password) ;
        data.Add("OriginalTransactionId", OriginalTransactionId) ;
  
        return data ;
      }
  
      /// <summary>
      /// Build stores its arguments unchanged, so a null argument becomes a null value in the
      /// collection.
      /// </summary>
      public static ExpandedStatusRequest Build(string merchantCode, string password, string originalTransactionId)
      {
        ExpandedStatusRequest esr= new ExpandedStatusRequest() ;
        esr.L2GMerchantCode = merchantCode ;
        esr.Password = password ;
        esr.OriginalTransactionId = originalTransactionId ;
  
        return esr ;
      }
    }
  }
