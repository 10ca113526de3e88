using System;
using System.Data;
using System.Globalization;
using System.Xml.Serialization;
using Advanced.Cryptography;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;

namespace Paymentus.Domain
{
	/// <summary>
	/// A request to Paymentus. The static builders copy a gateway parameter into the request each
	/// endpoint expects; fields left null are omitted from the XML.
	/// </summary>
	[XmlRootAttribute("payment")]
	public class Payment
	{
		[XmlElementAttribute("login")]
		public Login LoginInfo = null;

		[XmlElementAttribute("customer-number")]
		public string CustomerNumber = null;

		[XmlElementAttribute("account-number")]
		public string AccountNumber = null;

		/// <summary>
		/// Two decimals, invariant culture; for example 12.5 is written as 12.50.
		/// </summary>
		[XmlElementAttribute("payment-amount")]
		public string Amount = null;

		[XmlElementAttribute("name")]
		public string Name = null;

		[XmlElementAttribute("address")]
		public Address Address = null;

		[XmlElementAttribute("phone")]
		public string Phone = null;

		[XmlElementAttribute("email")]
		public string Email = null;

		public static ConvenienceFee BuildFeePayment(PaymentFeeParameter par)
		{
			ConvenienceFee fee = new ConvenienceFee();
			fee.CustomerNumber = par.CustomerNumber;
			fee.AccountNumber = par.AccountNumber;
			fee.Amount = FormatAmount(par.Amount);
			fee.PaymentMethod = par.PaymentMethod;
			fee.CardType = par.CardType;
			return fee;
		}

		/// <summary>
		/// The card holder, number, expiry and CVV2 arrive encrypted with the portal's PA defaults and
		/// are sent in clear.
		/// </summary>
		public static CCPayment BuildCreditCardPayment(CreditCardPaymentParameter par)
		{
			return FillCreditCard(new CCPayment(), par);
		}

		public static ECheckPayment BuildECheckPayment(ECheckPaymentParameter par)
		{
			return FillECheck(new ECheckPayment(), par);
		}

		public static RecurringPayment BuildRecurringPayment(RecurringPaymentParameter par)
		{
			RecurringPayment payment = new RecurringPayment();
			payment.CustomerNumber = par.CustomerNumber;
			payment.AccountNumber = par.AccountNumber;
			payment.Amount = FormatAmount(par.Amount);
			payment.Token = par.RecurringID;
			return payment;
		}

		internal static T FillCreditCard<T>(T payment, CreditCardPaymentParameter par) where T : CCPayment
		{
			payment.CustomerNumber = par.CustomerNumber;
			payment.AccountNumber = par.AccountNumber;
			payment.Amount = FormatAmount(par.Amount);
			payment.Name = Decrypt(par.CardHolderName, par.PortalID, par.Key, par.ExternalSource);
			payment.Address = BuildAddress(par.Address, par.City, par.State, par.ZIPCode, par.Country);
			payment.Phone = par.PhoneNumber;
			payment.Email = par.eMail;
			payment.CardNumber = Decrypt(par.CreditCardNumber, par.PortalID, par.Key, par.ExternalSource);
			payment.CardType = par.CardType;
			// Expects month then year, as Utilities.ExpiryMonthYear splits the decrypted expiry.
			string[] exp = Utilities.ExpiryMonthYear(Decrypt(par.ExpiryDate, par.PortalID, par.Key, par.ExternalSource));
			payment.ExpDate = new ExpDate();
			payment.ExpDate.Month = exp[0];
			payment.ExpDate.Year = exp[1];
			payment.Cvv = Decrypt(par.CVV2, par.PortalID, par.Key, par.ExternalSource);
			return payment;
		}

		internal static T FillECheck<T>(T payment, ECheckPaymentParameter par) where T : ECheckPayment
		{
			payment.CustomerNumber = par.CustomerNumber;
			payment.AccountNumber = par.AccountNumber;
			payment.Amount = FormatAmount(par.Amount);
			payment.Name = par.Name;
			payment.Address = BuildAddress(par.Address, par.City, par.State, par.ZIPCode, null);
			payment.Phone = par.PhoneNumber;
			payment.Email = par.eMail;
			payment.RoutingNumber = par.RoutingNumber;
			payment.BankAccountNumber = par.CheckAccountNumber;
			payment.BankAccountType = par.AccountType;
			payment.CheckNumber = par.CheckNumber;
			return payment;
		}

		private static Address BuildAddress(string line1, string city, string state, string zip, string country)
		{
			Address address = new Address();
			address.Line1 = line1;
			address.City = city;
			address.State = state;
			address.Zip = zip;
			address.Country = country;
			return address;
		}

		private static string FormatAmount(double amount)
		{
			return amount.ToString("F2", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Decrypts a field with the PA defaults of the portal, key and source, as the gateway's
		/// DecryptString does.
		/// </summary>
		private static string Decrypt(string value, int portalID, string key, string source)
		{
			DataRow pa = DataUtilities.GetPADefaults(portalID, key, source).Rows[0];
			return AESEncryption.Decrypt(value, pa["ENCKEY"].ToString(), pa["SALT"].ToString(), HashAlgorithm.SHA1,
				Int32.Parse(pa["ITERATION"].ToString()), pa["VECTOR"].ToString(), KeySize.Bits256);
		}
	}
}
