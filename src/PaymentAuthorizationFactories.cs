/*
 * Maps a short provider code to a concrete subclass of PaymentAuthorizationFactory, so the caller
 * picks a gateway by string and gets back a factory for it. An unknown code raises
 * InvalidPaymentProviderException, which is defined at the end of this file.
 */
using System;
using System.Text;

namespace Advanced.WebService.PaymentGateway
{
	/// <summary>
	/// PaymentAuthorizationFactories
	/// </summary>
	public class PaymentAuthorizationFactories
	{
		public PaymentAuthorizationFactory GetFactory(String PaymentAuthorizationProvider)
		{
			StringBuilder MyLogInfo = (new StringBuilder()).AppendFormat("PaymentAuthorizationProvider ({0})",PaymentAuthorizationProvider);

			// Matching is exact and case-sensitive, so "pfp" or " PFP" falls to default and
			// throws. A null code also reaches default.
			switch (PaymentAuthorizationProvider)
			{ 
				case "CSI":
					// Each call builds a new factory instance and caches nothing.
					return new CSIPaymentFactory();
				case "PFP":
					return new PFPPaymentFactory();
				case "CS":
					return new CyberSourcePaymentFactory();
				case "PUS":
					return new PUSPaymentFactory();
				case "TF":
					return new MockTransFirstPaymentFactory();
				case "VIM":
					return new VIMPaymentFactory();
				case "FIS":
					return new FISPaymentFactory();
				case "HAM":
					return new HAMPaymentFactory();
                case "HPG":
                    return new HPGPaymentFactory();                
				default:
					throw new InvalidPaymentProviderException("Invalid Payment Provider: " + PaymentAuthorizationProvider);
			}
		}
	}

	/// <summary>
	/// InvalidPaymentProviderException
	/// </summary>
	public class InvalidPaymentProviderException: Exception
	{
		public InvalidPaymentProviderException(string s): base(s)
		{
		}
	}
}
