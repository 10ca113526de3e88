/*
 * Mock payment authorizer that returns fixed approvals for fee, card, check, void and
 * credit-card-token requests instead of contacting a gateway. Most methods start from
 * InitializeReturnValue and overwrite the code, reference and approval fields with constants.
 * ProcessRecurringCreditCard still goes through the data-access objects. It writes a start log
 * entry, a completion log entry and, when asked, a UTL045 record around a fixed approval. Refund,
 * authorization-code, check-token, recurring-check, return and status requests throw
 * NotImplementedException.
 */
namespace Advanced.WebService.PaymentGateway
{
	using System;
	using Advanced.WebService.PaymentGateway.DataProvider;
	using System.Diagnostics;
	using System.Text;

	/// <summary>
	/// Mock implementation of the TransFirstPaymentAuthorization class. Returns fixed test results
	/// instead of contacting a payment gateway.
	/// </summary>
	public class MockTransFirstPaymentAuthorization : PaymentAuthorization
	{
		/// <summary>
		/// ResultCode value set by every approving path in this class; ProcessRecurringCreditCard
		/// also compares against it to decide whether to append the completed-transaction text.
		/// </summary>
		const string RESPONSE_SUCCESS = "0";
		const string RESPONSE_FAILURE = "-10";

		#region ProcessFee
		/// <summary>
		/// Mock fee processing; always assigns a 0.00 fee.
		/// </summary>
		/// <param name="PaymentFee">The fee information to process.</param>
		/// <seealso cref="DataProvider.PaymentFeeParameter"/>
		public override PaymentAuthorizationReturn ProcessFee(PaymentFeeParameter PaymentFee)
		{
			// InitializeReturnValue is called before the try block, so the catch below always has
			// an object whose ResultText it can append to.
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = InitializeReturnValue();
			try
			{
				// A null PaymentFee fails here on ToString(); the catch then turns that into an
				// unapproved result instead of letting the exception escape.
				DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::ProcessFee parameters: {0}", PaymentFee.ToString()), TraceEventType.Information, "Information");
				
				// The fee is reported as the string "0.00" in ResultValue and approved regardless
				// of what PaymentFee contains.
				v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
				v_PaymentAuthorizationReturn.ResultText		= "Default 0.00 fee amount assigned.";
				v_PaymentAuthorizationReturn.WasApproved	= true;
				v_PaymentAuthorizationReturn.ResultValue	= "0.00"; 
				v_PaymentAuthorizationReturn.UserFriendlyResultText = Strings.PROCESS_FEE_SUCCESS;

				DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::ProcessFee Default 0.00 fee amount assigned."), TraceEventType.Information, "Information");

			}
			catch (Exception e)
			{
				// Appends the error text and the full exception to whatever ResultText
				// InitializeReturnValue produced, rather than replacing it.
				v_PaymentAuthorizationReturn.ResultText += string.Format(": {0} : ", Strings.PROCESS_FEE_ERR) + e.ToString();
				DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::ProcessFee - Error: {0}", e.Message), TraceEventType.Error, "Error");
				v_PaymentAuthorizationReturn.WasApproved	= false;
			}

			return(v_PaymentAuthorizationReturn);
		}
		#endregion

		#region ProcessCreditCard
		/// <summary>
		/// Mock credit card processing; always approves.
		/// </summary>
		/// <param name="CreditCardPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.CreditCardPaymentParameter"/>
		public override PaymentAuthorizationReturn ProcessCreditCard(CreditCardPaymentParameter CreditCardPayment)
		{
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;
		
		    // The CreditCardPayment argument is never read, so a null argument still yields an
		    // approval.
		    v_PaymentAuthorizationReturn = InitializeReturnValue();

		    v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			// The fixed reference carries a suffix per operation: "(card)" here, "(check)" for
			// eChecks and "(void)" for voids.
			v_PaymentAuthorizationReturn.AdditionalData	= "T-12345(card)";
            // AdditionalData2 is set to an empty string rather than left at its initialized value.
            v_PaymentAuthorizationReturn.AdditionalData2 = "";
            v_PaymentAuthorizationReturn.WasApproved	= true;
			
            return(v_PaymentAuthorizationReturn);
        }
		#endregion

