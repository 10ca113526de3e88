/*
 * Supplies a new FISPaymentAuthorization each time the PaymentAuthorization property is read.
 */
namespace Advanced.WebService.PaymentGateway
{
    public class FISPaymentFactory : PaymentAuthorizationFactory
    {
        public override PaymentAuthorization PaymentAuthorization
        {
            get { return new FISPaymentAuthorization(); }
        }
    }
}
