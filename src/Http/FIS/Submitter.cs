/*
 * Posts form-encoded payment data to a configured URL over HTTP and parses the reply into
 * name/value pairs. Callers set Url and paymentData, call Submit, then check oError. Submit
 * returns null and leaves oError set when the request throws or the server answers with a status
 * other than 200. Request and response bodies are logged only when configuration turns on
 * serialized-object logging.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Net;
using System.Text;

using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway.Http.FIS
{
    public class Submitter
    {
        public Exception oError = null;
        public string Url = string.Empty;
        public NameValueCollection paymentData = null;

        public NameValueCollection Submit()
        {
            // oError is cleared first so a reused Submitter does not report an error left over
            // from an earlier call.
            oError = null;
            NameValueCollection values = null;
            HttpWebResponse response = null;
            try
            {
                Boolean booleanObjectsLogged = DataProvider.Configuration.Manager.AreSerializedObjectsLogged();

                //************************************************************************
                //  Create an HTTP request.
                //************************************************************************
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                if (booleanObjectsLogged) DataUtilities.WriteLog("FISPaymentAuthorization::PaymentData: " + Utilities.NameValueCollectionToString(paymentData),
                        System.Diagnostics.TraceEventType.Information, "Information");

                String data = Utilities.BuildQueryString(paymentData);

                request.Method = "POST";
                // HttpWebRequest.Timeout is in milliseconds; the value comes from configuration.
                request.Timeout = Advanced.WebService.PaymentGateway.DataProvider.Configuration.Manager.GetTimeout();

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(data);

                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must be the UTF-8 byte count, not the character count: "é" is one
                // character but two bytes.
                request.ContentLength = bytes.Length;
                using (Stream outputStream = request.GetRequestStream())
                {
                    outputStream.Write(bytes, 0, bytes.Length);
                }

                //************************************************************************
                //  Read the response.
                //************************************************************************
                response = (HttpWebResponse)request.GetResponse();
                // GetResponse itself throws a WebException for error statuses such as 404 or 500,
                // and the catch records it; this branch covers other non-200 answers.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    oError = new ApplicationException(string.Format("Invalid status code received from a web server {0}",
                        response.StatusCode.ToString()));
                }
                else
                {
                    //************************************************************************
                    //  Get the response stream and parse response.
                    //************************************************************************
                    Encoding enc = System.Text.Encoding.UTF8;
                    StreamReader loResponseStream = new StreamReader(response.GetResponseStream(), enc);
                    string ls_value = loResponseStream.ReadToEnd();
                    StringReader myReader = new StringReader(ls_value);
                    // The URL-decoded copy is used only for logging; the raw body is what gets
                    // parsed.
                    string dprToString = System.Web.HttpUtility.UrlDecode(ls_value.ToString());

                    if (booleanObjectsLogged) DataUtilities.WriteLog("FISPaymentAuthorization::Response: " + dprToString,
                        System.Diagnostics.TraceEventType.Information, "Information");

                    //************************************************************************
                    //  Parse out the key value pairs from the response.  Creates a dictionary
                    //  that holds the key value pairs.
                    //************************************************************************

                    values = Utilities.ParseQueryString(ls_value);

                }
            }
            catch (Exception e)
            {
                oError = e;
            }
            finally
            {
                // Close the response object
                if (response != null) response.Close();
            }

            // values is still null whenever oError was set; any response received is closed in the
            // finally block whether or not parsing succeeded.
            return values;
        }
    }
}
