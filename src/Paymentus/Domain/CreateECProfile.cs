using System;
using System.Xml.Serialization;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Paymentus.Domain
{
	/// <summary>
	/// Saves a bank account with Paymentus for later recurring payments.
	/// </summary>
	public class CreateECProfile
	{
		[XmlRootAttribute("ec-profile")]
		public class ECProfile : ECheckPayment
		{
		}

		public static ECProfile BuildECheckPayment(ECheckPaymentParameter par)
		{
			return Payment.FillECheck(new ECProfile(), par);
		}
	}
}
