  /*
   * Parses a name/value collection of transaction-result fields into seven string properties; a
   * null collection returns null.
   */
  using System;
  using System.Collections.Specialized;
  
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class Response
    {
      public string RC = "";
      public string RCString = "";
      public string TransactionID = "";
      public string TransDateStamp = "";
      public string ProcessorAuthCode = "";
      public string Status = "";
      public string UserPart1 = "";
  
      public static Response Build(NameValueCollection data)
      {
        if (data == null) return null ;
        Response email = new Response() ;
        // Keys are matched after lowercasing, so the casing of the input does not matter, and keys
        // outside the seven known names are skipped.
        foreach (string key in data.AllKeys)
        {
          switch (key.ToLower())
          {
            // Empty or missing values are ignored and leave the field at its empty-string default;
            // a key repeated in the input arrives as its values joined by commas.
            case "rc": if(!string.IsNullOrEmpty(data[key])) email.RC = data[key] ; break;
            case "rcstring": if(!string.IsNullOrEmpty(data[key])) email.RCString = data[key] ; break;
            case "transactionid": if(!string.IsNullOrEmpty(data[key])) email.TransactionID = data[key] ; break;
            case "transdatestamp": if(!string.IsNullOrEmpty(data[key])) email.TransDateStamp = data[key] ; break;
            case "processorauthcode": if(!string.IsNullOrEmpty(data[key])) email.ProcessorAuthCode = data[key] ; break;
            case "status": if(!string.IsNullOrEmpty(data[key])) email.Status = data[key] ; break;
            case "userpart1": if(!string.IsNullOrEmpty(data[key])) email.UserPart1 = data[key] ; break;
          }
        }
  
        return email ;
      }
    }
  }
