/*
 * Supplies a new HAMPaymentAuthorization each time the PaymentAuthorization property is read.
 */
namespace Advanced.WebService.PaymentGateway
{
    public class HAMPaymentFactory : PaymentAuthorizationFactory
    {
        public override PaymentAuthorization PaymentAuthorization
        {
            get { return new HAMPaymentAuthorization(); }
        }
    }
}
