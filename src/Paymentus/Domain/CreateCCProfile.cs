using System;
using System.Xml.Serialization;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Paymentus.Domain
{
	/// <summary>
	/// Saves a card with Paymentus for later recurring payments.
	/// </summary>
	public class CreateCCProfile
	{
		[XmlRootAttribute("cc-profile")]
		public class CCProfile : CCPayment
		{
		}

		public static CCProfile BuildCreditCardPayment(CreditCardPaymentParameter par)
		{
			return Payment.FillCreditCard(new CCProfile(), par);
		}
	}
}
