/*
 * Abstract factory base where each subclass overrides the property to decide which
 * PaymentAuthorization implementation callers receive.
 */
using Advanced.WebService.PaymentGateway;

namespace Advanced.WebService.PaymentGateway
{
    public abstract class PaymentAuthorizationFactory
    {
        public abstract PaymentAuthorization PaymentAuthorization { get; } // get appropriate PaymentAuthorization type

        protected PaymentAuthorizationFactory() {}

    }

    

    
}
