/*
 * Posts a payment object to a configured endpoint as a URL-encoded form and deserializes the XML
 * reply into a type the caller chooses. Callers set ClientKey, Url, PaymentResponseType and
 * Payment, then call Submit. Submit never throws: on failure it returns null and leaves the cause
 * in oError. Serializer handles the XML in both directions, and Manager supplies the timeout and
 * whether raw request and response XML are logged.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Text;
using System.Diagnostics;

using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway.Http.Paymentus
{
   public class Submitter
   {
     /// <summary>
     /// Submit sets this on every call: cleared at the start, then filled with any caught exception
     /// or with an error for a non-OK status. A null result with a null oError therefore cannot
     /// come from a failed call.
     /// </summary>
     public System.Exception oError = null;
     public String ClientKey = string.Empty;
     public String Url = string.Empty;
     public Type PaymentResponseType = null;
     public object Payment = null;

      public object Submit()
      {
         // Reset so that an error left from an earlier call on the same instance is not reported
         // for this one.
         oError = null;
         object oRes = null;
         HttpWebResponse resp = null;
         
         try
         {
            bool isSerializationLoggingEnabled = Manager.AreSerializedObjectsLogged();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url);

            Serializer paymentSerializer = new Serializer();
            paymentSerializer.encoding = Encoding.UTF8;
            
            string str = paymentSerializer.Serialize(Payment);

            if (isSerializationLoggingEnabled)
            {
              DataUtilities.WriteLog("PUSPaymentAuthorization::PaymentXML: " + str,
                TraceEventType.Information, "Information");
            }
           
            // Both values are URL-encoded so that characters in the XML such as &, = and < cannot
            // split or corrupt the form fields.
            string postData = "client=" + HttpUtility.UrlEncode(ClientKey) +
               "&xmlPayment=" + HttpUtility.UrlEncode(str);

            req.Method = "POST";
            // HttpWebRequest.Timeout is in milliseconds, so the value from Manager is used as
            // milliseconds after the cast.
            req.Timeout = (int) Manager.GetTimeout();

            byte[] bytes = Encoding.UTF8.GetBytes(postData);

            req.ContentType = "application/x-www-form-urlencoded";
            // Length is taken from the UTF-8 byte array and not the string, so multibyte
            // characters are counted correctly in the header.
            req.ContentLength = bytes.Length;

            // Disposing the request stream finishes the body before GetResponse is called.
            using (Stream os = req.GetRequestStream())
            {
              os.Write(bytes, 0, bytes.Length);
            }

            resp = (HttpWebResponse)req.GetResponse();

            // GetResponse throws a WebException for error statuses, which the catch below handles;
            // this branch covers any other non-200 status that comes back without throwing.
            if (resp.StatusCode != HttpStatusCode.OK)
            {
              oError = new ApplicationException(
                string.Format("Invalid status code received from a web server {0}", resp.StatusCode.ToString()));
            }
            else
            {
              Encoding respencoding = Encoding.UTF8;
              StreamReader sr =
                new StreamReader(resp.GetResponseStream(), respencoding);

              string str2 = sr.ReadToEnd();
            
              if (isSerializationLoggingEnabled)
              {
                DataUtilities.WriteLog("PUSPaymentAuthorization::Response: " + str2,
                    TraceEventType.Information, "Information");
              }
              StringReader strreader = new StringReader(str2);
              // Deserialize closes the StringReader itself.
              oRes = paymentSerializer.Deserialize(strreader, PaymentResponseType);
            }
         }
         catch (Exception e)
         {
            // Network, serialization and deserialization failures all end here, so the caller must
            // check oError rather than rely on exceptions.
            oError = e;
            oRes = null;
         }
         finally
         {
            // resp is still null if GetResponse threw, so only a response that was actually
            // received is closed.
            if (resp != null) resp.Close();
         }

         return oRes;
      }

      /// <summary>
      /// Posts a profile request the same way as a payment; PaymentResponseType names the profile response.
      /// </summary>
      public object Submit_CreateProfile()
      {
         return Submit();
      }
   }
}
