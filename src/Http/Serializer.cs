/*
 * Turns objects into XML strings and back with XmlSerializer, writing without namespace
 * declarations and in the encoding set on the instance.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace Advanced.WebService.PaymentGateway.Http
{
   public class Serializer
   {
      //------------------------------------------------------------------------------
      // Our serializer
      public string Serialize(object o)
      {
         XmlSerializerNamespaces ns
           = new XmlSerializerNamespaces();

         // Mapping the empty prefix to the empty namespace stops the serializer from adding the
         // default xsi and xsd declarations to the root element.
         ns.Add("", "");
         XmlSerializer serializer = new XmlSerializer(o.GetType(), "");

         MemoryStream stream = new MemoryStream();
         StreamWriter writer = new StreamWriter(stream, encoding);

         serializer.Serialize(writer, o, ns);
         // Rewinds the stream so that reading starts at the first byte written.
         stream.Seek(0, SeekOrigin.Begin);

         // StreamReader detects a byte order mark by default, so a preamble written by the
         // encoding does not end up in the returned string.
         StreamReader reader = new StreamReader(stream);
         string xmlStr = reader.ReadToEnd();

         reader.Close();

         return xmlStr;
      }

      //------------------------------------------------------------------------------
      // Our deserializer
      public object Deserialize(TextReader str, Type type)
      {
         object o = null;

         try
         {
            XmlSerializer serializer = new XmlSerializer(type);
            o = serializer.Deserialize(str);
         }
         finally
         {
            // The reader is closed even when deserialization throws, so callers hand over
            // ownership of it.
            str.Close();
         }

         return o;
      }

      /// <summary>
      /// Used only by Serialize; Deserialize reads text that has already been decoded.
      /// </summary>
      public Encoding encoding = Encoding.UTF8;
   }
}
