using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// Summary description for Error.
	/// </summary>
	[XmlRootAttribute("error")]
public class Error
	{

	/// <summary>
	/// Written as a key attribute on the error element; it starts empty, not null.
	/// </summary>
	[XmlAttributeAttribute("key")]
	public String key = String.Empty;
	}
}
