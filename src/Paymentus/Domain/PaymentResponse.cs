using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// The answer to a payment or fee request. "ACCEPTED" approves a payment; a fee quote carries
	/// the fee; a decline carries its errors.
	/// </summary>
	[XmlRootAttribute("payment-response")]
	public class PaymentResponse
	{
		[XmlElementAttribute("status")]
		public string status = null;

		[XmlElementAttribute("description")]
		public string description = null;

		[XmlElementAttribute("total-amount")]
		public string totalAmount = null;

		[XmlElementAttribute("ref-number")]
		public string refNumber = null;

		[XmlElementAttribute("fee")]
		public string fee = null;

		[XmlArrayAttribute("errors")]
		[XmlArrayItemAttribute("error")]
		public List<Error> errors = null;
	}
}
