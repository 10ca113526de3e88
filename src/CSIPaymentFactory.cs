/*
 * Concrete factory whose property builds a new CSIPaymentAuthorization on every read, so callers
 * never share an instance.
 */
using Advanced.WebService.PaymentGateway;

namespace Advanced.WebService.PaymentGateway
{
	public class CSIPaymentFactory : PaymentAuthorizationFactory
	{
		public override PaymentAuthorization PaymentAuthorization { get { return new CSIPaymentAuthorization(); } }

		public CSIPaymentFactory()	{	}
	}
}
