  /*
   * Parses a name/value collection of status-result fields into typed properties, keeping the
   * string fields as text and converting the three amounts to double. Keys outside the known set
   * are ignored. A field that is missing or empty in the input keeps its default of an empty
   * string or 0.0. A null collection yields null rather than an empty object.
   */
  using System;
  using System.Collections.Specialized;
  
  
  namespace Advanced.WebService.PaymentGateway.FIS.Domain
  {
    public class ExpandedStatusResponse
    {
      public string RC = "";
      public string RCString = "";
      public string TransactionID = "";
      public string TransDateStamp = "";
      public string ProcessorAuthCode = "";
      public string Status = "";
      public string UserPart1 = "";
      public double TransactionAmount = 0.0;
      public double MerchantAmount = 0.0;
      public double ConvenienceFee = 0.0;
      public string Last4 = "";
      public string L2GClosed = "";
      public string LocalTransDateStamp = "";
      public string PayMethod = "";
  
      public static ExpandedStatusResponse Build(NameValueCollection data)
      {
        // Callers must check the result for null, because no object is created when the collection
        // is missing.
        if (data == null) return null ;
        ExpandedStatusResponse esr = new ExpandedStatusResponse() ;
        // A repeated key arrives as one comma-joined value, which would fail numeric parsing.
        foreach (string key in data.AllKeys)
        {
          // Lowercasing lets TransactionAmount, transactionamount or TRANSACTIONAMOUNT all reach
          // the same case.
          switch (key.ToLower())
          {
            case "rc": if(!string.IsNullOrEmpty(data[key])) esr.RC = data[key] ; break;
            case "rcstring": if(!string.IsNullOrEmpty(data[key])) esr.RCString = data[key] ; break;
            case "transactionid": if(!string.IsNullOrEmpty(data[key])) esr.TransactionID = data[key] ; break;
            case "transdatestamp": if(!string.IsNullOrEmpty(data[key])) esr.TransDateStamp = data[key] ; break;
            case "processorauthcode": if(!string.IsNullOrEmpty(data[key])) esr.ProcessorAuthCode = data[key] ; break;
            case "status": if(!string.IsNullOrEmpty(data[key])) esr.Status = data[key] ; break;
            case "userpart1": if(!string.IsNullOrEmpty(data[key])) esr.UserPart1 = data[key] ; break;
            // double.Parse uses the current culture and throws on text that is not a number, so
            // one malformed amount stops the whole build; "12.50", for example, becomes 12.5.
            case "transactionamount": if(!string.IsNullOrEmpty(data[key])) esr.TransactionAmount = double.Parse(data[key]) ; break;
            case "merchantamount": if(!string.IsNullOrEmpty(data[key])) esr.MerchantAmount = double.Parse(data[key]) ; break;
            case "conveniencefee": if(!string.IsNullOrEmpty(data[key])) esr.ConvenienceFee = double.Parse(data[key]) ; break;
            case "last4": if(!string.IsNullOrEmpty(data[key])) esr.Last4 = data[key]; break;
            case "l2gclosed": if(!string.IsNullOrEmpty(data[key])) esr.L2GClosed = data[key]; break;
            case "localtransdatestamp": if(!string.IsNullOrEmpty(data[key])) esr.LocalTransDateStamp = data[key]; break;
            case "paymethod": if(!string.IsNullOrEmpty(data[key])) esr.PayMethod = data[key] ; break;
          }
        }
  
        return esr ;
      }
    }
  }
