/*
 * Extends the base request with card number, type, expiry and CVV under cc-payment. FillCreditCard
 * sets all four, decrypting every one except the type.
 */
using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// A card payment.
	/// </summary>
	[XmlRootAttribute("cc-payment")]
	public class CCPayment : Payment
	{
		[XmlElementAttribute("card-number")]
		public string CardNumber = null;

		[XmlElementAttribute("card-type")]
		public string CardType = null;

		[XmlElementAttribute("exp-date")]
		public ExpDate ExpDate = null;

		[XmlElementAttribute("cvv")]
		public string Cvv = null;
	}
}
