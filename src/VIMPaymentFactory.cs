/*
 * Supplies the gateway's authorization object: a new VIMPaymentAuthorization on every read.
 */
namespace Advanced.WebService.PaymentGateway
{
    public class VIMPaymentFactory : PaymentAuthorizationFactory
    {
        public override PaymentAuthorization PaymentAuthorization
        {
            get { return new VIMPaymentAuthorization(); }
        }
    }
}
