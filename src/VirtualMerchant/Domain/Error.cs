using System;
using System.Xml.Serialization;

namespace VirtualMerchant.Domain
{
	/// <summary>
	/// A gateway error code, looked up in the response code table by key.
	/// </summary>
	[XmlRootAttribute("error")]
	public class Error
	{
		[XmlAttributeAttribute("key")]
		public String key = String.Empty;
	}
}
