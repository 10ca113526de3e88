using System;
using System.Data;
using Advanced.Cryptography;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace VirtualMerchant.Domain
{
	/// <summary>
	/// Builds VirtualMerchant requests from the service's parameters.
	/// </summary>
	public static class txn
	{
		/// <summary>
		/// Copies a card payment into a sale; merchant id, user id and PIN are set by the caller. The card
		/// number, expiry and CVV2 arrive encrypted with the portal's PA defaults and are decrypted here.
		/// </summary>
		public static CreditCardTransaction BuildCreditCardPayment(CreditCardPaymentParameter par)
		{
			DataTable defaults = DataUtilities.GetPADefaults(par.PortalID, par.Key, par.ExternalSource);
			DataRow row = defaults.Rows[0];

			CreditCardTransaction t = new CreditCardTransaction();
			t.Ssl_card_number = Decrypt(par.CreditCardNumber, row);
			// Expects month then year; the year is sent as its last two digits.
			string[] exp = Utilities.ExpiryMonthYear(Decrypt(par.ExpiryDate, row));
			string year = exp[1].Trim();
			t.Ssl_exp_date = exp[0].Trim().PadLeft(2, '0') + year.Substring(year.Length - 2);
			t.Ssl_amount = string.Format("{0:F2}", par.Amount + par.FeeAmount);
			if (!string.IsNullOrEmpty(par.CVV2))
			{
				t.Ssl_cvv2cvc2 = Decrypt(par.CVV2, row);
			}
			t.Ssl_avs_address = par.Address;
			t.Ssl_avs_zip = par.ZIPCode;

			return t;
		}

		private static string Decrypt(string value, DataRow row)
		{
			return AESEncryption.Decrypt(value, row["ENCKEY"].ToString(), row["SALT"].ToString(), HashAlgorithm.SHA1,
				int.Parse(row["ITERATION"].ToString()), row["VECTOR"].ToString(), KeySize.Bits256);
		}
	}
}
