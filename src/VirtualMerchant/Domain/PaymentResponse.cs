using System;
using System.Xml.Serialization;

namespace VirtualMerchant.Domain
{
	/// <summary>
	/// VirtualMerchant's reply, root txn: the ssl_* result of a processed sale, or errorCode and
	/// errorMessage when the request was refused. Elements not sent stay empty, not null.
	/// </summary>
	[XmlRootAttribute("txn")]
	public class PaymentResponse
	{
		/// <summary>
		/// "0" approved; the sale is approved when ssl_result_message is "APPROVAL".
		/// </summary>
		[XmlElementAttribute("ssl_result")]
		public string ssl_result = String.Empty;

		[XmlElementAttribute("ssl_result_message")]
		public string ssl_result_message = String.Empty;

		[XmlElementAttribute("ssl_avs_response")]
		public string ssl_avs_response = String.Empty;

		[XmlElementAttribute("ssl_cvv2_response")]
		public string ssl_cvv2_response = String.Empty;

		[XmlElementAttribute("ssl_txn_time")]
		public string ssl_txn_time = String.Empty;

		[XmlElementAttribute("ssl_approval_code")]
		public string ssl_approval_code = String.Empty;

		[XmlElementAttribute("ssl_txn_id")]
		public string ssl_txn_id = String.Empty;

		[XmlElementAttribute("errorCode")]
		public string errorCode = String.Empty;

		[XmlElementAttribute("errorMessage")]
		public string errorMessage = String.Empty;
	}
}
