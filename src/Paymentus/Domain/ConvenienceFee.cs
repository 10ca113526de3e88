using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// Asks for the convenience fee on an amount; nothing is charged.
	/// </summary>
	[XmlRootAttribute("fee-request")]
	public class ConvenienceFee : Payment
	{
		[XmlElementAttribute("payment-method")]
		public string PaymentMethod = null;

		[XmlElementAttribute("card-type")]
		public string CardType = null;
	}
}
