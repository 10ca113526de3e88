/*
 * Adapts generic payment authorization calls to the FIS gateway: it turns a request parameter
 * object into an FIS domain request, posts it through Http.FIS.Submitter, and maps the FIS reply
 * onto a PaymentAuthorizationReturn. The card, recurring card and e-check sale methods share one
 * sequence. They set up gateway and external data access, write an "S" log entry whose id becomes
 * the TransactionID, read the portal's connection info, then build and post the request. Next they
 * write an "A" log entry and, when approved and requested, insert a UTL045 record. A local
 * bDatabaseUpdated flag records whether those later writes succeeded and, together with
 * WasApproved, picks the user-facing text. Token creation and status lookup post to FIS without
 * log entries, ProcessReturn maps values already received from FIS without posting, and
 * VoidPayment and ProcessFee answer without contacting FIS.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Collections.Specialized;
using Advanced.WebService.PaymentGateway.DataProvider;

/// <summary>
/// This class handles the "overlay" or the functionality around calling the gateway provider's API/functionality.
/// Example:  
/// "Processing Creditcard" vs "Calling Payflow Pro"
/// #1 - Validate that the parameters required are not empty/null
/// #2 - Build parameters around merchant and setup"
/// #3 - Logging, logging, logging)
/// #4 - Etc.
/// </summary>
namespace Advanced.WebService.PaymentGateway
{
	/// <summary>
	/// The sale methods and ProcessReturn call SetPaymentGatewayDA and SetExternalAppDA before they
	/// use PaymentGatewayDA or ExternalAppDA. ReadECheckProfile relies on that setup having run in
	/// ProcessECheck. The token, status, void and fee methods make no setup call. Connection info
	/// fields are chosen per operation: Id1 or Id3 as merchant code, Id2 as password, and Url1,
	/// Url2, Url3 or Url5 as the endpoint.
	/// </summary>
	public class FISPaymentAuthorization : PaymentAuthorization
	{
		#region PaymentAuthorization Abstract Rules

		/// <summary>
		/// VoidPayment puts this value in ResultCode while still setting WasApproved to true, so
		/// callers have to read ResultCode to learn that nothing was voided at FIS.
		/// </summary>
		private const string RESPONSE_VOID_NOT_SUPPORTED = "-900";


		/// <summary>
		/// Card sale. It writes the "S" log entry, posts the decrypted card data to Url1 using Id1
		/// and Id2, maps the reply, then writes the "A" entry and an optional UTL045 record. Early
		/// returns happen on missing connection info, on a request build failure, and when FIS
		/// gives no usable response; none of these write an "A" entry. A decline does not return
		/// early. It continues through the "A" entry so that declines are logged as well.
		/// </summary>
		public override DataProvider.PaymentAuthorizationReturn ProcessCreditCard(DataProvider.CreditCardPaymentParameter CreditCardPayment)
		{
			// Stays false until the "A" log entry succeeds. It is set back to false if
			// InsertUTL045 reports an error. Its final value picks between the success and
			// success-with-errors texts for an approved payment.
			bool bDatabaseUpdated = false;
			// Never assigned in this method, so the closing call passes an empty
			// errorDescriptions. A decline therefore gets the plain auth-failed text with nothing
			// appended.
			string strTemp = String.Empty;

			// -1 is the same value CreateLogEntry returns on failure, which the check below relies
			// on.
			int LogEntryId = -1;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			try
			{
				#region Retrieve FIS payment configuration
				//Retrieve the configuration info needed for this operation
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;

				#endregion

				try
				{
					#region Configuration and Parameter settings
					//SetPaymentGatewayDA -- retrieves database configuration/credential settings
					//SetExternalAppDA -- Used to push/update merchant's external database

					DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");

					// The && short-circuits, so external data access is not set up when the
					// gateway one fails. If either call returns false, nothing inside runs and the
					// method goes straight to the closing text assignment with rValue as
					// initialized.
					if (SetPaymentGatewayDA() == true && SetExternalAppDA(CreditCardPayment.PortalID) == true)
					{
						// The "S" entry is written before FIS is contacted. The -1 and empty
						// arguments in the linking positions are filled, in the later "A" entry,
						// with this entry's id and the FIS transaction id.
						LogEntryId = PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
																		CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber,
																		"S", "TRC", CreditCardPayment.ThirdParty, "",
																		CreditCardPayment.BrowserInfo + "(Fee: " + CreditCardPayment.FeeAmount.ToString() + ")",
																		CreditCardPayment.Amount, -1, "", CreditCardPayment.ExternalSource);
						// TransactionID carries the "S" entry id into the "A" log entry and into
						// InsertUTL045, tying all three records to one payment.
						CreditCardPayment.TransactionID = LogEntryId;

						//By performing the InsertLogEntry LogEntryId can be checked to ensure safe operation
						if (LogEntryId != -1)
						{
							// This id is only the interim ResultValue. A parsed FIS response
							// replaces it with the response RC.
							rValue.ResultValue = LogEntryId.ToString();
							rValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

							#region Process Credit Card
							//*****************************
							//CALLING: Process Credit Card
							//*****************************					

							#region Retrieve FIS connection info
							PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);

							//id1: L2GMerchantCode id2: Password id3: SettleMerchantCode url1: PaymentCardUrl
							if (!PaymentGatewayConn.IsFilled)
							{
								// Appended to the "S" success text already in ResultText.
								// Returning here leaves the "S" entry in place with no "A" entry.
								rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}
							// Abbreviate is applied to the merchant codes before logging; the URL
							// is logged as is.
							DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard info: URL: " + PaymentGatewayConn.Url1 + 
								" L2GMerchantCode: " +
								DataUtilities.Abbreviate(PaymentGatewayConn.Id1) + 
								" SettleMerchantCode: " +
								DataUtilities.Abbreviate(PaymentGatewayConn.Id3), TraceEventType.Information, "Information");
							#endregion

							//strip non-digits from phone number
							CreditCardPayment.PhoneNumber = Utilities.JustDigits(CreditCardPayment.PhoneNumber);

							// The four card fields are replaced in place with their decrypted
							// values before CCPayment.Build reads them. Moving Build above these
							// lines would send the stored encrypted values to FIS.
							CreditCardPayment.CardHolderName = DecryptString(CreditCardPayment.CardHolderName, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
							CreditCardPayment.CreditCardNumber = DecryptString(CreditCardPayment.CreditCardNumber, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
							CreditCardPayment.ExpiryDate = DecryptString(CreditCardPayment.ExpiryDate, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
							CreditCardPayment.CVV2 = DecryptString(CreditCardPayment.CVV2, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);

							// Declared outside the try so the object built inside can be used for
							// the submit below.
							Advanced.WebService.PaymentGateway.FIS.Domain.CCPayment ccPayment = null;

							try
							{
								// Build maps the parameter object. The FIS credentials are
								// assigned afterwards from connection info: Id1 is the merchant
								// code and Id2 the password. Any exception here returns early with
								// the exception text in ResultText and no ResultCode change.
								ccPayment = Advanced.WebService.PaymentGateway.FIS.Domain.CCPayment.Build(CreditCardPayment);
								ccPayment.L2GMerchantCode = PaymentGatewayConn.Id1;
								ccPayment.Password = PaymentGatewayConn.Id2;
							}
							catch (System.Exception e)
							{
								rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
								Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}

							// Submit posts the name-value form to Url1. When the post fails, the
							// error is kept in oError rather than thrown, and the null-response
							// branch below reads it.
							Http.FIS.Submitter submitter = new Http.FIS.Submitter();
							submitter.Url = PaymentGatewayConn.Url1;
							submitter.paymentData = ccPayment.AsNameValueCollection();

							// Submit to the FIS web site
							NameValueCollection results = submitter.Submit();

							// Determine if error occured
							Advanced.WebService.PaymentGateway.FIS.Domain.Response response = Advanced.WebService.PaymentGateway.FIS.Domain.Response.Build(results);

							// Response.Build yielding null is split by cause: -2 when the
							// submitter recorded an error, -3 when it did not.
							if (null != response)
							{
								// Check if FIS response return success
								if (response.Status == "1") // "1" approved and "2" declined
								{
									// On approval ResultCode and ResultValue both hold RC.
									// AdditionalData keeps the FIS transaction id, which the "A"
									// entry and InsertUTL045 reuse, and AdditionalData2 keeps the
									// FIS date stamp.
									rValue.WasApproved = true;
									rValue.ResultCode = response.RC;
									rValue.ResultText = rValue.ResultText + ": " + response.RCString;
									rValue.ResultValue = response.RC;
									rValue.AuthCode = response.ProcessorAuthCode;
									rValue.AdditionalData = response.TransactionID;
									rValue.AdditionalData2 = response.TransDateStamp;
								}
								else
								{
									// A decline keeps the earlier text and adds the code. For RC
									// "X" and RCString "Y", ResultText ends in ": Authorization
									// Errors - (X, Y)". Because the method carries on, the final
									// assignment at its end replaces the UserFriendlyResultText
									// set here.
									rValue.WasApproved = false;
									rValue.ResultCode = response.RC;
									rValue.ResultValue = response.RC;
									rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
									rValue.ResultText += response.RC;
									rValue.ResultText = rValue.ResultText + ", " + response.RCString;
									rValue.ResultText = rValue.ResultText += ")";
									rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								}
							}
							else
							{
								// No "A" entry or UTL045 record is written on this path, since it
								// returns before those steps.
								rValue.WasApproved = false;
								if (null != submitter.oError)
								{
									// Something wrong occured where the POST is performed.
									rValue.ResultCode = "-2";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, submitter.oError.Message);
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
								}
								else
								{
									rValue.ResultCode = "-3";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Response object is null");
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
								}
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}

							#endregion  //END Region:					

							#region Log Entry A
							//Log Entry Mechanism for creditcard success/failure							
							if (PaymentGatewayDA.CreateLogEntry(CreditCardPayment.PortalID, CreditCardPayment.Key,
								CreditCardPayment.CustomerNumber, CreditCardPayment.AccountNumber,
								"A", "TRC", CreditCardPayment.ThirdParty,
								rValue.ResultCode.ToString(), "[" + CreditCardPayment.TransactionID.ToString() + "] " +
									rValue.AdditionalData, CreditCardPayment.Amount, CreditCardPayment.TransactionID,
									rValue.AdditionalData, CreditCardPayment.ExternalSource) == -1)
							{
								//LOG FAILURE - 
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
								// A failed "A" entry keeps the flag false. An approved payment
								// then gets the success-with-errors text, even if UTL045 later
								// succeeds.
								bDatabaseUpdated = false;  //FALSE IF LOG FAILS	
							}
							else
							{
								//LOG SUCCESS
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
								// This is the only place the flag becomes true in this method.
								bDatabaseUpdated = true;  //TRUE if LogEntryA == success
							}
							#endregion  //END of Log Entry A

							#region Insert into UTL045  //"InsertUTL045"
							//Make a well documented decision - by design payment will be recorded as posted when payment is authorized.

							if (rValue.WasApproved == true && CreditCardPayment.InsertUTL045 == true)
							{
								// AdditionalData holds the FIS transaction id on approval. It is
								// trimmed and cut to at most 40 characters; a 45-character value
								// keeps its first 40. The untrimmed value is passed separately as
								// the next argument.
								string ArOption = rValue.AdditionalData.Trim();
								//trim down to the numeric only, since this is what is common to all payment gateways
								if (ArOption.Length > 40)
								{
									ArOption = ArOption.Substring(0, 40);
								}

								// InsertUTL045 reports failure through a non-empty string. The
								// time stamp is the local server time at insert, not the FIS date
								// stamp.
								string Ret = ExternalAppDA.InsertUTL045(CreditCardPayment.PortalID,
									CreditCardPayment.Key,
									CreditCardPayment.CustomerNumber,
									CreditCardPayment.AccountNumber,
									CreditCardPayment.TransactionCode,
									CreditCardPayment.Amount,
									ArOption,
									rValue.AdditionalData,
									CreditCardPayment.ThirdParty,
									CreditCardPayment.TransactionID, System.DateTime.Now);
								// Trimming before the comparison means a whitespace-only return
								// counts as success.
								if (Ret.Trim() != "")
								{
									rValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, Ret.Trim());
									// Clears the flag set by the "A" entry, so a posted payment
									// whose UTL045 insert failed is reported as success with
									// errors.
									bDatabaseUpdated = false;
								}
							}
							#endregion  //END InsertUTL045 Block
  						}
						else
						{
							// -5 means the "S" entry could not be written. FIS is not contacted on
							// this path.
							rValue.ResultCode = "-5";
							rValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
						}
					}   //END ExternalApp and PaymentGateway
					#endregion
				}
				catch (System.Exception e)
				{
					// -6 covers exceptions thrown anywhere after setup, including decryption, the
					// post and the log writes. WasApproved is left as it was when the exception
					// occurred. An exception after approval therefore returns WasApproved true
					// with ResultCode -6.
					rValue.ResultCode = "-6";
					rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				}
			}
			finally
			{
			}

			// Final user text for every path that did not return early. Not approved gives
			// USER_FRIENDLY_RESULT_TEXT_AUTH_FAILED followed by strTemp. Approved with
			// bDatabaseUpdated true gives AUTH_SUCCESS. Approved with it false gives
			// AUTH_SUCCESS_WITH_ERRORS.
			rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated, strTemp);
			return rValue;
		}

		/// <summary>
		/// Builds the error list.
		/// </summary>
		/// <param name="errors">The errors.</param>
		/// <returns></returns>
		protected string BuildErrorList(List<string> errors)
		{
			// Each element is followed by ": ", and the last separator is then swapped for a
			// period. For ["A", "B"]: " Errors: A: B: " becomes " Errors: A: B.". An empty list
			// returns an empty string.
			StringBuilder sb = new StringBuilder();

			if (errors.Count > 0)
			{
				sb.Append(" Errors: ");

				foreach (string element in errors)
				{
					sb.AppendFormat("{0}: ", element);
				}

				// Clean up the end ": " add a ".".
				sb.Remove(sb.Length - 2, 2);
				sb.Append(".");
			}

			return sb.ToString();
		}

		/// <summary>
		/// Answers locally: no FIS call and no log entry. ResultValue echoes the amount with two
		/// decimals, so 12.5 becomes "12.50", with the current culture's decimal separator.
		/// AdditionalData echoes the caller's transaction id.
		/// </summary>
		public override DataProvider.PaymentAuthorizationReturn VoidPayment(DataProvider.TransactionVoidParameter transactionVoid)
		{
			DataUtilities.WriteLog("FISPaymentAuthorization::VoidPayment parameters: " + transactionVoid.ToString(), TraceEventType.Information, "Information");
			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			rValue.UserFriendlyResultText = "Void is not supported by FIS." + System.Environment.NewLine + 
											"Please go to FIS web site and void it manually.";
			rValue.ResultCode = RESPONSE_VOID_NOT_SUPPORTED;
			rValue.ResultText = "Void is not supported";
			rValue.ResultValue = transactionVoid.Amount.ToString("F2");
			rValue.AdditionalData = transactionVoid.TransactionID;
			rValue.WasApproved = true;
			return rValue;
		}

		private List<string> BuildErrorList(List<VirtualMerchant.Domain.Error> errors)
		{
			List<string> messages = new List<string>();
			return messages;
		}

		/// <summary>
		/// Maps error keys to stored descriptions in the user's UI language. A key with no stored
		/// description is returned unchanged, so the list has one entry per input error. If the
		/// lookup throws, the message is appended to returnValue.ResultText and an empty list is
		/// returned.
		/// </summary>
		protected List<string> LookupResponseDescription(string thirdParty, int portalID, List<VirtualMerchant.Domain.Error> errorCodes, ref PaymentAuthorizationReturn returnValue)
		{
			StringBuilder sb = new StringBuilder().AppendFormat("thirdParty ({0})", thirdParty).AppendFormat(", portalID ({0})", portalID).AppendFormat(", errorCodes ({0})", errorCodes);
			DataUtilities.WriteLog("PaymentAuthorization::LookupResponseDescription parameters: " + sb.ToString(), System.Diagnostics.TraceEventType.Information, "Information");

			List<string> responseCodeDescriptions = new List<string>();
			Dictionary<string, string> responseCodesDictionary = null;
			
			//lookup response code descriptions -- get the user's current language code - and strip regional variations
			string LanguageCode = System.Globalization.CultureInfo.CurrentUICulture.Name;

			// A culture name such as "en-US" becomes "EN". A name without a hyphen, such as a
			// neutral "fr" or the invariant culture's empty name, is passed through unchanged and
			// in its original case.
			if (LanguageCode.Contains("-"))
			{
				LanguageCode = LanguageCode.Substring(0, 2).ToUpper();
			}

			try
			{
				responseCodesDictionary = PaymentGatewayDA.GetResponseCodes(thirdParty, portalID, LanguageCode);
			}
			catch (System.Exception e)
			{
				returnValue.ResultText += string.Format(" : " + Strings.RESP_CODE_ERR, e.Message);
				return responseCodeDescriptions;
			}
			foreach (VirtualMerchant.Domain.Error error in errorCodes)
			{
				// Keys are uppercased before lookup, so the stored dictionary is expected to use
				// uppercase keys. The fallback below adds the key in its original case.
				if (responseCodesDictionary.ContainsKey(error.key.ToUpper()))
				{
					responseCodeDescriptions.Add(responseCodesDictionary[error.key.ToUpper()]);
				}
				else
				{
					responseCodeDescriptions.Add(error.key);
				}
			}

			return responseCodeDescriptions;
		}

		/// <summary>
		/// Decides on WasApproved first; databaseUpdated matters only for an approved payment.
		/// errorDescriptions is appended only to the failure text. For example, false/any/" X"
		/// gives AUTH_FAILED + " X", and true/false/any gives AUTH_SUCCESS_WITH_ERRORS.
		/// </summary>
		protected string BuildUserFriendlyResultText(bool wasApproved, bool databaseUpdated, string errorDescriptions)
		{
			string rValue = string.Empty;

			if (wasApproved == false)
			{
				rValue = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_FAILED;
				rValue += errorDescriptions;
			}
			else
			{
				if (databaseUpdated == true)
				{
					rValue = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS;
				}
				else
				{
					rValue = Strings.USER_FRIENDLY_RESULT_TEXT_AUTH_SUCCESS_WITH_ERRORS;
				}
			}

			return rValue;
		}

		/// <summary>
		/// Builds a new PaymentAuthorizationReturn directly instead of through
		/// InitializeReturnValue. The class name in ResultText identifies which gateway
		/// implementation is in use.
		/// </summary>
		public override PaymentAuthorizationReturn GetAuthorizationType()
		{
			DataUtilities.WriteLog("FISPaymentAuthorization::GetAuthorizationType parameters: <no parameters>", TraceEventType.Information, "Information");
			PaymentAuthorizationReturn authorizationReturn = new PaymentAuthorizationReturn();
			authorizationReturn.ResultCode = "0";
			authorizationReturn.ResultValue = "0";
			authorizationReturn.ResultText = "FISPaymentAuthorization";
			return authorizationReturn;
		}

		public override PaymentAuthorizationReturn FixMissingUTL045Recs(int PortalID, string Key,
												DateTime MinDate, DateTime MaxDate, string TransactionCode)
		{
			StringBuilder sb = new StringBuilder().AppendFormat("PortalID = {0};", PortalID.ToString())
				.AppendFormat("Key = {0};", Key)
				.AppendFormat("MinDate = {0};", MinDate.ToString())
				.AppendFormat("MaxDate = {0};", MaxDate.ToString())
				.AppendFormat("TransactionCode = {0}", TransactionCode);
			DataUtilities.WriteLog("PFPPaymentAuthorization::FixMissingUTL045Recs parameters: " + sb.ToString(), TraceEventType.Information, "Information");
			PaymentAuthorizationReturn prValue = new PaymentAuthorizationReturn();
			return prValue;
		}
		
		/// <summary>
		/// Recurring card sale. It follows the card sale sequence but posts to Url3 with Id3 as the
		/// merchant code and Id2 as the password. It does not decrypt fields, and the "S" entry
		/// gets BrowserInfo without the fee. InsertUTL045 receives the FIS transaction id and date
		/// stamp, not a 40-character cut. The catch block keeps the prior ResultCode. The closing
		/// text uses the two-argument builder.
		/// </summary>
		public override PaymentAuthorizationReturn ProcessRecurringCreditCard(DataProvider.RecurringPaymentParameter RecurringPayment)
		{
			bool bDatabaseUpdated = false;

			int LogEntryId = -1;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			// This text is returned only when the data access setup fails. The "S" success step
			// and the error paths each replace it.
			rValue.ResultText = String.Format("{0}.", Strings.PROCESS_CREDIT_CARD_ERR);
			try
			{
				//Retrieve the configuration info needed for this operation
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;


				try
				{
					#region Configuration and Parameter settings

					DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard parameters: " + RecurringPayment.ToString(), TraceEventType.Information, "Information");

					if (SetPaymentGatewayDA() == true && SetExternalAppDA(RecurringPayment.PortalID) == true)
					{
						LogEntryId = PaymentGatewayDA.CreateLogEntry(RecurringPayment.PortalID, RecurringPayment.Key,
							RecurringPayment.CustomerNumber, RecurringPayment.AccountNumber,
							"S", "TRC", RecurringPayment.ThirdParty, "",
							RecurringPayment.BrowserInfo, RecurringPayment.Amount, -1, "", RecurringPayment.ExternalSource);
						RecurringPayment.TransactionID = LogEntryId;

						//By performing the InsertLogEntry LogEntryId can be checked to ensure safe operation
						if (LogEntryId != -1)
						{
							rValue.ResultValue = LogEntryId.ToString();
							rValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

							#region Retrieve FIS configuration info
							// Connection info is read after the "S" entry exists, so a missing
							// configuration still leaves a logged start with no "A" entry.
							PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(RecurringPayment.PortalID);

							if (!PaymentGatewayConn.IsFilled)
							{
								rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL.ToString();
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}
							DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard info: URL: " + PaymentGatewayConn.Url3 + " L2GMerchantCode: " +
								DataUtilities.Abbreviate(PaymentGatewayConn.Id3), TraceEventType.Information, "Information");
							#endregion


							#region Populate FIS method parameters
							Advanced.WebService.PaymentGateway.FIS.Domain.RecurringCCPayment ccPayment = null;

							try
							{
								DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard parameters: " + RecurringPayment.ToString(), TraceEventType.Information, "Information");
								ccPayment = Advanced.WebService.PaymentGateway.FIS.Domain.RecurringCCPayment.Build(RecurringPayment);
								// Unlike the one-time card sale, which uses Id1, the recurring
								// request takes its merchant code from Id3.
								ccPayment.L2GMerchantCode = PaymentGatewayConn.Id3;
								ccPayment.Password = PaymentGatewayConn.Id2;
								DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard parameters passing to FIS API: " + ccPayment.ToString(), TraceEventType.Information, "Information");
							}
							catch (System.Exception e)
							{
								rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
								Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}
							#endregion

							#region Process Credit Card
							//*****************************
							//CALLING: Process Credit Card
							//*****************************
							// Try to submit the transaction to FIS site.
							Http.FIS.Submitter submitter = new Http.FIS.Submitter();
							// Url3 is the recurring endpoint here, while the one-time card sale
							// and card token posts use Url1.
							submitter.Url = PaymentGatewayConn.Url3;
							submitter.paymentData = ccPayment.AsNameValueCollection();

							// Submit to the FIS web site
							NameValueCollection results = submitter.Submit();

							// Determine if error occured
							Advanced.WebService.PaymentGateway.FIS.Domain.Response response = Advanced.WebService.PaymentGateway.FIS.Domain.Response.Build(results);

							if (null != response)
							{
								// Check if FIS response return success
								if (response.Status == "1") // "1" approved and "2" declined
								{
									// Same mapping as the card sale: RC in ResultCode and
									// ResultValue, FIS transaction id in AdditionalData, date
									// stamp in AdditionalData2. The UTL045 insert below reads
									// both.
									rValue.WasApproved = true;
									rValue.ResultCode = response.RC;
									rValue.ResultText = rValue.ResultText + ": " + response.RCString;
									rValue.ResultValue = response.RC;
									rValue.AuthCode = response.ProcessorAuthCode;
									rValue.AdditionalData = response.TransactionID;
									rValue.AdditionalData2 = response.TransDateStamp;
								}
								else
								{
									// Declines are logged at error level with the whole rValue.
									// They continue on to the "A" entry like approvals.
									rValue.WasApproved = false;
									rValue.ResultCode = response.RC;
									rValue.ResultValue = response.RC;
									rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
									rValue.ResultText += response.RC;
									rValue.ResultText = rValue.ResultText + ", " + response.RCString;
									rValue.ResultText = rValue.ResultText += ")";
									rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
									DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard - Error: " + rValue.ToString(), TraceEventType.Error, "Error");
								}
							}
							else
							{
								// The post failure and no-parse cases return -2 and -3, as in the
								// card sale, before any "A" entry is written.
								rValue.WasApproved = false;
								if (null != submitter.oError)
								{
									// Something wrong occured where the POST is performed.
									rValue.ResultCode = "-2";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, submitter.oError.Message);
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
								}
								else
								{
									rValue.ResultCode = "-3";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Response object is null");
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
								}
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}
							#endregion
							#region Log Entry A
							//Log Entry Mechanism for creditcard success/failure							
							if (PaymentGatewayDA.CreateLogEntry(RecurringPayment.PortalID, RecurringPayment.Key,
								RecurringPayment.CustomerNumber, RecurringPayment.AccountNumber,
								"A", "TRC", RecurringPayment.ThirdParty,
								rValue.ResultCode.ToString(), "[" + RecurringPayment.TransactionID.ToString() + "] " +
									rValue.AdditionalData, RecurringPayment.Amount, RecurringPayment.TransactionID,
									rValue.AdditionalData, RecurringPayment.ExternalSource) == -1)
							{
								//LOG FAILURE - 
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
								// A failed "A" write keeps bDatabaseUpdated false for the closing
								// text.
								bDatabaseUpdated = false;  //FALSE IF LOG FAILS	
							}
							else
							{
								//LOG SUCCESS
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
								// The only step that sets the flag to true in this method.
								bDatabaseUpdated = true;  //TRUE if LogEntryA == success
							}
							#endregion  //END of Log Entry A

							#region Insert into UTL045
							//Make a well documented decision - by design payment will be recorded as posted when payment is authorized.
							if (rValue.WasApproved == true && RecurringPayment.InsertUTL045 == true)
							{
								// Passes AdditionalData untrimmed and at full length, with
								// AdditionalData2 as the second value. The one-time sales pass a
								// 40-character cut followed by AdditionalData.
								string Ret = ExternalAppDA.InsertUTL045(RecurringPayment.PortalID,
									RecurringPayment.Key,
									RecurringPayment.CustomerNumber,
									RecurringPayment.AccountNumber,
									RecurringPayment.TransactionCode,
									RecurringPayment.Amount,
									rValue.AdditionalData,
									rValue.AdditionalData2,
									RecurringPayment.ThirdParty,
									RecurringPayment.TransactionID, System.DateTime.Now);
								if (Ret.Trim() != "")
								{
									rValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, Ret.Trim());
									// A non-blank UTL045 result downgrades an approved payment to
									// success with errors.
									bDatabaseUpdated = false;
								}
							}
							#endregion
						}
						else
						{
							// -5: the "S" entry failed, and FIS was not contacted.
							rValue.ResultCode = "-5";
							rValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
						}
					}   //END ExternalApp and PaymentGateway
					#endregion
				}
				catch (System.Exception e)
				{
					// Replaces ResultText but keeps whatever ResultCode and WasApproved held when
					// the exception was thrown.
					rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessRecurringCreditCard - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				}

			}
			finally
			{
			}
			rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
			return rValue;
		}


		/// <summary>
		/// Asks FIS for the status of an earlier transaction. It posts an ExpandedStatusRequest
		/// built from Id3, Id2 and the original id to Url5. No data access setup and no log entries
		/// are involved. bDatabaseUpdated is never set to true here, so an RC "0" result reaches
		/// the closing builder as approved with no database update.
		/// </summary>
		public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
		{
			bool bDatabaseUpdated = false;

			int LogEntryId = -1;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			// Used as a prefix: success appends ": " and RCString, and a non-zero RC appends the
			// error detail. The null-response and exception paths replace it.
			rValue.ResultText = "FISPaymentAuthorization::GetTransactionStatus ";
			try
			{
				//Retrieve the configuration info needed for this operation
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;


				try
				{
					DataUtilities.WriteLog(string.Format("FISPaymentAuthorization::GetTransactionStatus parameters: origTransactionId=({0})", origTransactionId), TraceEventType.Information, "Information");
					#region Retrieve FIS configuration info
					// Connection info is the first thing read, so a portal without FIS
					// configuration returns before any request is built.
					PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(portalId);

					if (!PaymentGatewayConn.IsFilled)
					{
						rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL.ToString();
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}
					DataUtilities.WriteLog("FISPaymentAuthorization::GetTransactionStatus info: URL: " + PaymentGatewayConn.Url5 +
						" L2GMerchantCode: " + DataUtilities.Abbreviate(PaymentGatewayConn.Id3) + 
						" Password: " + DataUtilities.Abbreviate(PaymentGatewayConn.Id2), 
                        TraceEventType.Information, "Information");
					#endregion


					#region Populate FIS method parameters
					Advanced.WebService.PaymentGateway.FIS.Domain.ExpandedStatusRequest request = null;

					try
					{
						// The status request uses Id3 as its merchant code, like the recurring
						// sale, rather than the Id1 used by the one-time sale.
						request = Advanced.WebService.PaymentGateway.FIS.Domain.ExpandedStatusRequest.Build(
							PaymentGatewayConn.Id3, PaymentGatewayConn.Id2, origTransactionId);
                    }
					catch (System.Exception e)
					{
						rValue.ResultText = string.Format("Error building the ExpandedStatusRequest object: {0}", e.Message);
						Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::GetTransactionStatus - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}
					#endregion

					#region Submit Request
					//*****************************
					//Request the Status 
					//*****************************
					// Try to submit the transaction to FIS site.
					Http.FIS.Submitter submitter = new Http.FIS.Submitter();

					submitter.Url = PaymentGatewayConn.Url5;
					submitter.paymentData = request.AsNameValueCollection();

					// Submit to the FIS web site
					NameValueCollection results = submitter.Submit();

					// Determine if the operation succeeded
					FIS.Domain.ExpandedStatusResponse response = FIS.Domain.ExpandedStatusResponse.Build(results);

					if (null != response)
					{
						// Here RC "0" means success, unlike the sale paths, which test Status. The
						// fields are remapped: ResultCode carries Last4, ResultValue carries
						// PayMethod, and AdditionalData2 carries the local date stamp.
						if (response.RC == "0")
						{
							rValue.WasApproved = true;
							rValue.ResultCode = response.Last4;
							rValue.ResultValue = response.PayMethod;
							rValue.ResultText = rValue.ResultText + ": " + response.RCString;

							rValue.AuthCode = response.ProcessorAuthCode;
							rValue.AdditionalData = response.TransactionID;
							rValue.AdditionalData2 = response.LocalTransDateStamp;
							// The method does not return after this branch, so the closing
							// assignment after the try replaces this text.
							rValue.UserFriendlyResultText = "Status retrieved successfully";
						}
						else
						{
							// A non-zero RC is copied into ResultCode and ResultValue and logged
							// at error level with RC and RCString.
							rValue.WasApproved = false;
							rValue.ResultCode = response.RC;
							rValue.ResultValue = response.RC;
							rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
							rValue.ResultText += response.RC;
							rValue.ResultText = rValue.ResultText + ", " + response.RCString;
							rValue.ResultText = rValue.ResultText += ")";
							rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
							DataUtilities.WriteLog(string.Format("FISPaymentAuthorization::GetTransactionStatus - failed: RC:({0}),RCString:({1})", response.RC, response.RCString), TraceEventType.Error, "Error");
						}
					}
					else
					{
						// Same -2 and -3 split as the sale paths, using a plain message instead of
						// a Strings resource.
						rValue.WasApproved = false;
						if (null != submitter.oError)
						{
							// Something wrong occured where the POST is performed.
							rValue.ResultCode = "-2";
							rValue.ResultText = string.Format(": {0}: {1}", "Error submitting a request", submitter.oError.Message);
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::GetTransactionStatus - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
						}
						else
						{
							rValue.ResultCode = "-3";
							rValue.ResultText = string.Format(": {0}: {1}", "Error submitting a request", "Response object is null");
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::GetTransactionStatus - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
						}
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}

					#endregion

				}
				catch (System.Exception e)
				{
					// ResultCode is not changed here, so an exception before any mapping returns
					// the initialized code.
					rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("TransFirstPaymentAuthorization::GetTransactionStatus - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				}

			}
			finally
			{
			}
			// Reached after a parsed response or an exception. It passes the approval state with
			// bDatabaseUpdated still false.
			rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
			return rValue;
		}


        #region Stored CC Recurring Payment Methods
        /// <summary>
        /// Posts the card to Url1 with Id1, Id2 and Id3 as the settle merchant code. No data access
        /// setup and no log entries are involved. On approval, ResultValue holds the FIS
        /// transaction id instead of RC. On failure it is "0". Each exit sets its own
        /// UserFriendlyResultText, and the final return does not rebuild it.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCCRecurringToken(DataProvider.CreditCardPaymentParameter CreditCardPayment)
		{
			bool bDatabaseUpdated = false;
			string strTemp = String.Empty;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			rValue.UserFriendlyResultText = string.Empty;
			try
			{
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;

				try
				{
					DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");
					// Read without an earlier SetPaymentGatewayDA call; this method does not use
					// the data access objects.
					PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID);

					//id1: L2GMerchantCode id2: Password id3: SettleMerchantCode url1: PaymentCardUrl
					if (!PaymentGatewayConn.IsFilled)
					{
						rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}
					DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken info: URL: " + PaymentGatewayConn.Url1 + 
						" L2GMerchantCode: " + 
						DataUtilities.Abbreviate(PaymentGatewayConn.Id1) + 
						" SettleMerchantCode: " +
						DataUtilities.Abbreviate(PaymentGatewayConn.Id3), TraceEventType.Information, "Information");

					//strip non-digits from phone number
					CreditCardPayment.PhoneNumber = Utilities.JustDigits(CreditCardPayment.PhoneNumber);

					// Decrypted in place before CCPayment.Build, as in the card sale, so the
					// posted form carries plain card values.
					CreditCardPayment.CardHolderName = DecryptString(CreditCardPayment.CardHolderName, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
					CreditCardPayment.CreditCardNumber = DecryptString(CreditCardPayment.CreditCardNumber, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
					CreditCardPayment.ExpiryDate = DecryptString(CreditCardPayment.ExpiryDate, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);
					CreditCardPayment.CVV2 = DecryptString(CreditCardPayment.CVV2, CreditCardPayment.PortalID, CreditCardPayment.Key, CreditCardPayment.ExternalSource);

					Advanced.WebService.PaymentGateway.FIS.Domain.CCPayment ccPayment = null;

					try
					{
						ccPayment = Advanced.WebService.PaymentGateway.FIS.Domain.CCPayment.Build(CreditCardPayment);
						ccPayment.L2GMerchantCode = PaymentGatewayConn.Id1;
						ccPayment.Password = PaymentGatewayConn.Id2;
						// The settle merchant code is set here and in the check token method, but
						// not in the sale paths.
						ccPayment.SettleMerchantCode = PaymentGatewayConn.Id3;
                    }
					catch (System.Exception e)
					{
						rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
						Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}

					// Try to submit the transaction to FIS site.
					Http.FIS.Submitter submitter = new Http.FIS.Submitter();
					submitter.Url = PaymentGatewayConn.Url1;
					submitter.paymentData = ccPayment.AsNameValueCollection();

					// Submit to the FIS web site
					NameValueCollection results = submitter.Submit();

					// Determine if error occured
					FIS.Domain.Response response = FIS.Domain.Response.Build(results);

					if (null != response)
					{
						// Check if FIS response return success
						if (response.Status == "1") // "1" approved and "2" declined
						{
							rValue.WasApproved = true;
							rValue.ResultCode = response.RC; 
							rValue.ResultText = rValue.ResultText + ": " + response.RCString;
							// The FIS transaction id goes into ResultValue, not AdditionalData as
							// in the sales. Callers reading the token result should look there.
							rValue.ResultValue = response.TransactionID;
							rValue.AuthCode = response.ProcessorAuthCode;
							rValue.AdditionalData2 = response.TransDateStamp;
							// Uses the token-operation overload of BuildUserFriendlyResultText
							// with TokenOperation.Create.
							rValue.UserFriendlyResultText = BuildUserFriendlyResultText(TokenOperation.Create, true, true);
						}
						else
						{
							rValue.WasApproved = false;
							rValue.ResultCode = response.RC;
							// "0" in ResultValue marks the failed outcome for the caller, since no
							// FIS transaction id exists.
							rValue.ResultValue = "0";
							rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
							rValue.ResultText += response.RC;
							rValue.ResultText = rValue.ResultText + ", " + response.RCString;
							rValue.ResultText = rValue.ResultText += ")";
							rValue.UserFriendlyResultText = Strings.CC_RECURRENT_PROFILE_FAILED;
						}
					}
					else
					{
						rValue.WasApproved = false;
						if (null != submitter.oError)
						{
							// Something wrong occured where the POST is performed.
							rValue.ResultCode = "-2";
							rValue.ResultValue = "0";
							rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, submitter.oError.Message);
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
						}
						else
						{
							rValue.ResultCode = "-3";
							rValue.ResultValue = "0";
							rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, "Response object is null");
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
						}
						// The post failure and no-parse cases share the profile-failed text, and
						// ResultCode tells them apart: -2 or -3.
						rValue.UserFriendlyResultText = Strings.CC_RECURRENT_PROFILE_FAILED;
						return rValue;
					}
				}
				catch (System.Exception e)
				{
					// -6 covers exceptions from decryption, the post or response parsing, and sets
					// the profile-failed text directly.
					rValue.ResultCode = "-6";
					rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CC_RECURRENT_PROFILE_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCCRecurringToken - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
					rValue.UserFriendlyResultText = Strings.CC_RECURRENT_PROFILE_FAILED;
				}
			}
			finally
			{
			}
			return rValue;
		}


		/// <summary>
		/// Delegates to CreateCCRecurringToken, so an update posts the same request to the same URL
		/// as a create. The returned ResultValue holds the new FIS transaction id.
		/// </summary>
		public override PaymentAuthorizationReturn UpdateCCRecurringToken(DataProvider.CreditCardPaymentParameter CreditCardPayment)
		{
			DataUtilities.WriteLog("FISPaymentAuthorization::UpdateCCRecurringToken parameters: " + CreditCardPayment.ToString(), TraceEventType.Information, "Information");
			PaymentAuthorizationReturn rValue = CreateCCRecurringToken(CreditCardPayment);

			return rValue;
		}
        #endregion

        #region Stored CHECK Recurring Payment Methods
        /// <summary>
        /// Check counterpart of CreateCCRecurringToken. The check fields are not decrypted, the
        /// request posts to Url2, and Status "1" or "10" counts as approved.
        /// </summary>
        public override PaymentAuthorizationReturn CreateCheckRecurringToken(DataProvider.ECheckPaymentParameter eCheckPayment)
		{
			bool bDatabaseUpdated = false;
			string strTemp = String.Empty;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			rValue.UserFriendlyResultText = string.Empty;
			try
			{
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;

				try
				{
					DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken parameters: " + eCheckPayment.ToString(), TraceEventType.Information, "Information");
					PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID);

					//id1: L2GMerchantCode id2: Password id3: SettleMerchantCode url1: PaymentCardUrl
					if (!PaymentGatewayConn.IsFilled)
					{
						rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}
					// Logs Url1, while the request below is posted to Url2.
					DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken info: URL: " + PaymentGatewayConn.Url1 + 
						" L2GMerchantCode: " +
						DataUtilities.Abbreviate(PaymentGatewayConn.Id1) +
						" SettleMerchantCode: " +
						DataUtilities.Abbreviate(PaymentGatewayConn.Id3),
						TraceEventType.Information, "Information");

					//strip non-digits from phone number
					eCheckPayment.PhoneNumber = Utilities.JustDigits(eCheckPayment.PhoneNumber);

					Advanced.WebService.PaymentGateway.FIS.Domain.eCheckPayment ccPayment = null;

					try
					{
						ccPayment = Advanced.WebService.PaymentGateway.FIS.Domain.eCheckPayment.Build(eCheckPayment);
						ccPayment.L2GMerchantCode = PaymentGatewayConn.Id1;
						ccPayment.Password = PaymentGatewayConn.Id2;
						ccPayment.SettleMerchantCode = PaymentGatewayConn.Id3;
					}
					catch (System.Exception e)
					{
						rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CHECK_RECURRENT_PROFILE_ERR, e.ToString());
						Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
						rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
						return rValue;
					}

					// Try to submit the transaction to FIS site.
					Http.FIS.Submitter submitter = new Http.FIS.Submitter();
					// Url2 is the endpoint used for check requests, both here and in
					// ProcessECheck.
					submitter.Url = PaymentGatewayConn.Url2;
					submitter.paymentData = ccPayment.AsNameValueCollection();

					// Submit to the FIS web site
					NameValueCollection results = submitter.Submit();

					// Determine if error occured
					FIS.Domain.Response response = FIS.Domain.Response.Build(results);

					if (null != response)
					{
						// Check if FIS response return success
						if (response.Status == "1" || response.Status == "10") // "1" approved and "2" declined
						{
							rValue.WasApproved = true;
							rValue.ResultCode = response.RC; 
							rValue.ResultText = rValue.ResultText + ": " + response.RCString;
							rValue.ResultValue = response.TransactionID;
							rValue.AuthCode = response.ProcessorAuthCode;
							rValue.AdditionalData2 = response.TransDateStamp;
							rValue.UserFriendlyResultText = BuildUserFriendlyResultText(TokenOperation.Create, true, true);
						}
						else
						{
							rValue.WasApproved = false;
							rValue.ResultCode = response.RC;
							// "0" in ResultValue signals the failed outcome for the caller.
							rValue.ResultValue = "0";
							rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
							rValue.ResultText += response.RC;
							rValue.ResultText = rValue.ResultText + ", " + response.RCString;
							rValue.ResultText = rValue.ResultText += ")";
							rValue.UserFriendlyResultText = Strings.CHECK_RECURRENT_PROFILE_FAILED;
						}
					}
					else
					{
						rValue.WasApproved = false;
						if (null != submitter.oError)
						{
							// Something wrong occured where the POST is performed.
							rValue.ResultCode = "-2";
							rValue.ResultValue = "0";
							rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CHECK_RECURRENT_PROFILE_ERR, submitter.oError.Message);
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
						}
						else
						{
							rValue.ResultCode = "-3";
							rValue.ResultValue = "0";
							rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CHECK_RECURRENT_PROFILE_ERR, "Response object is null");
							Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
						}
						// Both no-response causes return the check-profile-failed text; ResultCode
						// -2 or -3 separates them.
						rValue.UserFriendlyResultText = Strings.CHECK_RECURRENT_PROFILE_FAILED;
						return rValue;
					}
				}
				catch (System.Exception e)
				{
					// -6 for exceptions during build, post or parse, with the check-specific
					// failure text.
					rValue.ResultCode = "-6";
					rValue.ResultText = string.Format(": {0}: {1}", Strings.CREATE_CHECK_RECURRENT_PROFILE_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::CreateCheckRecurringToken - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
					rValue.UserFriendlyResultText = Strings.CHECK_RECURRENT_PROFILE_FAILED;
				}

			}
			finally
			{
			}
			return rValue;
		}


		/// <summary>
		/// Delegates to CreateCheckRecurringToken, so an update is a fresh create request to Url2.
		/// </summary>
		public override PaymentAuthorizationReturn UpdateCheckRecurringToken(DataProvider.ECheckPaymentParameter eCheckPayment)
		{
			DataUtilities.WriteLog("FISPaymentAuthorization::UpdateCheckRecurringToken parameters: " + eCheckPayment.ToString(), TraceEventType.Information, "Information");
			PaymentAuthorizationReturn rValue = CreateCheckRecurringToken(eCheckPayment);
			return rValue;
		}

        #endregion

		/// <summary>
		/// Returns the configured default fee. The PaymentFee argument is only logged. ResultValue
		/// holds the fee as text, for example "2.5" for 2.5 in a culture using a period.
		/// </summary>
		public override PaymentAuthorizationReturn ProcessFee(DataProvider.PaymentFeeParameter PaymentFee)
		{
			PaymentAuthorizationReturn pRValue = InitializeReturnValue();
			double AsignedFeeValue = 0.0;


			// Called before the try, so an exception from the configuration read reaches the
			// caller instead of the -1 path below.
			AsignedFeeValue = Advanced.WebService.PaymentGateway.DataProvider.Configuration.Manager.GetDefaultFeeAmount();

			try
			{
				DataUtilities.WriteLog("FISPaymentAuthorization::ProcessFee parameters: " + PaymentFee.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
				pRValue.ResultCode = "0";
				pRValue.ResultText = (AsignedFeeValue).ToString() + "fee amount assigned.";
				pRValue.WasApproved = true;
				pRValue.ResultValue = (AsignedFeeValue).ToString();
				pRValue.UserFriendlyResultText = Strings.PROCESS_FEE_SUCCESS;
				Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessFee Default (" + AsignedFeeValue.ToString() + ") fee amount assigned.", System.Diagnostics.TraceEventType.Information, "Information");
			}
			catch (System.Exception e)
			{
				pRValue.ResultText += string.Format(": {0} : ", Strings.PROCESS_FEE_ERR) + e.ToString();
				Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessFee - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				// -1 and not approved for any exception after the fee was read, for example while
				// logging.
				pRValue.ResultCode = "-1";
				pRValue.WasApproved = false;
			}
			finally
			{
			}
			return pRValue;
		}

		#endregion

		#region ProcessECheck
		/// <summary>
		/// E-check sale. It follows the card sale sequence but posts to Url2 with Id1 and Id2 and
		/// does not decrypt fields. When ExternalSource is "01" it first swaps in the account and
		/// routing numbers from a stored profile. Status "1" or "10" counts as approved. The UTL045
		/// arguments match the card sale: the 40-character cut, then AdditionalData.
		/// </summary>
		public override PaymentAuthorizationReturn ProcessECheck(DataProvider.ECheckPaymentParameter eCheckPayment)
		{
			bool bDatabaseUpdated = false;
			string strTemp = String.Empty;

			int LogEntryId = -1;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			try
			{
				#region Retrieve FIS payment configuration

				//Retrieve the configuration info needed for this operation
				DataProvider.PaymentGatewayConnectionInfo PaymentGatewayConn;

				#endregion

				try
				{
					#region Configuration and Parameter settings

					DataUtilities.WriteLog("FISPaymentAuthorization::ProcessECheck parameters: " + eCheckPayment.ToString(), TraceEventType.Information, "Information");

					if (SetPaymentGatewayDA() == true && SetExternalAppDA(eCheckPayment.PortalID) == true)
					{
						// Same "S" and "TRC" values the other sale paths pass as literals; the "A"
						// entry below still uses literals.
						const string paymentValue = "S";
						// S for sale
						const string transactonCode = "TRC";
						// The fee is folded into the browser info text of the "S" entry, for
						// example BrowserInfo + "(Fee: 1.5)".
						LogEntryId = PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
																		eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber,
																		paymentValue, transactonCode, eCheckPayment.ThirdParty, "",
																		eCheckPayment.BrowserInfo + "(Fee: " + eCheckPayment.FeeAmount.ToString()  + ")",
																		eCheckPayment.Amount, -1, "", eCheckPayment.ExternalSource);
						// Links the "S" entry id into the "A" entry and UTL045 record below.
						eCheckPayment.TransactionID = LogEntryId;

						//By performing the InsertLogEntry LogEntryId can be checked to ensure safe operation
						if (LogEntryId != -1)
						{
							rValue.ResultValue = LogEntryId.ToString();
							rValue.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

							#region Retrieve FIS connection info
							// Read after the "S" entry, so a missing configuration leaves a logged
							// start with no "A" entry.
							PaymentGatewayConn = DataUtilities.GetPaymentGatewayConnectionInfo(eCheckPayment.PortalID);

							//id1: L2GMerchantCode id2: Password id3: SettleMerchantCode url1: PaymentCardUrl
							if (!PaymentGatewayConn.IsFilled)
							{
								rValue.ResultText += Strings.PAYMENT_GATEWAY_CONN_FAIL;
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}
							DataUtilities.WriteLog("FISPaymentAuthorization::ProcessECheck info: URL: " + PaymentGatewayConn.Url2 + 
								" L2GMerchantCode: " +
								DataUtilities.Abbreviate(PaymentGatewayConn.Id1) + 
								" SettleMerchantCode: " +
								DataUtilities.Abbreviate(PaymentGatewayConn.Id3), TraceEventType.Information, "Information");
							#endregion

							//strip non-digits from phone number
							eCheckPayment.PhoneNumber = Utilities.JustDigits(eCheckPayment.PhoneNumber);

							//if it is a profile then retrieve the account and routing numbers
							if (eCheckPayment.ExternalSource.Trim() == "01")  //Profile Id
							{
								// For a profile payment, RoutingNumber holds an integer profile id
								// on input. After this step both fields hold the real values.
								// Failures throw from ReadECheckProfile and land in the outer
								// catch as -6, after the "S" entry exists.
								DataProvider.ECheckPaymentProfile ObTemp = ReadECheckProfile(eCheckPayment);
								eCheckPayment.CheckAccountNumber = ObTemp.AccountNumber;
								eCheckPayment.RoutingNumber = ObTemp.RoutingNumber;
							}

							//CALLING: Process Personal Check
							// Try to submit the transaction to FIS site.

							Advanced.WebService.PaymentGateway.FIS.Domain.eCheckPayment ccPayment = null;

							try
							{
								ccPayment = Advanced.WebService.PaymentGateway.FIS.Domain.eCheckPayment.Build(eCheckPayment);
								ccPayment.L2GMerchantCode = PaymentGatewayConn.Id1;
								// Unlike the check token request, the sale request does not set
								// SettleMerchantCode.
								ccPayment.Password = PaymentGatewayConn.Id2;
							}
							catch (System.Exception e)
							{
								rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
								Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessECheck - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}

							Http.FIS.Submitter submitter = new Http.FIS.Submitter();
							submitter.Url = PaymentGatewayConn.Url2;
							submitter.paymentData = ccPayment.AsNameValueCollection();

							// Submit to the FIS web site
							NameValueCollection results = submitter.Submit();

							// Determine if error occured
							Advanced.WebService.PaymentGateway.FIS.Domain.Response response = Advanced.WebService.PaymentGateway.FIS.Domain.Response.Build(results);

							if (null != response)
							{
								// Check if FIS response return success
								if (response.Status == "1" || response.Status == "10") // "1" approved and "2" declined
								{
									rValue.WasApproved = true;
									
									rValue.ResultCode = response.RC;
									rValue.ResultText = rValue.ResultText + ": " + response.RCString;
									rValue.ResultValue = response.RC;
									rValue.AuthCode = response.ProcessorAuthCode;
									// The FIS transaction id kept here feeds the "A" entry text
									// and the UTL045 insert.
									rValue.AdditionalData = response.TransactionID;
									rValue.AdditionalData2 = response.TransDateStamp;
								}
								else
								{
									rValue.WasApproved = false;
									rValue.ResultCode = response.RC;
									rValue.ResultValue = response.RC;
									rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
									rValue.ResultText += response.RC;
									rValue.ResultText = rValue.ResultText + ", " + response.RCString;
									rValue.ResultText = rValue.ResultText += ")";
									// A decline continues to the "A" entry, and the closing
									// assignment replaces this text.
									rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								}
							}
							else
							{
								// Returns before the "A" entry, with -2 or -3 depending on whether
								// the submitter recorded an error.
								rValue.WasApproved = false;
								if (null != submitter.oError)
								{
									// Something wrong occured where the POST is performed.
									rValue.ResultCode = "-2";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, submitter.oError.Message);
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessECheck - Error: " + submitter.oError.Message, System.Diagnostics.TraceEventType.Error, "Error");
								}
								else
								{
									rValue.ResultCode = "-3";
									rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, "Response object is null");
									Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessCreditCard - Error: Response object is null", System.Diagnostics.TraceEventType.Error, "Error");
								}
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
								return rValue;
							}

							#region Log Entry A
							//Log Entry Mechanism for creditcard success/failure							
							if (PaymentGatewayDA.CreateLogEntry(eCheckPayment.PortalID, eCheckPayment.Key,
								eCheckPayment.CustomerNumber, eCheckPayment.AccountNumber,
								"A", "TRC", eCheckPayment.ThirdParty,
								rValue.ResultCode.ToString(), "[" + eCheckPayment.TransactionID.ToString() + "] " +
									rValue.AdditionalData, eCheckPayment.Amount, eCheckPayment.TransactionID,
									rValue.AdditionalData, eCheckPayment.ExternalSource) == -1)
							{

								//LOG FAILURE - 
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
								// A failed "A" write keeps the flag false, giving success with
								// errors for an approval.
								bDatabaseUpdated = false;  //FALSE IF LOG FAILS	
							}
							else
							{
								//LOG SUCCESS
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
								// The only place the flag turns true in this method.
								bDatabaseUpdated = true;  //TRUE if LogEntryA == success
							}

							#endregion  //END of Log Entry A

							#region Insert into UTL045
							//Make a well documented decision - by design payment will be recorded as posted when payment is authorized.

							if (rValue.WasApproved == true && eCheckPayment.InsertUTL045 == true)
							{
								// Cut to at most 40 characters, e.g. a 50-character id keeps its
								// first 40. A null AdditionalData would throw on Trim and reach
								// the -6 catch.
								string ArOption = rValue.AdditionalData.Trim();
								//trim down to the numeric only, since this is what is common to all payment gateways
								if (ArOption.Length > 40)
								{
									ArOption = ArOption.Substring(0, 40);
								}

								string Ret = ExternalAppDA.InsertUTL045(eCheckPayment.PortalID,
									eCheckPayment.Key,
									eCheckPayment.CustomerNumber,
									eCheckPayment.AccountNumber,
									eCheckPayment.TransactionCode,
									eCheckPayment.Amount,
									ArOption,
									rValue.AdditionalData,
									eCheckPayment.ThirdParty,
									eCheckPayment.TransactionID, System.DateTime.Now);
								// Whitespace-only results count as success because of the Trim.
								if (Ret.Trim() != "")
								{
									rValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, Ret.Trim());
									// Downgrades an approved, logged payment to success with
									// errors.
									bDatabaseUpdated = false;
								}
							}
							#endregion  //END InsertUTL045 Block

						}
						else
						{
							// -5: the "S" entry failed, and FIS was not contacted.
							rValue.ResultCode = "-5";
							rValue.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
						}
					}   //END ExternalApp and PaymentGateway
					#endregion
				}
				catch (System.Exception e)
				{
					// Keeps WasApproved as it stood, so an exception after approval returns
					// approved with -6.
					rValue.ResultCode = "-6";
					rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessECheck - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				}
			}
			finally
			{
			}
			// Same three-way text choice as the card sale, with strTemp empty.
			rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated, strTemp);
			return rValue;
		}
		#endregion
	
		#region ProcessReturn
		/// <summary>
		/// Handles a result FIS has already delivered: no "S" entry and no post. It checks the key,
		/// fills customer, account, UTL045 flag and transaction code from stored parameters, and
		/// maps input.AuthorizationValues onto rValue. Then it writes the "A" entry and the
		/// optional UTL045 record. An invalid key returns rValue as initialized, without user text.
		/// </summary>
		public override PaymentAuthorizationReturn ProcessReturn(DataProvider.ProcessPayment input)
		{
			bool IsValid = false;
			if (DataUtilities.IsValidKey(input.PortalID, input.Key) == true)
			{
				IsValid = true;
			}
			else
			{
				DataUtilities.WriteLog("FISPaymentAuthorization::ProcessReturn:  Invalid Key", TraceEventType.Error, "Error");
			}

			string strTemp = string.Empty;
			// Starts as true here, unlike the other methods, because no "S" step precedes the "A"
			// entry.
			bool bDatabaseUpdated = true;

			PaymentAuthorizationReturn rValue = InitializeReturnValue();
			// Passed as ThirdParty to the "A" entry and UTL045, in place of a caller-supplied
			// value.
			string strGtwName = "FIS";

			if (IsValid)
			{
				try
				{
					DataUtilities.WriteLog("FISPaymentAuthorization::ProcessReturn parameters: " + input.ToString(), TraceEventType.Information, "Information");
					if (SetPaymentGatewayDA() == true && SetExternalAppDA(input.PortalID) == true)
					{
						string PassPhrase = string.Empty;
						string PemFilePassword = string.Empty;

						// Stored parameters are looked up by portal, key, external source and
						// unique id.
						List<DataProvider.PaymentParameterList> prList = DataUtilities.RetrieveParameters(input.PortalID, input.Key, input.ExternalSource, input.UniqueId);
						// Fewer than six rows are treated as missing parameters; five rows count
						// as none. Only the four keys below are read. A repeated key keeps its
						// last value. bool.Parse throws on text other than "true" or "false", in
						// any case, and that lands in the -6 catch.
						if (prList.Count > 5)
						{
							foreach (DataProvider.PaymentParameterList item in prList)
							{
								DataProvider.PaymentParameterList prListTemp = item;
								switch (prListTemp.Key)
								{
									case "C_CUSTOMER":
										input.Customer = prListTemp.Value;
										break;
									case "C_ACCOUNT":
										input.Account = prListTemp.Value;
										break;
									case "L_INSERTUTL045":
										input.InsertUTL045 = bool.Parse(prListTemp.Value);
										break;
									case "C_TRANSACTIONCODE":
										input.TransactionCode = prListTemp.Value;
										break;
								}
							}
						}
						else
						{
							// Skips mapping and logging. The closing text is still built, with
							// bDatabaseUpdated true.
							IsValid = false;
							DataUtilities.WriteLog(string.Format("FISPaymentAuthorization::ProcessReturn.  No values found in Parameters table: {0} {1} {2} {3}", input.PortalID, input.Key, input.ExternalSource, input.UniqueId), TraceEventType.Error, "Error");
						}
						if (IsValid)
						{
							string authorizationCode = string.Empty;
							string returnCode = string.Empty;
							string returnMessage = string.Empty;
							string processorAuthCode = string.Empty;
							string settleCode = string.Empty;

							PaymentParameterList item = new PaymentParameterList();
							// Keys are matched exactly and in lowercase; a repeated key keeps its
							// last value. A missing key leaves its variable empty, so the result
							// fields get "".
							foreach (PaymentParameterList item_loopVariable in input.AuthorizationValues)
							{
								item = item_loopVariable;
								switch (item.Key)
								{
									case "transactionid":
										authorizationCode = item.Value;
										break;
									case "returncode":
										returnCode = item.Value;
										break;
									case "returnmessage":
										returnMessage = item.Value;
										break;
									case "processorauthcode":
										processorAuthCode = item.Value;
										break;
									case "settlecode":
										settleCode = item.Value;
										break;
								}
							}

							#region Result Handling
							// Only the exact, case-sensitive text "APPROVED" counts as approval.
							// Any other message, including an empty one, takes the decline branch
							// with the return code copied into ResultCode and ResultValue.
							if (returnMessage == "APPROVED")
							{
								rValue.WasApproved = true;
								rValue.ResultCode = returnCode;
								rValue.ResultText = rValue.ResultText + ": " + returnMessage;
								rValue.ResultValue = returnCode;
								rValue.AuthCode = processorAuthCode;
								// AdditionalData gets the FIS transaction id, which the "A" entry
								// and UTL045 use.
								rValue.AdditionalData = authorizationCode;
							}
							else
							{
								rValue.WasApproved = false;
								rValue.ResultCode = returnCode;
								rValue.ResultValue = returnCode;
								// For a message "M", ResultText ends with ": Authorization Errors
								// - (M)".
								rValue.ResultText = rValue.ResultText += ": Authorization Errors - (";
								rValue.ResultText += returnMessage;
								rValue.ResultText = rValue.ResultText += ")";
								rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated);
							}
							#endregion


							#region Log Entry A
							//Log Entry Mechanism for creditcard success/failure							
							if (PaymentGatewayDA.CreateLogEntry(input.PortalID, input.Key,
								input.Customer, input.Account,
								"A", "TRC", strGtwName,
								rValue.ResultCode.ToString(), "[" + input.TransactionID.ToString() + "] " +
									rValue.AdditionalData, input.Amount, input.TransactionID,
									rValue.AdditionalData, input.ExternalSource) == -1)
							{

								//LOG FAILURE - 
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
								// A failed "A" write reports success with errors for an approval.
								bDatabaseUpdated = false;  //FALSE IF LOG FAILS	
							}
							else
							{
								//LOG SUCCESS
								rValue.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
								// Sets true again, matching the flag's starting value.
								bDatabaseUpdated = true;  //TRUE if LogEntryA == success
							}

							#endregion  //END of Log Entry A

							#region Insert into UTL045
							//Making a well documented decision - by design payment will be recorded as posted when payment is authorized. 
							if (rValue.WasApproved == true && input.InsertUTL045 == true)
							{
								// Cut to at most 40 characters. When no "transactionid" was sent,
								// AdditionalData is empty here and an empty value is inserted.
								string ArOption = rValue.AdditionalData.Trim();
								//trim down to the numeric only, since this is what is common to all payment gateways
								if (ArOption.Length > 40)
								{
									ArOption = ArOption.Substring(0, 40);
								}
								string Ret = ExternalAppDA.InsertUTL045(input.PortalID,
									input.Key,
									input.Customer,
									input.Account,
									input.TransactionCode,
									input.Amount,
									ArOption,
									rValue.AdditionalData,
									strGtwName,
									input.TransactionID,
									System.DateTime.Now);
								if (Ret.Trim() != "")
								{
									rValue.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, Ret.Trim());
									// A non-blank UTL045 result downgrades an approved return to
									// success with errors.
									bDatabaseUpdated = false;  //FALSE IF LOG FAILS	
								}
							}
							#endregion

						}  //END IF IsValid from parameters check
					}
				}
				catch (System.Exception e)
				{
					// -6 for exceptions such as a bool.Parse failure or a data access error.
					rValue.ResultCode = "-6";
					rValue.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
					Advanced.WebService.PaymentGateway.DataProvider.DataUtilities.WriteLog("FISPaymentAuthorization::ProcessReturn - Error: " + e.Message, System.Diagnostics.TraceEventType.Error, "Error");
				}
				finally
				{
				}
				// Runs only for a valid key. With an invalid key the method returns without this
				// text.
				rValue.UserFriendlyResultText = BuildUserFriendlyResultText(rValue.WasApproved, bDatabaseUpdated, strTemp);
			}
			return rValue;
		}
		#endregion
		public override PaymentAuthorizationReturn RefundPayment()
		{
			throw new NotImplementedException();
		}

		public override PaymentAuthorizationReturn ProcessRecurringCheck(DataProvider.RecurringPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}

		public override PaymentAuthorizationReturn DeleteCCRecurringToken(DataProvider.CreditCardPaymentParameter CreditCardPayment)
		{
			throw new NotImplementedException();
		}

		public override PaymentAuthorizationReturn DeleteCheckRecurringToken(DataProvider.ECheckPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}

		public override PaymentAuthorizationReturn GetAuthorizationCode()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Resolves an e-check profile. RoutingNumber must parse as an integer profile id. The
		/// external SYS001 info must be filled, because RetrieveECheckProfile takes it. The
		/// retrieved profile must also be filled. Each failure throws ApplicationException to the
		/// caller, ProcessECheck, whose catch turns it into -6.
		/// </summary>
		private DataProvider.ECheckPaymentProfile ReadECheckProfile(DataProvider.ECheckPaymentParameter eCheckPayment)
		{
			int checkProfileId = 0;
			// Non-numeric, empty or out-of-range text, e.g. "12A", fails TryParse and throws
			// before any database call.
			if (!int.TryParse(eCheckPayment.RoutingNumber, out checkProfileId))
			{
				throw new ApplicationException("Invalid profile id.");
			}

			// Read from ExternalAppDA, which needs SetExternalAppDA to have run, as it has in
			// ProcessECheck.
			DataProvider.SYS001Info sys001Info = ExternalAppDA.GetSys001Info_V3();
			if (!sys001Info.IsFilled)
			{
				throw new ApplicationException("Failed to retrieve SYS001info.");
			}

			DataProvider.ECheckPaymentProfile rValue = PaymentGatewayDA.RetrieveECheckProfile(checkProfileId, sys001Info);

			if (!rValue.IsFilled)
			{
				throw new ApplicationException("Failed to retrieve ECheckPaymentProfile.");
			}

			return rValue;
		}
	}
}
