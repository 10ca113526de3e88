/*
 * Supplies a new PFPPaymentAuthorization object each time the PaymentAuthorization property is
 * read.
 */
namespace Advanced.WebService.PaymentGateway
{
	/// <summary>
	/// PFP - Payflow Pro
	/// </summary>
	public class PFPPaymentFactory : PaymentAuthorizationFactory
	{
		public override PaymentAuthorization PaymentAuthorization
		{
			get
			{
				return new PFPPaymentAuthorization();
			}
		}
	}
}