		#region ProcessECheck
		/// <summary>
		/// Mock checking account payment processing; always approves.
		/// </summary>
		/// <param name="eCheckPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.ECheckPaymentParameter"/>
		public override PaymentAuthorizationReturn ProcessECheck(ECheckPaymentParameter eCheckPayment)
		{
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;

			// As with card payments, eCheckPayment is not read and no logging or data access
			// happens.
			v_PaymentAuthorizationReturn = InitializeReturnValue();
			v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			v_PaymentAuthorizationReturn.AdditionalData	= "T-12345(check)";
            v_PaymentAuthorizationReturn.AdditionalData2 = "";
            v_PaymentAuthorizationReturn.WasApproved	= true;
			return(v_PaymentAuthorizationReturn);
		}
		#endregion

		#region VoidPayment
		/// <summary>
		/// Mock Void processing; always approves.
		/// </summary>
		/// <param name="transactionVoid">The payment information to process.</param>
		/// <seealso cref="DataProvider.TransactionVoidParameter"/>
		public override PaymentAuthorizationReturn VoidPayment(TransactionVoidParameter transactionVoid) 
		{
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;

			// transactionVoid is ignored; every void reports success with the fixed
			// "T-12345(void)" reference.
			v_PaymentAuthorizationReturn = InitializeReturnValue();

			v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			v_PaymentAuthorizationReturn.AdditionalData	= "T-12345(void)";
            v_PaymentAuthorizationReturn.AdditionalData2 = "";
            v_PaymentAuthorizationReturn.WasApproved	= true;
                                       
			return(v_PaymentAuthorizationReturn);
		}
		#endregion

		#region RefundPayment
		/// <summary>
		/// Refund processing is not implemented.
		/// </summary>
		public override PaymentAuthorizationReturn RefundPayment() 
		{
			// The call is logged before the exception is thrown, so attempted refunds still leave
			// a trace.
			DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::RefundPayment parameters: {0}", "<no parameters>"), TraceEventType.Information, "Information");
			throw new NotImplementedException();
		}
		#endregion

		#region GetAuthorizationType
		/// <summary>
		/// Returns the name the current transaction processor (e.g., TransFirstPaymentAuthorization or
		/// HPGPaymentAuthorization).
		/// </summary>
		public override PaymentAuthorizationReturn GetAuthorizationType() 
		{
			DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::GetAuthorizationType parameters: {0}", "<no parameters>"), TraceEventType.Information, "Information");
			// Built with new rather than InitializeReturnValue, so only ResultCode, ResultValue
			// and ResultText are set here. ResultText reports "TransFirstPaymentAuthorization",
			// not the mock's own class name.
			PaymentAuthorizationReturn procFeeResults = new PaymentAuthorizationReturn();
			
			procFeeResults.ResultCode   = RESPONSE_SUCCESS;
			procFeeResults.ResultValue  = RESPONSE_SUCCESS;
			procFeeResults.ResultText   = "TransFirstPaymentAuthorization";
			
			return(procFeeResults);
		}
		#endregion

		#region GetAuthorizationCode
		/// <summary>
		/// This method is not yet implemented.
		/// </summary>
		public override PaymentAuthorizationReturn GetAuthorizationCode() 
		{
			// Logs the call first, then throws, in the same way as RefundPayment.
			DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::GetAuthorizationCode parameters: {0}", "<no parameters>"), TraceEventType.Information, "Information");
			throw new NotImplementedException();
		}
		#endregion

		#region FixMissingUTL045Recs
		/// <summary>
		/// Logs the parameters only; this mock does not fix missing UTL045 records and returns
		/// a default value.
		/// </summary>
		public override PaymentAuthorizationReturn FixMissingUTL045Recs(
			int		PortalID, 
			string	Key, 
			DateTime	MinDate, 
			DateTime	MaxDate,
			string		TransactionCode)
		{
			// Produces text such as "PortalID = 7;Key = abc;MinDate = …;MaxDate =
			// …;TransactionCode = X". A null Key or TransactionCode formats as empty text.
			StringBuilder sbLogParms = new StringBuilder()
				.AppendFormat("PortalID = {0};", PortalID.ToString())
				.AppendFormat("Key = {0};", Key)
				.AppendFormat("MinDate = {0};", MinDate.ToString())
				.AppendFormat("MaxDate = {0};", MaxDate.ToString())
				.AppendFormat("TransactionCode = {0}", TransactionCode);

			DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::FixMissingUTL045Recs parameters: {0}", sbLogParms.ToString()), TraceEventType.Information, "Information");
			// PaymentAuthorizationReturn accepts null elsewhere in this class, so default here is
			// null; callers receive no result object from this method.
			PaymentAuthorizationReturn PaymentAuthorizationReturn = default(PaymentAuthorizationReturn);

			return(PaymentAuthorizationReturn);
		}
		#endregion

