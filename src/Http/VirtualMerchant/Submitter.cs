/*
 * Posts a serialized CreditCardTransaction to the configured Url as one form field named xmldata
 * and turns the XML reply into a PaymentResponse. Callers set Url and Payment, then call Submit.
 * On failure Submit returns null and leaves the exception in oError, so both must be checked.
 * Serialize uses MyXmlWriter and an empty namespace map so the body holds no XML declaration and
 * no default xsi/xsd namespace attributes. A Manager setting controls whether the request and
 * reply are logged, and the request is masked first.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Net;
using System.Web;
using VirtualMerchant.Domain;
using Advanced.WebService.PaymentGateway.DataProvider.Configuration;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Advanced.WebService.PaymentGateway.Http.VirtualMerchant
{
	public class Submitter
	{
        /// <summary>
        /// Null after Submit means success; otherwise it holds either the thrown exception or an
        /// ApplicationException for a non-OK status.
        /// </summary>
        public Exception oError = null;
        public string Url = string.Empty;
        public CreditCardTransaction Payment = null;

		public PaymentResponse Submit()
		{
            // Clearing at the start keeps an error from an earlier call from being read as this
            // call's.
            oError = null;
            PaymentResponse pResp = null;
            HttpWebResponse wrsp = null;
            try
            {
                bool logSerializedObjects = Manager.AreSerializedObjectsLogged();

                // Create the request to VirtualMerchant
                HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(Url);

                // Serialize payment info
                string sPmtInfo = Serialize(this.Payment);
                if (logSerializedObjects)
                    DataUtilities.WriteLog("VIMPaymentAuthorization::PaymentXML: " + MaskSensitive(sPmtInfo), TraceEventType.Information, "Information");

                // URL-encoding keeps characters such as &, = and < inside the single xmldata value
                // instead of splitting the form.
                string reqformdata = "xmldata=" + HttpUtility.UrlEncode(sPmtInfo);
                
                wr.Method = "POST";
                wr.Timeout = Manager.GetTimeout();

                // Write the form values into the request message. 
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reqformdata);
                wr.ContentType = "application/x-www-form-urlencoded"; 
                // This is the UTF-8 byte count, not the string length, and it must be set before
                // GetRequestStream is called.
                wr.ContentLength = bytes.Length; 
                using (Stream ReqStrm = wr.GetRequestStream())
                {
                    ReqStrm.Write( bytes, 0, bytes.Length); 
                }

                // Submit our request and get the response
                wrsp = (HttpWebResponse)wr.GetResponse();
                // GetResponse already throws WebException for error statuses such as 404 or 500,
                // which the catch handles, so this branch only sees other non-OK successes such as
                // 204.
                if(wrsp.StatusCode != HttpStatusCode.OK)
                {
                    oError = new ApplicationException(string.Format("Invalid status code received from a web server {0}", wrsp.StatusCode.ToString()));
                }
                else
                {
                    // Get the raw response message from VirtualMerchant
                    string strResult = null;
                    Encoding enc = Encoding.UTF8; 
                    StreamReader respStream = new StreamReader(wrsp.GetResponseStream(), enc); 
                    strResult = respStream.ReadToEnd();
                    if(logSerializedObjects)
                        DataUtilities.WriteLog("VIMPaymentAuthorization::Response: " + strResult, TraceEventType.Information, "Information");

                    // Deserialize the response (which is really all we wanted in the first place :) )
                    StringReader srStringReader = new StringReader(strResult);
                    pResp = Deserialize(srStringReader);
                }
            }
            catch(Exception e)
            {
                oError = e;
                pResp = null;
            }
            finally
            {
                // Runs even when reading or deserializing throws, so the connection is released on
                // every path that obtained a response.
                if (wrsp != null) wrsp.Close();
            }
            return pResp;
		}

        /// <summary>
        /// Masks card numbers, PINs and similar values before they are written to the log
        /// </summary>
        private static string MaskSensitive(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return xml;
            // The backreference \1 requires the closing tag to match the opening one. For example,
            // <ssl_card_number>1234</ssl_card_number> becomes
            // <ssl_card_number>***</ssl_card_number>, and the match is case-insensitive.
            return Regex.Replace(xml, @"<(\w*(?:pin|card_number|cvv|password)\w*)>[^<]*</\1>", "<$1>***</$1>", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Serializes xml data into a string
        /// </summary>
        private string Serialize(CreditCardTransaction o)
        {
		    Encoding encoding = Encoding.UTF8;
		    // remove default namespace stuff
                    XmlSerializerNamespaces nmspace = new XmlSerializerNamespaces();
	                nmspace.Add("", "" );
            XmlSerializer serializer = new XmlSerializer( o.GetType(), "");
            MemoryStream memStream = new MemoryStream();
            MyXmlWriter xmlWriter = new MyXmlWriter(memStream, encoding);
            serializer.Serialize(xmlWriter, o, nmspace);
            // The writer leaves the position at the end of the stream, so reading without
            // rewinding would return an empty string. StreamReader also drops the UTF-8 byte order
            // mark.
            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader sr = new StreamReader(memStream);
            string xml = sr.ReadToEnd();
            sr.Close();
            return xml;
        }
    
        private PaymentResponse Deserialize(StringReader r)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PaymentResponse));
            // A root element that does not match PaymentResponse throws InvalidOperationException,
            // which Submit catches into oError.
            PaymentResponse p = ( PaymentResponse ) serializer.Deserialize( r ); 
            return p;
        }
	}

    /// <summary>
    /// An XmlTextWriter that never writes the &lt;?xml ...?&gt; declaration.
    /// </summary>
    class MyXmlWriter : XmlTextWriter
    {
	    public MyXmlWriter(TextWriter t) : base (t) {}
    	
	    public MyXmlWriter(Stream s, Encoding e) : base(s, e) {}
    	
	    public MyXmlWriter(string s, Encoding e) : base(s, e) {}
    	
	    // Remove XML header declaration
	    public override void WriteStartDocument() {}

	    /// <summary>
	    /// Both overloads are emptied so no declaration is written, whichever one the serializer
	    /// calls.
	    /// </summary>
	    public override void WriteStartDocument(bool standalone) {}
    }
}
