using System;
using System.Xml.Serialization;

namespace VirtualMerchant.Domain
{
	/// <summary>
	/// A card sale as VirtualMerchant reads it from the xmldata form field: root txn, one ssl_* element
	/// per field. Fields left null are not written.
	/// </summary>
	[XmlRootAttribute("txn")]
	public class CreditCardTransaction
	{
		[XmlElementAttribute("ssl_merchant_id")]
		public string Ssl_merchant_ID = null;

		[XmlElementAttribute("ssl_user_id")]
		public string Ssl_user_id = null;

		[XmlElementAttribute("ssl_pin")]
		public string Ssl_pin = null;

		/// <summary>
		/// "ccsale": authorize and capture in one step.
		/// </summary>
		[XmlElementAttribute("ssl_transaction_type")]
		public string Ssl_transaction_type = "ccsale";

		[XmlElementAttribute("ssl_card_number")]
		public string Ssl_card_number = null;

		/// <summary>
		/// MMYY.
		/// </summary>
		[XmlElementAttribute("ssl_exp_date")]
		public string Ssl_exp_date = null;

		/// <summary>
		/// Amount plus fee, two decimals.
		/// </summary>
		[XmlElementAttribute("ssl_amount")]
		public string Ssl_amount = null;

		[XmlElementAttribute("ssl_cvv2cvc2")]
		public string Ssl_cvv2cvc2 = null;

		[XmlElementAttribute("ssl_avs_address")]
		public string Ssl_avs_address = null;

		[XmlElementAttribute("ssl_avs_zip")]
		public string Ssl_avs_zip = null;
	}
}
