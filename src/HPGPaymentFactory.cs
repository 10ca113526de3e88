namespace Advanced.WebService.PaymentGateway
{
	/// <summary>
	/// Concrete factory method implementation for the "HPG" payment type.
	/// </summary>
	public class HPGPaymentFactory : PaymentAuthorizationFactory 
	{
        /// <summary>
        /// Returns a new HPGPaymentAuthorization on each call.
        /// </summary>
        /// <seealso cref="PaymentAuthorization"/>
        public override PaymentAuthorization PaymentAuthorization 
		{
			get 
			{
				// A fresh instance on every read, so callers never share authorization state
				// through this factory.
				return new HPGPaymentAuthorization();
			}
		}
	}
}
