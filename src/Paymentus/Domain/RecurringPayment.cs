using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// A payment charged to a profile token issued before (card or bank account).
	/// </summary>
	[XmlRootAttribute("recurring-payment")]
	public class RecurringPayment : Payment
	{
		[XmlElementAttribute("token")]
		public string Token = null;
	}
}