		#region CreateCCRecurringToken
		/// <summary>
		/// create token
		/// </summary>
		/// <param name="CreditCardPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.CreditCardPaymentParameter"/>
		public override PaymentAuthorizationReturn CreateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
		{
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;
		
			// CreditCardPayment is unused; the token returned in ResultValue is always
			// "T-token-new".
			v_PaymentAuthorizationReturn = InitializeReturnValue();

		    v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			v_PaymentAuthorizationReturn.ResultValue	= "T-token-new";
			v_PaymentAuthorizationReturn.ResultText		= "CreateCCRecurringToken test";
            v_PaymentAuthorizationReturn.WasApproved	= true;
                     
	        return(v_PaymentAuthorizationReturn);
        }
		#endregion

        #region UpdateCCRecurringToken
		/// <summary>
		/// update token
		/// </summary>
		/// <param name="CreditCardPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.CreditCardPaymentParameter"/>
		public override PaymentAuthorizationReturn UpdateCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
		{
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;
		
			// Same fixed pattern as token creation, with "T-token-updated" as the token value.
			v_PaymentAuthorizationReturn = InitializeReturnValue();

		    v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			v_PaymentAuthorizationReturn.ResultValue	= "T-token-updated";
			v_PaymentAuthorizationReturn.ResultText		= "UpdateCCRecurringToken test";
            v_PaymentAuthorizationReturn.WasApproved	= true;

            return(v_PaymentAuthorizationReturn);
        }
		#endregion	

        #region DeleteCCRecurringToken
		/// <summary>
		/// delete token
		/// </summary>
		/// <param name="CreditCardPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.CreditCardPaymentParameter"/>
        public override PaymentAuthorizationReturn DeleteCCRecurringToken(CreditCardPaymentParameter CreditCardPayment)
        {
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;
		
			// Reports the token as deleted with the fixed value "T-token-deleted"; nothing is
			// removed anywhere.
			v_PaymentAuthorizationReturn = InitializeReturnValue();

		    v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
			v_PaymentAuthorizationReturn.ResultValue	= "T-token-deleted";
            v_PaymentAuthorizationReturn.ResultText		= "Delete CCRecurringTocken test";
            v_PaymentAuthorizationReturn.WasApproved	= true;

            return(v_PaymentAuthorizationReturn);
        }
		#endregion

