  /*
   * Supplies CyberSource as the payment authorization implementation and returns a new
   * CyberSourcePaymentAuthorization on each property read.
   */
  namespace Advanced.WebService.PaymentGateway
  {
    public class CyberSourcePaymentFactory : PaymentAuthorizationFactory
    {
      public override Advanced.WebService.PaymentGateway.PaymentAuthorization PaymentAuthorization
      {
        get{ return new CyberSourcePaymentAuthorization(); }
      }
    }
  }
