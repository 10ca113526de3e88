/*
 * Plugs PUS authorization into the factory base type, so callers receive a
 * PUSPaymentAuthorization.
 */
namespace Advanced.WebService.PaymentGateway
{
    public class PUSPaymentFactory : PaymentAuthorizationFactory
    {
        public PUSPaymentFactory()
        {
        }

        public override PaymentAuthorization PaymentAuthorization
        {
            get
            {
                // Each read of the property builds a new instance; nothing is cached.
                return new PUSPaymentAuthorization();
            }
        }
    }
}
