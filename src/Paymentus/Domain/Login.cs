using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// The API user and password sent with every request.
	/// </summary>
	[XmlRootAttribute("login")]
	public class Login
	{
		[XmlElementAttribute("user")]
		public string User = null;

		[XmlElementAttribute("password")]
		public string Password = null;
	}
}
