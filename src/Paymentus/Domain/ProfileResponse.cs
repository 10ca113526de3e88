using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// The answer to a profile request; "PROCESSED" carries the new token.
	/// </summary>
	[XmlRootAttribute("profile-response")]
	public class ProfileResponse
	{
		[XmlElementAttribute("status")]
		public string status = null;

		[XmlElementAttribute("token")]
		public string token = null;

		[XmlElementAttribute("type")]
		public string type = null;

		/// <summary>
		/// The card or bank account number, masked but for its last four digits.
		/// </summary>
		[XmlElementAttribute("card-number")]
		public string cardNumber = null;

		[XmlElementAttribute("exp-date")]
		public ExpDate ExpDate = null;
	}
}
