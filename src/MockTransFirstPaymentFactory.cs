namespace Advanced.WebService.PaymentGateway
{
	/// <summary>
	/// Concrete factory method implementation for the "TFIRST" payment type.
	/// </summary>
	public class MockTransFirstPaymentFactory : PaymentAuthorizationFactory 
	{

        /// <summary>
        /// Returns a new MockTransFirstPaymentAuthorization on each call. No payment gateway
        /// is contacted.
        /// </summary>
        /// <seealso cref="PaymentAuthorization"/>
        public override PaymentAuthorization PaymentAuthorization 
		{
			get 
			{
				// Selecting this factory routes every payment to canned approvals, while recurring
				// card payments can still write log entries and UTL045 records.
				return new MockTransFirstPaymentAuthorization();
			}
		}
	}
}
