/*
 * Adds routing number, bank account number, account type and check number to the base request.
 * FillECheck sets them from RoutingNumber, CheckAccountNumber, AccountType and CheckNumber.
 */
using System;
using System.Xml.Serialization;

namespace Paymentus.Domain
{
	/// <summary>
	/// An e-check payment drawn on a bank account.
	/// </summary>
	[XmlRootAttribute("echeck-payment")]
	public class ECheckPayment : Payment
	{
		[XmlElementAttribute("routing-number")]
		public string RoutingNumber = null;

		[XmlElementAttribute("bank-account-number")]
		public string BankAccountNumber = null;

		[XmlElementAttribute("bank-account-type")]
		public string BankAccountType = null;

		[XmlElementAttribute("check-number")]
		public string CheckNumber = null;
	}
}
