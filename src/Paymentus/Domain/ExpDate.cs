using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// A card expiry as month and year.
	/// </summary>
	[XmlRootAttribute("exp-date")]
	public class ExpDate
	{
		[XmlElementAttribute("month")]
		public string Month = null;

		[XmlElementAttribute("year")]
		public string Year = null;
	}
}