        #region ProcessRecurringCreditCard
		/// <summary>
		/// Mock recurring credit card processing. Writes the log entries and posts the UTL045 record
		/// around a fixed test approval.
		/// </summary>
		/// <param name="CreditCardPayment">The payment information to process.</param>
		/// <seealso cref="DataProvider.RecurringPaymentParameter"/>
		public override PaymentAuthorizationReturn ProcessRecurringCreditCard(RecurringPaymentParameter CreditCardPayment)
		{
            // Stays false unless the completion log entry succeeds; a UTL045 insert failure later
            // forces it back to false.
            bool bLogSuccess = false;
            // -1 is the failure value CreateLogEntry returns, checked below.
            int transRefNum = -1;
			PaymentAuthorizationReturn v_PaymentAuthorizationReturn = null;


            v_PaymentAuthorizationReturn = InitializeReturnValue();
            // Starts ResultText with the processing-error text, so a result that leaves before a
            // later step replaces it still carries that message.
            v_PaymentAuthorizationReturn.ResultText += string.Format("{0}.", Strings.PROCESS_CREDIT_CARD_ERR);
	        try 
			{
				// The log label says ProcessCreditCard although this is the recurring method; a
				// null CreditCardPayment throws here and reaches the catch.
				DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::ProcessCreditCard parameters: {0}", CreditCardPayment.ToString()), TraceEventType.Information, "Information");

				// Set up our data access objects
				if (SetPaymentGatewayDA() && SetExternalAppDA(CreditCardPayment.PortalID)) 
				{
			        // Make an initial log entry in the PaymentGateway database.
			        transRefNum = PaymentGatewayDA.CreateLogEntry(
			            CreditCardPayment.PortalID, 
			            CreditCardPayment.Key,
			            CreditCardPayment.CustomerNumber,
			            CreditCardPayment.AccountNumber, 
			            "S", 
			            "TRC", 
			            CreditCardPayment.ThirdParty, 
			            "",
			            CreditCardPayment.BrowserInfo,
			            CreditCardPayment.Amount, 
			            -1, 
			            "", CreditCardPayment.ExternalSource);

					// Save the reference number
					CreditCardPayment.TransactionID = transRefNum;

					// When the start entry failed, this block is skipped and the result keeps its
					// initialized values; the completion entry below is still written, using
					// TransactionID -1.
					if (transRefNum != -1) 
					{
						// The reference number is exposed to callers only until the fixed test
						// result below replaces the whole object.
						v_PaymentAuthorizationReturn.ResultValue = transRefNum.ToString();
						v_PaymentAuthorizationReturn.ResultText = Strings.LOG_ENTRY_S_SUCCESS;

						// are the API parameters set?
						if (!(DataUtilities.GetPaymentGatewayConnectionInfo(CreditCardPayment.PortalID).IsFilled)) 
						{
							// Missing gateway connection settings end the call early. The start
							// log entry exists but no completion entry or UTL045 record is
							// written.
							v_PaymentAuthorizationReturn.ResultText += string.Format(" : {0}", Strings.PAYMENT_GATEWAY_CONN_FAIL);
				            // bLogSuccess is still false here, so the user-friendly text reflects
				            // a failed log.
				            v_PaymentAuthorizationReturn.UserFriendlyResultText = BuildUserFriendlyResultText(v_PaymentAuthorizationReturn.WasApproved, bLogSuccess);
							return(v_PaymentAuthorizationReturn);
						}

	                    // Fixed test result in place of a gateway call
	                    v_PaymentAuthorizationReturn = InitializeReturnValue();
	                    // Reinitializing drops the ResultValue and start-entry text set above;
	                    // only the completion suffixes appended below survive.
	                    v_PaymentAuthorizationReturn.ResultCode		= RESPONSE_SUCCESS;
				        v_PaymentAuthorizationReturn.AdditionalData	= "T-12345";
				        v_PaymentAuthorizationReturn.ResultText		= "ProcessRecurringCreditCard test";
	                    v_PaymentAuthorizationReturn.WasApproved	= true;       
					}

					// ResultCode is compared as a string, so only an exact "0" counts as success.
					if (v_PaymentAuthorizationReturn.ResultCode.Equals(RESPONSE_SUCCESS)) 
					{
						// Appended to the fixed test text, giving "ProcessRecurringCreditCard test
						// : " followed by the completion text.
						v_PaymentAuthorizationReturn.ResultText += string.Format(" : {0}", Strings.TRAN_COMPLETED);
                    }

					// The second entry ("A") links to the first through TransactionID. Its
					// description is built as "[TransactionID] AdditionalData", e.g. "[42]
					// T-12345" when the start entry returned 42.
					if (PaymentGatewayDA.CreateLogEntry(
						CreditCardPayment.PortalID,
						CreditCardPayment.Key,
						CreditCardPayment.CustomerNumber,
						CreditCardPayment.AccountNumber,
						"A",
						"TRC",
						CreditCardPayment.ThirdParty,
					    v_PaymentAuthorizationReturn.ResultCode.ToString(),
						string.Format("[{0}] {1}", CreditCardPayment.TransactionID, v_PaymentAuthorizationReturn.AdditionalData),
						CreditCardPayment.Amount,
						CreditCardPayment.TransactionID,
						v_PaymentAuthorizationReturn.AdditionalData,
						CreditCardPayment.ExternalSource) == -1) 
					{

						// Note that creation of the log record failed. It's okay if this
						// fails, we just need to inform the caller.
						v_PaymentAuthorizationReturn.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_FAIL);
						// The payment outcome is unchanged; only the flag and the result text
						// record the log failure.
						bLogSuccess = false;
					}
					else 
					{
						v_PaymentAuthorizationReturn.ResultText += string.Format(" : {0}", Strings.LOG_ENTRY_A_SUCCESS);
						// This flag feeds BuildUserFriendlyResultText at the end, together with
						// WasApproved.
						bLogSuccess = true;
					}

					// post a LAWS transaction if the payment was approved
					if (v_PaymentAuthorizationReturn.WasApproved && CreditCardPayment.InsertUTL045) 
					{
						// Posts the UTL045 record using the mock's fixed AdditionalData and
						// AdditionalData2 and the current local time. This runs only when approved
						// and the caller set InsertUTL045.
						string lawsFeeBal = ExternalAppDA.InsertUTL045(
							CreditCardPayment.PortalID,
							CreditCardPayment.Key,
							CreditCardPayment.CustomerNumber,
							CreditCardPayment.AccountNumber,
							CreditCardPayment.TransactionCode,
							CreditCardPayment.Amount,
							v_PaymentAuthorizationReturn.AdditionalData,
							v_PaymentAuthorizationReturn.AdditionalData2,
							CreditCardPayment.ThirdParty,
							CreditCardPayment.TransactionID,
							System.DateTime.Now);
					    
						// Any non-blank returned text counts as an error message. A null return
						// would throw here and be handled by the catch.
						if (lawsFeeBal.Trim() != "") 
						{
							v_PaymentAuthorizationReturn.ResultText += string.Format(" : {0} - {1}", Strings.INSERT_UTL045_FAIL, lawsFeeBal.Trim());
							// A failed UTL045 insert leaves WasApproved untouched but marks the
							// logging as unsuccessful for the user-friendly text.
							bLogSuccess = false;
						}
					}
				}
				else 
				{
				    // "-5" marks a data-access setup failure. Because of &&, SetExternalAppDA is
				    // not called when SetPaymentGatewayDA fails.
				    v_PaymentAuthorizationReturn.ResultCode = "-5";
				    v_PaymentAuthorizationReturn.ResultText = string.Format("{0}. {1}", Strings.LOG_ENTRY_S_FAIL, Strings.PAYMENT_NOT_APPROVED);
				}
			}    
			catch (Exception e)
			{
			    // Replaces all ResultText built so far. WasApproved is not changed here, so an
			    // exception after the test approval still leaves it true.
			    v_PaymentAuthorizationReturn.ResultText = string.Format(": {0}: {1}", Strings.PROCESS_CREDIT_CARD_ERR, e.ToString());
			    DataUtilities.WriteLog(string.Format("TransFirstPaymentAuthorization::ProcessCreditCard - Error: {0}", e.Message), TraceEventType.Error, "Error");
			}
			finally
			{
			}
            // Runs on every path except the early connection-info return, which builds its own
            // user-friendly text.
            v_PaymentAuthorizationReturn.UserFriendlyResultText = BuildUserFriendlyResultText(v_PaymentAuthorizationReturn.WasApproved, bLogSuccess);
			return(v_PaymentAuthorizationReturn);
        }
		#endregion

		#region CreateCheckRecurringToken
		/// <summary>
		/// Throws NotImplementedException on any call, as do the other check-token,
		/// recurring-check, return and status members below.
		/// </summary>
		public override PaymentAuthorizationReturn CreateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}
		#endregion

		#region UpdateCheckRecurringToken
		public override PaymentAuthorizationReturn UpdateCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}
		#endregion	

		#region DeleteCheckRecurringToken
		public override PaymentAuthorizationReturn DeleteCheckRecurringToken(ECheckPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}
		#endregion		

		#region ProcessRecurringCheck
		public override PaymentAuthorizationReturn ProcessRecurringCheck(RecurringPaymentParameter eCheckPayment)
		{
			throw new NotImplementedException();
		}
		#endregion

        #region ProcessReturn
        /// <summary>
        /// Returns through this mock always fail with NotImplementedException, whatever input
        /// holds.
        /// </summary>
        public override PaymentAuthorizationReturn ProcessReturn(ProcessPayment input)
        {
            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Status lookups are not supported here; every call throws before portalId or
        /// origTransactionId is used.
        /// </summary>
        public override PaymentAuthorizationReturn GetTransactionStatus(int portalId, string origTransactionId)
        {
            throw new NotImplementedException();
        }
    }
}
