/*
 * Exposes payment operations as ASMX web methods that callers reach per portal: card and e-check
 * charges, recurring tokens, fees, voids, returns, parameter storage, payment history and several
 * read-only lookups. Most methods follow one path: log the inputs with the key and account numbers
 * shortened by DataUtilities.Abbreviate, check the portal key with DataUtilities.IsValidKey, copy
 * the inputs into a parameter object, load the portal's PaymentGatewayConnectionInfo, pick a
 * provider with PaymentAuthorizationFactories.GetFactory(connInfo.ThirdParty), and hand the
 * parameter to that provider. Most failures come back as string result codes on a
 * PaymentAuthorizationReturn, or as an empty DataSet, false or null, rather than as exceptions.
 * The class holds no fields, so calls share no state, and internal calls such as GetPaymentCode
 * and IsPAY005ExtSourceAvailable run as plain method calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using Advanced.WebService.PaymentGateway;
using Advanced.WebService.PaymentGateway.DataProvider;


/// <summary>
/// WS-I Basic Profile 1.1 conformance rules out overloaded operation names, so any new variant of a
/// web method here needs a name of its own, as the numbered methods have.
/// </summary>
[WebService(Namespace = "http://tempuri.org/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class AdvancedPaymentAuthorization : System.Web.Services.WebService
{
    /// <summary>
    /// Takes no key and reads no data beyond one log entry, so a caller can use it to confirm that
    /// the service answers and that logging works.
    /// </summary>
    [WebMethod]
    public string HelloWorld()
    {
        DataUtilities.WriteLog("APG - Inside HelloWorld", System.Diagnostics.TraceEventType.Information, "Information");
        return "Hello World";
    }

    /// <summary>
    /// Result codes: 0 puts the portal's external connection string in ResultValue; -1 means the
    /// key failed, with "Invalid Key" in ResultValue and ResultText left empty; -2 means an
    /// exception, whose message goes into ResultText.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn WhatConnStr(int PortalID, string Key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        // Only the shortened form of the key reaches the log, as in the other methods of this
        // class that log a key.
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ")");
        DataUtilities.WriteLog("Inside WhatConnStr: " + lcStatus.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn WhatConnStrResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        WhatConnStrResult.ResultCode = "-1";
        WhatConnStrResult.ResultValue = "";
        WhatConnStrResult.ResultText = "";
        try
        {
            // The key check comes first, so GetExternalConnectionInfo only runs for a portal whose
            // key passes.
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                ExternalConnectionInfo ConnInfo = DataUtilities.GetExternalConnectionInfo(PortalID);
                WhatConnStrResult.ResultCode = "0";
                WhatConnStrResult.ResultValue = ConnInfo.ConnectionString;
            }
            else
            {
                WhatConnStrResult.ResultCode = "-1";
                // Unlike GetPaymentCode and the processing methods, this method puts the
                // invalid-key text into ResultValue and uses -1 rather than -3, so a caller must
                // read ResultValue to recognise this case.
                WhatConnStrResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            // An exception from either the key check or the connection lookup ends here as -2,
            // with the exception message and an empty value.
            WhatConnStrResult.ResultCode = "-2";
            WhatConnStrResult.ResultText = err.Message;
            WhatConnStrResult.ResultValue = "";
        }
        // The log level follows ResultCode alone: "0" logs as Information and every other code as
        // Error, with the whole result written through its ToString.
        if (WhatConnStrResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("WhatConnStr() Success - Status: " + WhatConnStrResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("WhatConnStr() Error - Status: " + WhatConnStrResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return WhatConnStrResult;
    }

    #region Existing methos
    /// <summary>
    /// Looks up the portal's transaction code for a card type. Code 0 returns the code in
    /// ResultValue, -1 covers both a blank lookup result and an exception (ResultText tells them
    /// apart), and -3 means a failed key. The processing methods call this directly when the caller
    /// leaves TransCode blank, so its log lines also turn up inside their traces.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn GetPaymentCode(int PortalID, string Key, string CardType)
    {
        // The card type is logged as given; only the key is shortened.
        string lcStatus = "GetPaymentCode(" + PortalID.ToString() + "," + DataUtilities.Abbreviate(Key) + "," + CardType + ")";
        DataUtilities.WriteLog("Inside GetPaymentCode: " + lcStatus, System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn GetPaymentCodeResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        GetPaymentCodeResult.ResultCode = "-1";
        GetPaymentCodeResult.ResultValue = "";
        GetPaymentCodeResult.ResultText = "";
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                // DataUtilities.GetPaymentCode takes the card type first and the portal second,
                // the reverse of this method's own order.
                string PaymentCode = DataUtilities.GetPaymentCode(CardType, PortalID);
                // A whitespace-only lookup result counts as not found. A null result makes Trim
                // throw a NullReferenceException, which the catch below turns into -1 with the
                // exception message.
                if (PaymentCode.Trim() != "")
                {
                    // ResultText is "Success" only on this branch; both failure branches below
                    // leave ResultValue empty.
                    GetPaymentCodeResult.ResultCode = "0";
                    GetPaymentCodeResult.ResultText = "Success";
                    GetPaymentCodeResult.ResultValue = PaymentCode;
                }
                else
                {
                    GetPaymentCodeResult.ResultCode = "-1";
                    GetPaymentCodeResult.ResultText = "Payment Code not found";
                    GetPaymentCodeResult.ResultValue = "";
                }
            }
            else
            {
                // -3 for a bad key matches the processing methods, which act only on code "0" from
                // this result and otherwise carry on with the blank code.
                GetPaymentCodeResult.ResultCode = "-3";
                GetPaymentCodeResult.ResultText = "Invalid Key";
                GetPaymentCodeResult.ResultValue = "";
            }
        }
        catch (Exception err)
        {
            // An exception gives the same -1 as a missing code, so only ResultText shows which of
            // the two happened.
            GetPaymentCodeResult.ResultText = err.Message;
            GetPaymentCodeResult.ResultValue = "";
            GetPaymentCodeResult.ResultCode = "-1";
        }
        if (GetPaymentCodeResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetPaymentCode() Success - Status: " + GetPaymentCodeResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetPaymentCode() Error - Status: " + GetPaymentCodeResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return GetPaymentCodeResult;
    }

    /// <summary>
    /// Same contract and result codes as GetPaymentCode, but the portal's PAY005 setting decides
    /// whether extSource takes part. When DataUtilities.IsPAY005ExtSourceUsed returns true, the
    /// lookup goes to DataUtilities.GetPaymentCode2 with extSource; otherwise extSource is ignored
    /// and the plain lookup runs.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn GetPaymentCode2(int PortalID, string Key, string CardType, string extSource)
    {
        // extSource is logged as given next to the card type, so a trace shows both lookup inputs.
        string lcStatus = "GetPaymentCode2(" + PortalID.ToString() + "," + DataUtilities.Abbreviate(Key) + "," + CardType + "," + extSource + ")";
        DataUtilities.WriteLog("Inside GetPaymentCode2: " + lcStatus, System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn GetPaymentCodeResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        GetPaymentCodeResult.ResultCode = "-1";
        GetPaymentCodeResult.ResultValue = "";
        GetPaymentCodeResult.ResultText = "";
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                string PaymentCode = "";

                // The flag is read per call and per portal, and its value is logged so that a
                // trace shows which branch produced the code.
                bool isExtSourceUsedInPAY005 = DataUtilities.IsPAY005ExtSourceUsed(PortalID);
                DataUtilities.WriteLog(string.Format("GetPaymentCode2 - External Source Used? ({0})", isExtSourceUsedInPAY005), System.Diagnostics.TraceEventType.Information, "Information");

                // With the flag off, passing an extSource gives exactly what
                // GetPaymentCode(PortalID, Key, CardType) would return.
                if (isExtSourceUsedInPAY005)
                    PaymentCode = DataUtilities.GetPaymentCode2(CardType, PortalID, extSource);
                else
                    PaymentCode = DataUtilities.GetPaymentCode(CardType, PortalID);

                // A blank result counts as not found whichever branch produced it; a null result
                // throws on Trim and ends in the catch as -1.
                if (PaymentCode.Trim() != "")
                {
                    GetPaymentCodeResult.ResultCode = "0";
                    GetPaymentCodeResult.ResultText = "Success";
                    GetPaymentCodeResult.ResultValue = PaymentCode;
                }
                else
                {
                    GetPaymentCodeResult.ResultCode = "-1";
                    GetPaymentCodeResult.ResultText = "Payment Code not found";
                    GetPaymentCodeResult.ResultValue = "";
                }
            }
            else
            {
                GetPaymentCodeResult.ResultCode = "-3";
                GetPaymentCodeResult.ResultText = "Invalid Key";
                GetPaymentCodeResult.ResultValue = "";
            }
        }
        catch (Exception err)
        {
            // As in GetPaymentCode, an exception and a missing code share -1 and differ only in
            // ResultText.
            GetPaymentCodeResult.ResultText = err.Message;
            GetPaymentCodeResult.ResultValue = "";
            GetPaymentCodeResult.ResultCode = "-1";
        }
        if (GetPaymentCodeResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetPaymentCode2() Success - Status: " + GetPaymentCodeResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetPaymentCode2() Error - Status: " + GetPaymentCodeResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return GetPaymentCodeResult;
    }

    /// <summary>
    /// Returns the portal's configured provider name in ResultValue. Codes: 0 means found, -1 means
    /// a blank provider, -2 means an exception during the lookup, and -3 means a failed key.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn GetPaymentProvider(int PortalID, string Key)
    {
        string lcStatus = "(" + PortalID.ToString() + "," + DataUtilities.Abbreviate(Key) + ")";
        DataUtilities.WriteLog("Inside GetPaymentProvider: " + lcStatus, System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn GetPaymentProviderResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        GetPaymentProviderResult.ResultCode = "-1";
        GetPaymentProviderResult.ResultValue = "";
        GetPaymentProviderResult.ResultText = "";
        // The key check sits outside the try, so an exception thrown by IsValidKey itself is not
        // mapped to -2 and reaches the caller as a SOAP fault.
        if (DataUtilities.IsValidKey(PortalID, Key) == true)
        {
            try
            {
                string PaymentProvider = DataUtilities.GetPaymentProvider(PortalID);
                // A whitespace-only provider name counts as missing and yields -1 rather than 0; a
                // null name throws on Trim and ends as -2.
                if (PaymentProvider.Trim() == "")
                {
                    GetPaymentProviderResult.ResultCode = "-1";
                    GetPaymentProviderResult.ResultValue = "";
                    GetPaymentProviderResult.ResultText = "Payment Provider not found.";
                }
                else
                {
                    GetPaymentProviderResult.ResultCode = "0";
                    GetPaymentProviderResult.ResultValue = PaymentProvider;
                    GetPaymentProviderResult.ResultText = "Sucess";
                }
            }
            catch (Exception err)
            {
                // Only exceptions from the provider lookup reach this catch, because the key check
                // runs before the try.
                GetPaymentProviderResult.ResultCode = "-2";
                GetPaymentProviderResult.ResultValue = "";
                GetPaymentProviderResult.ResultText = err.Message;
            }
        }
        else
        {
            // ResultValue keeps its initial empty string on this path.
            GetPaymentProviderResult.ResultCode = "-3";
            GetPaymentProviderResult.ResultText = "Invalid Key";
        }
        // The log level follows ResultCode, as in the lookup methods above.
        if (GetPaymentProviderResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetPaymentProvider() Success - Status: " + GetPaymentProviderResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetPaymentProvider() Error - Status: " + GetPaymentProviderResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return GetPaymentProviderResult;
    }

    /// <summary>
    /// Older card entry point: it forwards every argument to ProcessCreditCard3 and fills that
    /// method's extra arguments with neutral values.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCreditCard(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
         string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country)
    {
        // Trailing defaults: AmountReadOnly false, TotalAmount 0, ParamedicFee false,
        // DonationAmount 0, empty debit and credit transaction codes, and UniqueId 0.
        // ProcessCreditCard3 still runs its payment-total check, so it reads the stored payment
        // lines for UniqueId 0 under this portal, key and ExternalSource.
        PaymentAuthorizationReturn ProcessCreditCardResult = ProcessCreditCard3(
                PortalID, Key, ThirdParty, TransactionID, Amount, FeeAmount, Name, Address, City, County,
                 State, ZipCode, Email, Phone, CVV2, CCNumber, ExpDate, Notes, lcCustomer, lcAccount, TransCode, BrowserInfo,
                  CardType, Comment1, Comment2, ExternalSource, InsertUTL045, Country,
                  false, 0, false, 0, "", "", 0
                );
        return ProcessCreditCardResult;
    }

    /// <summary>
    /// Main card-charge path. In order, it logs the inputs, checks the key, fills a blank TransCode
    /// from CardType, builds a CreditCardPaymentParameter, and loads the portal's gateway
    /// connection and provider. It then refuses the charge when customer or account is blank
    /// (unless ExternalSource is "02"), or when the stored payment lines for UniqueId add up to
    /// more than Amount. Only after those checks does it call the provider's ProcessCreditCard.
    /// Both refusals return the pre-filled -2 result with WasApproved false; a completed provider
    /// call returns the provider's own result.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCreditCard3(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
             string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
              string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country,
              bool AmountReadOnly, double TotalAmount, bool ParamedicFee, double DonationAmount, string DebitTransCode, string CreditTransCode, double UniqueId)
    {
        // The log line follows the argument list. Card number and key are shortened and CVV2 is
        // reduced to a marker, while name, address, e-mail and phone are written as given.
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        // A CVV2 of any length logs as "***", and a null or empty one logs as nothing, so the log
        // shows only whether a CVV2 was sent.
        lcStatus.Append((string.IsNullOrEmpty(CVV2) ? "" : "***") + ",");
        lcStatus.Append(DataUtilities.Abbreviate(CCNumber) + ",");
        lcStatus.Append(ExpDate + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append("Customer: " + lcCustomer + ",");
        lcStatus.Append("Account: " + lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(Country + ",");
        lcStatus.Append(AmountReadOnly + ",");
        // The extra ProcessCreditCard3 arguments are logged through default string conversion, so
        // booleans show as True or False.
        lcStatus.Append(TotalAmount + ",");
        lcStatus.Append(ParamedicFee + ",");
        lcStatus.Append(DonationAmount + ",");
        lcStatus.Append(DebitTransCode + ",");
        lcStatus.Append(CreditTransCode + ",");
        lcStatus.Append(UniqueId + ")");
        DataUtilities.WriteLog("Inside ProcessCreditCard3: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        // These defaults are what the caller receives whenever no provider result replaces the
        // object: code -2, this text and value "0". The blank customer/account refusal and the
        // payment-total refusal below rely on them and change only WasApproved.
        PaymentAuthorizationReturn ProcessCreditCardResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessCreditCardResult.ResultCode = "-2";
        ProcessCreditCardResult.ResultText = "Error occurred during ProcessCreditCard()";
        ProcessCreditCardResult.ResultValue = "0";
        // Declared outside the try so that the finally block can reach them.
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key yields -3, with "Invalid Key" in both ResultText and AdditionalData,
            // and nothing else runs.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessCreditCardResult.ResultText = "Invalid Key";
                ProcessCreditCardResult.AdditionalData = "Invalid Key";
                ProcessCreditCardResult.ResultCode = "-3";
                ProcessCreditCardResult.ResultValue = "0";
                ProcessCreditCardResult.WasApproved = false;
            }
            else
            {
                // The lookup runs only when TransCode is blank and CardType is not. A null
                // TransCode or CardType makes Trim throw, and the general catch turns that into
                // -3.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    // Calls the GetPaymentCode web method in-process, with its own key check and
                    // logging. Only code "0" changes TransCode; in every other case the blank code
                    // goes on to the provider unchanged.
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                // The parameter object handed to the provider. The caller's ThirdParty set on it
                // here is replaced after the connection lookup.
                CreditCardPaymentParameter oParameter = new CreditCardPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Text fields are normalised the same way: null or empty becomes string.Empty and
                // anything else is trimmed, so "  Main St " reaches the provider as "Main St".
                oParameter.CardHolderName = string.IsNullOrEmpty(Name) ? string.Empty : Name.Trim();
                oParameter.Address = string.IsNullOrEmpty(Address) ? string.Empty : Address.Trim();
                oParameter.City = string.IsNullOrEmpty(City) ? string.Empty : City.Trim();
                oParameter.County = string.IsNullOrEmpty(County) ? string.Empty : County.Trim();
                oParameter.Country = string.IsNullOrEmpty(Country) ? string.Empty : Country.Trim();
                oParameter.State = string.IsNullOrEmpty(State) ? string.Empty : State.Trim();
                oParameter.ZIPCode = string.IsNullOrEmpty(ZipCode) ? string.Empty : ZipCode.Trim();
                oParameter.eMail = string.IsNullOrEmpty(Email) ? string.Empty : Email.Trim();
                oParameter.PhoneNumber = string.IsNullOrEmpty(Phone) ? string.Empty : Phone.Trim();
                // CVV2 and Notes pass through untrimmed and can stay null.
                oParameter.CVV2 = CVV2;
                oParameter.CreditCardNumber = string.IsNullOrEmpty(CCNumber) ? string.Empty : CCNumber.Trim();
                oParameter.ExpiryDate = string.IsNullOrEmpty(ExpDate) ? string.Empty : ExpDate.Trim();
                oParameter.Notes = Notes;
                // CustomerNumber and AccountNumber are kept exactly as given; the blank check
                // further down trims them only for the test.
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.CardType = CardType;
                oParameter.BrowserInfo = BrowserInfo;
                // Comment1 is rebuilt from customer and account, so the caller's Comment1 only
                // reaches the log. Customer "1001" and account "7" give "1001,7", and two nulls
                // give ",".
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Comment2;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;
                oParameter.AmountReadOnly = AmountReadOnly;
                oParameter.TotalAmount = TotalAmount;
                // The amount flags and the debit and credit codes are passed on to the provider
                // without checks here.
                oParameter.ParamedicFee = ParamedicFee;
                oParameter.DonationAmount = DonationAmount;
                oParameter.DebitTransCode = DebitTransCode;
                oParameter.CreditTransCode = CreditTransCode;
                // UniqueId both reaches the provider and selects the stored payment lines summed
                // below.
                oParameter.UniqueId = UniqueId;

                // Connection details come from the portal's configuration, not from the caller.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                // An unfilled connection raises an ApplicationException, which the general catch
                // turns into -3 with the full exception text.
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                // The provider always comes from the portal's configuration here; the caller's
                // ThirdParty argument shows up only in the log.
                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                // The factory is created before the customer/account check, so a provider name
                // that GetFactory rejects fails the call even when the request would have been
                // refused later.
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);

                // Trim here is only for the test. A null AccountNumber, CustomerNumber or
                // ExternalSource throws and ends as -3. ExternalSource "02" passes even with both
                // numbers blank, and " 02 " passes too because it is trimmed first.
                if ((oParameter.AccountNumber.Trim() == string.Empty || oParameter.CustomerNumber.Trim() == string.Empty)
                    && oParameter.ExternalSource.Trim() != "02") //Internal N/A Credit Card Approval
                {
                    // The refusal is logged, but the caller sees only WasApproved false, with the
                    // default -2 code and text.
                    DataUtilities.WriteLog("ProcessCreditCard: Empty Customer/Account Number", System.Diagnostics.TraceEventType.Error, "Error");
                    ProcessCreditCardResult.WasApproved = false;
                }
                else
                {
                    // A new data-access object is built for each call; nothing is cached on the
                    // service.
                    Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                    // Payment lines are read with the same PortalID, Key, ExternalSource and
                    // UniqueId that InsertPaymentData takes, so both calls need matching values
                    // for this check to see the stored lines.
                    var custAcctPaymentList = paDA.GetPaymentData(PortalID, Key, ExternalSource, UniqueId);
                    double totAmount = 0;

                    // A null list counts as no lines and leaves the total at 0, which passes the
                    // check for any Amount of 0 or more.
                    if (custAcctPaymentList != null)
                    {
                        foreach (CustomerAccountPayment item in custAcctPaymentList) totAmount += item.Amount;
                    }
                    // Rounding to cents removes double noise before the comparison. Lines of 0.10
                    // and 0.20 sum to 0.30000000000000004, which rounds to 0.3 and so no longer
                    // exceeds an Amount of 0.3. Math.Round with two digits rounds midpoints to
                    // even.
                    totAmount = Math.Round(totAmount,2);

                    // Only a total strictly above Amount blocks the charge. Lines of 60.00 and
                    // 40.25 give 100.25, which exceeds an Amount of 100.00 and stops the call,
                    // while lines summing to exactly 100.00 go through. The comparison uses the
                    // caller's Amount, not FeeAmount or TotalAmount.
                    if (totAmount > oParameter.Amount)
                    {
                        // ResultCode stays at the pre-filled -2 and nothing is logged for this
                        // refusal beyond the closing status line.
                        ProcessCreditCardResult.WasApproved = false;
                    }
                    else
                    {
                        // The provider's result object replaces the pre-filled one, so none of the
                        // -2 defaults survive a completed provider call.
                        ProcessCreditCardResult = oFactory.PaymentAuthorization.ProcessCreditCard(oParameter);

                    }
                }
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // A provider-selection failure keeps only the exception message and reports -2, the
            // same code as the default error.
            ProcessCreditCardResult.ResultText = "Error during Process Credit Card.  " + err.Message;
            ProcessCreditCardResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            // Any other exception reports -3 using ToString, so ResultText carries the exception
            // type and stack trace. This also covers the unfilled-connection and null-argument
            // cases above.
            ProcessCreditCardResult.ResultText = "Error during Process Credit Card.  " + err.ToString();
            ProcessCreditCardResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        // The log level follows WasApproved, not ResultCode, so a declined charge and a thrown
        // exception both log as Error.
        if (ProcessCreditCardResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessCreditCard() Success - Status: " + ProcessCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessCreditCard() Error - Status: " + ProcessCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessCreditCardResult;
    }

    /// <summary>
    /// Card-charge variant without UniqueId. It has the same key check, code lookup, field
    /// normalisation and provider selection as ProcessCreditCard3, but it skips the blank
    /// customer/account refusal and the stored payment-total check, and it sends the cardholder
    /// Name as Comment2 in place of the caller's Comment2.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCreditCard2(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount,
        string Name, string Address, string City, string County,
         string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
         string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country,
         bool AmountReadOnly, double TotalAmount, bool ParamedicFee, double DonationAmount, string DebitTransCode, string CreditTransCode)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append((string.IsNullOrEmpty(CVV2) ? "" : "***") + ",");
        lcStatus.Append(DataUtilities.Abbreviate(CCNumber) + ",");
        lcStatus.Append(ExpDate + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append("Customer: " + lcCustomer + ",");
        lcStatus.Append("Account: " + lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(Country + ",");
        lcStatus.Append(AmountReadOnly + ",");
        lcStatus.Append(TotalAmount + ",");
        lcStatus.Append(ParamedicFee + ",");
        lcStatus.Append(DonationAmount + ",");
        lcStatus.Append(DebitTransCode + ",");
        lcStatus.Append(CreditTransCode + ")");
        DataUtilities.WriteLog("Inside ProcessCreditCard: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn ProcessCreditCardResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessCreditCardResult.ResultCode = "-2";
        ProcessCreditCardResult.ResultText = "Error occurred during ProcessCreditCard2()";
        ProcessCreditCardResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3 with "Invalid Key" in ResultText and AdditionalData, as in
            // ProcessCreditCard3.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessCreditCardResult.ResultText = "Invalid Key";
                ProcessCreditCardResult.AdditionalData = "Invalid Key";
                ProcessCreditCardResult.ResultCode = "-3";
                ProcessCreditCardResult.ResultValue = "0";
                ProcessCreditCardResult.WasApproved = false;
            }
            else
            {
                // A blank TransCode is filled by GetPaymentCode alone, without the PAY005
                // external-source branch that the check methods use.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                CreditCardPaymentParameter oParameter = new CreditCardPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // The same null-or-empty-to-empty and trim rule as ProcessCreditCard3 applies to
                // each address and card field.
                oParameter.CardHolderName = string.IsNullOrEmpty(Name) ? string.Empty : Name.Trim();
                oParameter.Address = string.IsNullOrEmpty(Address) ? string.Empty : Address.Trim();
                oParameter.City = string.IsNullOrEmpty(City) ? string.Empty : City.Trim();
                oParameter.County = string.IsNullOrEmpty(County) ? string.Empty : County.Trim();
                oParameter.Country = string.IsNullOrEmpty(Country) ? string.Empty : Country.Trim();
                oParameter.State = string.IsNullOrEmpty(State) ? string.Empty : State.Trim();
                oParameter.ZIPCode = string.IsNullOrEmpty(ZipCode) ? string.Empty : ZipCode.Trim();
                oParameter.eMail = string.IsNullOrEmpty(Email) ? string.Empty : Email.Trim();
                oParameter.PhoneNumber = string.IsNullOrEmpty(Phone) ? string.Empty : Phone.Trim();
                oParameter.CVV2 = CVV2;
                oParameter.CreditCardNumber = string.IsNullOrEmpty(CCNumber) ? string.Empty : CCNumber.Trim();
                oParameter.ExpiryDate = string.IsNullOrEmpty(ExpDate) ? string.Empty : ExpDate.Trim();
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.CardType = CardType;
                oParameter.BrowserInfo = BrowserInfo;
                // Comment1 is rebuilt from customer and account, as in ProcessCreditCard3, so the
                // caller's Comment1 and Comment2 only reach the log.
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                // Comment2 carries the cardholder name exactly as passed and untrimmed, while
                // CardHolderName above is trimmed.
                oParameter.Comment2 = Name;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;
                oParameter.AmountReadOnly = AmountReadOnly;
                oParameter.TotalAmount = TotalAmount;
                oParameter.ParamedicFee = ParamedicFee;
                oParameter.DonationAmount = DonationAmount;
                oParameter.DebitTransCode = DebitTransCode;
                oParameter.CreditTransCode = CreditTransCode;

                // An unfilled connection throws, and the general catch below reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                // The provider choice comes from the portal configuration, as in the other
                // processing methods.
                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // Goes straight to the provider once the connection and factory are resolved; this
                // path has no payment-data lookup.
                ProcessCreditCardResult = oFactory.PaymentAuthorization.ProcessCreditCard(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // The codes match ProcessCreditCard3: -2 for provider-selection failures with the
            // message, and -3 for anything else with the full exception text.
            ProcessCreditCardResult.ResultText = "Error during Process Credit Card.  " + err.Message;
            ProcessCreditCardResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            ProcessCreditCardResult.ResultText = "Error during Process Credit Card.  " + err.ToString();
            ProcessCreditCardResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        // WasApproved on the provider's result, or false from the invalid-key branch, decides the
        // log level.
        if (ProcessCreditCardResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessCreditCard() Success - Status: " + ProcessCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessCreditCard() Error - Status: " + ProcessCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessCreditCardResult;
    }

    /// <summary>
    /// E-check charge. It checks the key, runs a transaction-code lookup that honours the portal's
    /// PAY005 external-source setting, builds an ECheckPaymentParameter with a fixed check number,
    /// selects the provider from the portal's connection, and calls the provider's ProcessECheck.
    /// Unlike the card methods, provider-selection failures report -1 and other exceptions report
    /// -2, the same code as the pre-filled default.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCheck(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
         string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber, string Notes, string lcCustomer, string lcAccount,
         string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        // Routing and bank account numbers are shortened in the log, like card numbers.
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ")");
        DataUtilities.WriteLog("Inside ProcessCheck: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn oAddTransactionResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        oAddTransactionResult.ResultCode = "-2";
        oAddTransactionResult.ResultText = "Error occurred during ProcessCheck()";
        oAddTransactionResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3 with "Invalid Key" in ResultText and AdditionalData, and no
            // provider call is made.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                oAddTransactionResult.ResultText = "Invalid Key";
                oAddTransactionResult.AdditionalData = "Invalid Key";
                oAddTransactionResult.ResultCode = "-3";
                oAddTransactionResult.ResultValue = "0";
                oAddTransactionResult.WasApproved = false;
            }
            else
            {
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    // IsPAY005ExtSourceAvailable returns false for a bad key or an exception,
                    // which sends the lookup to GetPaymentCode. With the flag on, GetPaymentCode2
                    // reads the same setting again before using ExternalSource.
                    if (IsPAY005ExtSourceAvailable(PortalID, Key)) result1 = GetPaymentCode2(PortalID, Key, CardType, ExternalSource);
                    else result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Name and the address fields are trimmed, with null or empty becoming
                // string.Empty.
                oParameter.Name = string.IsNullOrEmpty(Name) ? string.Empty : Name.Trim();
                oParameter.Address = string.IsNullOrEmpty(Address) ? string.Empty : Address.Trim();
                oParameter.City = string.IsNullOrEmpty(City) ? string.Empty : City.Trim();
                oParameter.County = string.IsNullOrEmpty(County) ? string.Empty : County.Trim();
                oParameter.State = string.IsNullOrEmpty(State) ? string.Empty : State.Trim();
                oParameter.ZIPCode = string.IsNullOrEmpty(ZipCode) ? string.Empty : ZipCode.Trim();
                oParameter.eMail = string.IsNullOrEmpty(Email) ? string.Empty : Email.Trim();
                oParameter.PhoneNumber = string.IsNullOrEmpty(Phone) ? string.Empty : Phone.Trim();
                // AccountType and CheckType pass through untouched; only the routing and account
                // numbers below are trimmed.
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                oParameter.RoutingNumber = string.IsNullOrEmpty(RoutingNumber) ? string.Empty : RoutingNumber.Trim();
                oParameter.CheckAccountNumber = string.IsNullOrEmpty(AccountNumber) ? string.Empty : AccountNumber.Trim();
                // Every e-check from this method carries check number "0001"; ProcessCheck4
                // accepts a real number instead.
                oParameter.CheckNumber = "0001";
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                // Comment1 is built from customer and account, and Comment2 from the untrimmed
                // Name.
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Name;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -2.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // The provider's result replaces the pre-filled error object.
                oAddTransactionResult = oFactory.PaymentAuthorization.ProcessECheck(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            oAddTransactionResult.ResultText = "Error during ProcessCheck.  " + err.Message;
            // -1 here means provider selection failed; the card methods use -2 for the same case.
            oAddTransactionResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            oAddTransactionResult.ResultText = "Error during ProcessCheck.  " + err.ToString();
            // General failures, including an unfilled connection and a null TransCode, give -2
            // with the full exception text. That matches the default code, so only ResultText
            // tells them apart.
            oAddTransactionResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (oAddTransactionResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessCheck() Success - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessCheck() Error - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return oAddTransactionResult;
    }

    /// <summary>
    /// Forwards to ProcessCheck4 with UniqueId 0, so the stored payment-total check there reads the
    /// lines stored under UniqueId 0 for this portal, key and ExternalSource.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCheck2(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
         string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber, string Notes, string lcCustomer, string lcAccount,
         string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045, string driverLicence, string SSN, string checkNumber)
    {
        return ProcessCheck4(PortalID, Key, ThirdParty, TransactionID, Amount, FeeAmount, Name, Address, City, County, State, ZipCode, Email, Phone, AccountType, CheckType, RoutingNumber, AccountNumber, Notes,
            lcCustomer, lcAccount, TransCode, CardType, ExternalSource, BrowserInfo, InsertUTL045, driverLicence, SSN, checkNumber, 0);
    }

    /// <summary>
    /// E-check charge that also takes a driver's licence, an SSN, a caller-supplied check number
    /// and a UniqueId. It follows ProcessCheck, then sums the stored payment lines for UniqueId and
    /// refuses the charge when they exceed Amount. Only after that check passes is the provider
    /// factory created and ProcessECheck called. Codes: -3 for a bad key, -1 for a
    /// provider-selection failure, and -2 for the default, the total refusal and any other
    /// exception.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessCheck4(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
           string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber, string Notes, string lcCustomer, string lcAccount,
           string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045, string driverLicence, string SSN, string checkNumber, double UniqueId)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        // The licence and SSN are shortened in the log; the full values still go to the provider
        // below.
        lcStatus.Append(DataUtilities.Abbreviate(driverLicence) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(SSN) + ",");
        lcStatus.Append(checkNumber + ",");
        lcStatus.Append(UniqueId + ")");
        DataUtilities.WriteLog("Inside ProcessCheck4: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn oAddTransactionResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        oAddTransactionResult.ResultCode = "-2";
        // The pre-filled text names ProcessCheck, so a refused or failed call from this method
        // reports that name.
        oAddTransactionResult.ResultText = "Error occurred during ProcessCheck()";
        oAddTransactionResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                oAddTransactionResult.ResultText = "Invalid Key";
                oAddTransactionResult.AdditionalData = "Invalid Key";
                oAddTransactionResult.ResultCode = "-3";
                oAddTransactionResult.ResultValue = "0";
                oAddTransactionResult.WasApproved = false;
            }
            else
            {
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    // The same PAY005-aware lookup as ProcessCheck; only code "0" changes
                    // TransCode.
                    if (IsPAY005ExtSourceAvailable(PortalID, Key)) result1 = GetPaymentCode2(PortalID, Key, CardType, ExternalSource);
                    else result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.Name = string.IsNullOrEmpty(Name) ? string.Empty : Name.Trim();
                oParameter.Address = string.IsNullOrEmpty(Address) ? string.Empty : Address.Trim();
                oParameter.City = string.IsNullOrEmpty(City) ? string.Empty : City.Trim();
                oParameter.County = string.IsNullOrEmpty(County) ? string.Empty : County.Trim();
                oParameter.State = string.IsNullOrEmpty(State) ? string.Empty : State.Trim();
                oParameter.ZIPCode = string.IsNullOrEmpty(ZipCode) ? string.Empty : ZipCode.Trim();
                oParameter.eMail = string.IsNullOrEmpty(Email) ? string.Empty : Email.Trim();
                oParameter.PhoneNumber = string.IsNullOrEmpty(Phone) ? string.Empty : Phone.Trim();
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                // Routing and account numbers are trimmed here, unlike in the recurring-token
                // methods.
                oParameter.RoutingNumber = string.IsNullOrEmpty(RoutingNumber) ? string.Empty : RoutingNumber.Trim();
                oParameter.CheckAccountNumber = string.IsNullOrEmpty(AccountNumber) ? string.Empty : AccountNumber.Trim();
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Name;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;
                // DL and SS take the raw values, untrimmed and possibly null.
                oParameter.DL = driverLicence;
                oParameter.SS = SSN;
                // A blank or missing check number falls back to "0001", and " 1234 " becomes
                // "1234".
                oParameter.CheckNumber = string.IsNullOrEmpty(checkNumber) ? "0001" : checkNumber.Trim();
                // UniqueId both goes to the provider and keys the payment-data query below.
                oParameter.UniqueId = UniqueId;

                // An unfilled connection throws before the payment data is read and ends as -2 in
                // the general catch.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                // Same query values as in ProcessCreditCard3: PortalID, Key, ExternalSource and
                // UniqueId.
                var custAcctPaymentList = paDA.GetPaymentData(PortalID, Key, ExternalSource, UniqueId);
                double totAmount = 0;

                if (custAcctPaymentList != null)
                {
                    foreach (CustomerAccountPayment item in custAcctPaymentList) totAmount += item.Amount;
                }
                // Rounded to cents before the comparison, so a float sum such as 0.1 + 0.2 does
                // not exceed an Amount of 0.3.
                totAmount = Math.Round(totAmount,2);

                // Only a strictly greater total blocks the charge. Lines of 75.00 and 30.00 total
                // 105.00 and stop an Amount of 100.00, while exactly 100.00 goes through, and no
                // lines at all total 0.
                if (totAmount > oParameter.Amount)
                {
                    oAddTransactionResult.WasApproved = false;
                    // Only the user-facing text is set; ResultCode stays -2 and ResultText keeps
                    // the pre-filled message.
                    oAddTransactionResult.UserFriendlyResultText = "Total payments do not equal amount to be authorized";
                }
                else
                {
                    // Provider selection happens only after the total check passes, so a refused
                    // call never reaches the factory.
                    oParameter.ThirdParty = connInfo.ThirdParty;
                    oFactories = new PaymentAuthorizationFactories();
                    oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                    oAddTransactionResult = oFactory.PaymentAuthorization.ProcessECheck(oParameter);
                }
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // A provider-selection failure gives -1 with the message; everything else gives -2
            // with ToString, the same code as the default.
            oAddTransactionResult.ResultText = "Error during ProcessCheck4.  " + err.Message;
            oAddTransactionResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            oAddTransactionResult.ResultText = "Error during ProcessCheck4.  " + err.ToString();
            oAddTransactionResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        // WasApproved decides the log level, so the total refusal logs as Error.
        if (oAddTransactionResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessCheck4() Success - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessCheck4() Error - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return oAddTransactionResult;
    }

    /// <summary>
    /// E-check variant that uses the caller's TransactionID as the UniqueId and sends -1 as the
    /// TransactionID. It also takes the AmountReadOnly, TotalAmount, ParamedicFee, DonationAmount
    /// and debit/credit transaction codes that ProcessCheck4 lacks, but it has no stored
    /// payment-total check. Codes match ProcessCheck: -3 for a bad key, -1 for a provider-selection
    /// failure, and -2 otherwise.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessECheck3(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber, string Notes, string lcCustomer, string lcAccount,
        string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045, string driverLicence, string SSN, string checkNumber,
        bool AmountReadOnly, double TotalAmount, bool ParamedicFee, double DonationAmount, string DebitTransCode, string CreditTransCode)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        // The log writes a literal -1 in the transaction slot, matching the value sent to the
        // provider; the caller's TransactionID does not appear in this line.
        lcStatus.Append("-1" + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(driverLicence) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(SSN) + ",");
        lcStatus.Append(checkNumber + ",");
        lcStatus.Append(AmountReadOnly + ",");
        lcStatus.Append(TotalAmount + ",");
        lcStatus.Append(ParamedicFee + ",");
        lcStatus.Append(DonationAmount + ",");
        lcStatus.Append(DebitTransCode + ",");
        lcStatus.Append(CreditTransCode + ")");
        // This method's log lines, including the closing status lines, use the ProcessCheck2 name,
        // so search the log under that name.
        DataUtilities.WriteLog("Inside ProcessCheck2: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn oAddTransactionResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        oAddTransactionResult.ResultCode = "-2";
        oAddTransactionResult.ResultText = "Error occurred during ProcessCheck()";
        oAddTransactionResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                oAddTransactionResult.ResultText = "Invalid Key";
                oAddTransactionResult.AdditionalData = "Invalid Key";
                oAddTransactionResult.ResultCode = "-3";
                oAddTransactionResult.ResultValue = "0";
                oAddTransactionResult.WasApproved = false;
            }
            else
            {
                // The PAY005-aware lookup, as in ProcessCheck4.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    if (IsPAY005ExtSourceAvailable(PortalID, Key)) result1 = GetPaymentCode2(PortalID, Key, CardType, ExternalSource);
                    else result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                // The provider always receives -1 as the TransactionID from this method.
                oParameter.TransactionID = -1;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.Name = string.IsNullOrEmpty(Name) ? string.Empty : Name.Trim();
                oParameter.Address = string.IsNullOrEmpty(Address) ? string.Empty : Address.Trim();
                oParameter.City = string.IsNullOrEmpty(City) ? string.Empty : City.Trim();
                oParameter.County = string.IsNullOrEmpty(County) ? string.Empty : County.Trim();
                oParameter.State = string.IsNullOrEmpty(State) ? string.Empty : State.Trim();
                oParameter.ZIPCode = string.IsNullOrEmpty(ZipCode) ? string.Empty : ZipCode.Trim();
                oParameter.eMail = string.IsNullOrEmpty(Email) ? string.Empty : Email.Trim();
                oParameter.PhoneNumber = string.IsNullOrEmpty(Phone) ? string.Empty : Phone.Trim();
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                oParameter.RoutingNumber = string.IsNullOrEmpty(RoutingNumber) ? string.Empty : RoutingNumber.Trim();
                oParameter.CheckAccountNumber = string.IsNullOrEmpty(AccountNumber) ? string.Empty : AccountNumber.Trim();
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Name;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;
                oParameter.DL = driverLicence;
                oParameter.SS = SSN;
                // The same check-number fallback as ProcessCheck4: a blank number becomes "0001",
                // and any other value is trimmed.
                oParameter.CheckNumber = string.IsNullOrEmpty(checkNumber) ? "0001" : checkNumber.Trim();
                // These fields go to the provider as passed, without checks here.
                oParameter.AmountReadOnly = AmountReadOnly;
                oParameter.TotalAmount = TotalAmount;
                oParameter.ParamedicFee = ParamedicFee;
                oParameter.DonationAmount = DonationAmount;
                oParameter.DebitTransCode = DebitTransCode;
                oParameter.CreditTransCode = CreditTransCode;
                // The int TransactionID widens to double for UniqueId, so 12345 becomes 12345.0;
                // every int value converts to double exactly.
                oParameter.UniqueId = (double)TransactionID;

                // An unfilled connection throws, and the general catch reports it as -2.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                oAddTransactionResult = oFactory.PaymentAuthorization.ProcessECheck(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // Provider-selection failures report -1 with the message, and other exceptions report
            // -2 with the full text.
            oAddTransactionResult.ResultText = "Error during ProcessCheck2.  " + err.Message;
            oAddTransactionResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            oAddTransactionResult.ResultText = "Error during ProcessCheck2.  " + err.ToString();
            oAddTransactionResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (oAddTransactionResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessCheck2() Success - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessCheck2() Error - Status: " + oAddTransactionResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return oAddTransactionResult;
    }

    /// <summary>
    /// Stores e-check details in UTL045 without any provider authorisation, through the portal's
    /// external data access. It returns true only when InsertUTL045_V3_NoPayAuthorizer reports
    /// success; a bad key or any exception gives false, with the cause recorded only in the log.
    /// </summary>
    [WebMethod]
    public bool StoreECheckPayInfo(int portalID, string Key, string payProvider, string paymentCode, double Amount, string Name,
            string AccountType, string RoutingNumber, string AccountNumber, string lcCustomer, string lcAccount, string TransCode, string ExternalSource)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + portalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(payProvider + ",");
        lcStatus.Append(paymentCode + ",");
        lcStatus.Append(Amount + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(AccountType + ",");
        // Routing and account numbers are shortened in the log; Name and the amount are written as
        // given.
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(ExternalSource + ")");

        DataUtilities.WriteLog("Inside StoreECheckPayInfo: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        bool Result = false;
        try
        {
            // A bad key is logged and leaves Result false; the insert is never attempted.
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                DataUtilities.WriteLog("StoreECheckPayInfo() Error: Invalid Key. ", System.Diagnostics.TraceEventType.Error, "Error");
            }
            else
            {
                // paymentCode plays the card-type role in the lookup. A blank TransCode is filled
                // only when paymentCode is non-blank and the lookup returns code "0". A null
                // TransCode or paymentCode throws and the method returns false.
                if (TransCode.Trim() == "" && paymentCode.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    // The same PAY005-aware choice between GetPaymentCode2 and GetPaymentCode as
                    // in the check methods.
                    if (IsPAY005ExtSourceAvailable(portalID, Key)) result1 = GetPaymentCode2(portalID, Key, paymentCode, ExternalSource);
                    else result1 = GetPaymentCode(portalID, Key, paymentCode);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                // The data access is built for the external side of this portal.
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA paDA = PaymentAuthorization.BuildExternalAppDA(portalID);
                // Connection details for the insert come from the portal's configuration, not from
                // the caller.
                ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);
                // The argument order differs from this method's own: customer, account, TransCode,
                // Amount, provider, routing number, account number, account type, then Name.
                Result = paDA.InsertUTL045_V3_NoPayAuthorizer
                    (connInfo, lcCustomer, lcAccount, TransCode, Amount, payProvider, RoutingNumber, AccountNumber, AccountType,Name);
            }
        }
        catch (Exception err)
        {
            // Failures reach only the log, with the full exception text; the caller just gets
            // false.
            string lcStatus1 = "StoreECheckPayInfo Exception -" + err.ToString();
            DataUtilities.WriteLog(lcStatus1, System.Diagnostics.TraceEventType.Error, "Error");
        }
        finally
        { }
        if (Result)
        {
            // The outcome lines carry no detail; the opening entry holds the inputs.
            DataUtilities.WriteLog("StoreECheckPayInfo() Success: " , System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("StoreECheckPayInfo() Error: ", System.Diagnostics.TraceEventType.Error, "Error");
        }
        return Result;
    }

    /// <summary>
    /// Sends a fee charge to the portal's provider. There is no transaction-code lookup or field
    /// trimming: every argument goes into PaymentFeeParameter as given, except ThirdParty, which
    /// the portal configuration replaces. Codes: -3 for a bad key, -1 for a provider-selection
    /// failure, and -2 for the default and any other exception.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessFee(int PortalID, string Key, string CustomerNumber,
           string AccountNumber, string ThirdParty, string PaymentMethod, string CardType, string CollectionMode, double Amount)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(CustomerNumber + ",");
        lcStatus.Append(AccountNumber + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(PaymentMethod + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(CollectionMode + ",");
        lcStatus.Append(Amount.ToString() + ")");
        DataUtilities.WriteLog("Inside ProcessFee: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn ProcessFeeResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessFeeResult.ResultCode = "-2";
        ProcessFeeResult.ResultText = "Error occurred during ProcessFee()";
        ProcessFeeResult.ResultValue = "0";
        PaymentFeeParameter oParameter = new PaymentFeeParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3 with "Invalid Key" in ResultText and AdditionalData.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessFeeResult.ResultText = "Invalid Key";
                ProcessFeeResult.AdditionalData = "Invalid Key";
                ProcessFeeResult.ResultCode = "-3";
                ProcessFeeResult.ResultValue = "0";
                ProcessFeeResult.WasApproved = false;
            }
            else
            {
                // CollectionMode, PaymentMethod and CardType pass to the provider as given;
                // nothing here validates them.
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.CustomerNumber = CustomerNumber;
                oParameter.AccountNumber = AccountNumber;
                oParameter.ThirdParty = ThirdParty;
                oParameter.PaymentMethod = PaymentMethod;
                oParameter.CardType = CardType;
                oParameter.CollectionMode = CollectionMode;
                oParameter.Amount = Amount;

                if (DataUtilities.IsValidKey(PortalID, Key))
                {
                    // An unfilled connection throws, and the general catch reports it as -2.
                    PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                    if (!connInfo.IsFilled)
                    {
                        throw new ApplicationException("Failed to obtain Third Party Connection Info");
                    }

                    // The provider is chosen from configuration, not from the ThirdParty argument.
                    oParameter.ThirdParty = connInfo.ThirdParty;
                    oFactories = new PaymentAuthorizationFactories();
                    oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                    // The provider's ProcessFee result replaces the pre-filled error object.
                    ProcessFeeResult = oFactory.PaymentAuthorization.ProcessFee(oParameter);
                }
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            ProcessFeeResult.ResultText = "Error during Process Fee.  " + err.Message;
            ProcessFeeResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            ProcessFeeResult.ResultText = "Error during Process Fee.  " + err.ToString();
            ProcessFeeResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        // WasApproved on the final result decides the log level.
        if (ProcessFeeResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessFee() Success - Status: " + ProcessFeeResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessFee() Error - Status: " + ProcessFeeResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessFeeResult;
    }

    /// <summary>
    /// Voids an earlier payment through the portal's provider. The payment is identified by the
    /// caller's string TransactionID, Token, ApprovalDate and PK_UTL045. Codes: -3 for a bad key,
    /// -2 for a provider-selection failure, and -3 for any other exception.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessTransactionVoid(int PortalID, string Key, string ThirdParty, DateTime ApprovalDate,
        double Amount, string TransactionID, string Token, string ExternalSource, string BrowserInfo, int PK_UTL045)
    {
        //It's a good idea to log the parameters..
        StringBuilder lcStatus = new StringBuilder()
            .Append("Transaction Void Parameter: ")
            .AppendFormat("PortalID ({0})", PortalID)
            .AppendFormat(", Key ({0})", DataUtilities.Abbreviate(Key))
            .AppendFormat(", ThirdParty ({0})", ThirdParty)
            .AppendFormat(", ApprovalDate ({0})", ApprovalDate)
            .AppendFormat(", Amount ({0})", Amount)
            .AppendFormat(", TransactionID ({0})", TransactionID)
            .AppendFormat(", Token ({0})", Token)
            .AppendFormat(", ExternalSource ({0})", ExternalSource)
            .AppendFormat(", BrowserInfo ({0})", BrowserInfo)
            .AppendFormat(", PK_UTL045 ({0})", PK_UTL045)
            ;
        // The entry lists each argument as "Name (value)", with only the key shortened.
        DataUtilities.WriteLog("Inside ProcessTransactionVoid: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn ProcessFeeResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessFeeResult.ResultCode = "-2";
        ProcessFeeResult.ResultText = "Error occurred during ProcessTransactionVoid()";
        ProcessFeeResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessFeeResult.ResultText = "Invalid Key";
                ProcessFeeResult.AdditionalData = "Invalid Key";
                ProcessFeeResult.ResultCode = "-3";
                ProcessFeeResult.ResultValue = "0";
                ProcessFeeResult.WasApproved = false;
                // This early return skips the closing status log, so a bad key leaves only the
                // opening entry; the finally block still runs.
                return ProcessFeeResult;
            }
            TransactionVoidParameter oParameter = new TransactionVoidParameter();
            oParameter.PortalID = PortalID;
            oParameter.Key = Key;
            oParameter.ThirdParty = ThirdParty;
            oParameter.Amount = Amount;
            oParameter.TransactionID = TransactionID;
            oParameter.Token = Token;
            // ApprovalDate and PK_UTL045 are passed on as received, without checks here.
            oParameter.ApprovalDate = ApprovalDate;
            oParameter.PK_UTL045 = PK_UTL045;
            oParameter.BrowserInfo = BrowserInfo;
            oParameter.ExternalSource = ExternalSource;

            // An unfilled connection throws, and the general catch reports it as -3.
            PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
            if (!connInfo.IsFilled)
            {
                throw new ApplicationException("Failed to obtain Third Party Connection Info");
            }

            oParameter.ThirdParty = connInfo.ThirdParty;
            oFactories = new PaymentAuthorizationFactories();
            oFactory = oFactories.GetFactory(connInfo.ThirdParty);
            // VoidPayment's result replaces the pre-filled object, and its WasApproved decides the
            // log level.
            ProcessFeeResult = oFactory.PaymentAuthorization.VoidPayment(oParameter);
        }
        catch (InvalidPaymentProviderException err)
        {
            ProcessFeeResult.ResultText = "Error during Transaction Void.  " + err.Message;
            // A provider-selection failure gives -2; an unfilled connection or any other exception
            // gives -3 with the full text.
            ProcessFeeResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            ProcessFeeResult.ResultText = "Error during Transaction Void.  " + err.ToString();
            ProcessFeeResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (ProcessFeeResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessTransactionVoid() Success - Status: " + ProcessFeeResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessTransactionVoid() Error - Status: " + ProcessFeeResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessFeeResult;
    }
    #endregion
    /// <summary>
    /// ASP.NET creates a new instance for each request through this parameterless constructor, and
    /// the class keeps no state, so nothing needs initialising.
    /// </summary>
    public AdvancedPaymentAuthorization()
    {
    }

    /// <summary>
    /// Returns, in ResultValue, the portal's stored password after decrypting it and the two stored
    /// keys and re-encrypting it under both keys. Codes: 0 for success; -1 for a bad key (text in
    /// ResultValue), for a failed load of the three values (text in ResultText), or for any
    /// exception (message in ResultText). Only failures are logged.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ModeK(int portalID, string Key)
    {
        string lcStatus = "(" + portalID.ToString() + ")";

        PaymentAuthorizationReturn ModeKReturn = new PaymentAuthorizationReturn();
        ModeKReturn.ResultCode = "-1";
        ModeKReturn.ResultValue = "";
        ModeKReturn.ResultText = "";

        // The Encryptor is created before the try, so a failure in its constructor escapes as a
        // SOAP fault instead of becoming a -1 result.
        Encryptor enc = new Encryptor();

        try
        {
            string err = string.Empty;
            List<string> encList = new List<string>();

            // A bad key gives -1 with "Invalid Key" in ResultValue, so on failure ResultValue can
            // hold text rather than a value.
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                ModeKReturn.ResultCode = "-1";
                ModeKReturn.ResultValue = "Invalid Key";
            }
            else if (!DataUtilities.GetPasswordAndKey(portalID, encList))
            {
                // GetPasswordAndKey fills encList and returns false when it cannot; a false return
                // logs the failure and sets -1 with the message in ResultText.
                err = "ModeK() Error - Status: " + "Failed to get Password, Key1 and Key2 from database.";
                DataUtilities.WriteLog(err, System.Diagnostics.TraceEventType.Error, "Error");
                ModeKReturn.ResultCode = "-1";
                ModeKReturn.ResultText = err;
            }
            else
            {
                // The positions are fixed: entry 0 is the password, and entries 1 and 2 are the
                // two keys. A list with fewer than three entries throws
                // ArgumentOutOfRangeException, which the catch turns into -1.
                string dbPass = enc.DecryptValue(encList[0]);
                string dbK1 = enc.DecryptValue(encList[1]);
                string dbK2 = enc.DecryptValue(encList[2]);

                ModeKReturn.ResultCode = "0";
                // The inner call runs first: the password is encrypted with the first key, and
                // that ciphertext is encrypted again with the second key.
                ModeKReturn.ResultValue = enc.EncryptValue(enc.EncryptValue(dbPass, dbK1), dbK2);
            }
        }
        catch (Exception err)
        {
            ModeKReturn.ResultCode = "-1";
            ModeKReturn.ResultText = err.Message;
        }

        // The summary is assembled for both outcomes, but only the error branch writes it.
        StringBuilder parameters = new StringBuilder()
            .Append("Payment Authorization Return: ")
            .AppendFormat("ResultText: ({0})", ModeKReturn.ResultText)
            .AppendFormat(", UserFriendlyResultText: ({0})", ModeKReturn.UserFriendlyResultText)
            .AppendFormat(", ResultCode: ({0})", ModeKReturn.ResultCode)
            .AppendFormat(", AdditionalData: ({0})", ModeKReturn.AdditionalData)
            .AppendFormat(", AdditionalData2: ({0})", ModeKReturn.AdditionalData2);

        // Code "0" alone marks success here; this method never sets WasApproved.
        if (ModeKReturn.ResultCode == "0")
        {
            // On success the returned value is shortened in the summary.
            parameters.AppendFormat(", ResultValue : ({0})", DataUtilities.Abbreviate(ModeKReturn.ResultValue));
        }
        else
        {
            parameters.AppendFormat(", ResultValue : ({0})", ModeKReturn.ResultValue);
            DataUtilities.WriteLog("ModeK() Error - Status: " + parameters.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ModeKReturn;
    }

    /// <summary>
    /// Returns the portal's last payment for a customer and account as a DataSet. PFOResult only
    /// records status for the error log. The caller receives just the DataSet, which is empty when
    /// the key fails or an exception occurs, so those cases look the same as having no payment.
    /// </summary>
    [WebMethod]
    public DataSet GetLastPayment(int PortalID, string Key, string Customer, string Account)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(Customer + ",");
        lcStatus.Append(Account + ")");

        PaymentAuthorizationReturn PFOResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        PFOResult.ResultCode = "-1";
        PFOResult.ResultValue = "";
        PFOResult.ResultText = "";
        DataSet dsResult = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                // The DataSet from DataUtilities replaces the empty one created above.
                dsResult = DataUtilities.GetLastPayment(PortalID, Customer, Account);
                PFOResult.ResultCode = "0";
                PFOResult.ResultValue = "";
            }
            else
            {
                PFOResult.ResultCode = "-1";
                PFOResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            PFOResult.ResultCode = "-2";
            PFOResult.ResultText = err.Message;
            PFOResult.ResultValue = "";
        }
        // Success writes nothing; only failures are logged, together with the input summary built
        // above.
        if (PFOResult.ResultCode == "0")
        {
        }
        else
        {
            string lcStatus3 = "GetLastPayment() Error - Status: " + PFOResult.ToString() + " (Parameters: " + lcStatus.ToString() + ")";
            DataUtilities.WriteLog(lcStatus3, System.Diagnostics.TraceEventType.Error, "Error");
        }
        return dsResult;
    }

    /// <summary>
    /// Returns the DataSet from DataUtilities.GetNewPAY006Recs for the portal and PAY006PK. An
    /// empty DataSet comes back for a bad key or an exception, and the codes in PFOResult feed only
    /// the log.
    /// </summary>
    [WebMethod]
    public DataSet GetNewPAY006Recs(int PortalID, string Key, int PAY006PK)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(PAY006PK.ToString() + ")");
        DataUtilities.WriteLog("Inside GetNewPAY006Recs: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        PaymentAuthorizationReturn PFOResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        PFOResult.ResultCode = "-1";
        PFOResult.ResultValue = "";
        PFOResult.ResultText = "";
        DataSet dsResult = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                // PAY006PK is passed on unchanged; this method does no range check on it.
                dsResult = DataUtilities.GetNewPAY006Recs(PortalID, PAY006PK);
                PFOResult.ResultCode = "0";
                PFOResult.ResultValue = "";
            }
            else
            {
                PFOResult.ResultCode = "-1";
                PFOResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            PFOResult.ResultCode = "-2";
            PFOResult.ResultText = err.Message;
            PFOResult.ResultValue = "";
        }
        // Unlike GetLastPayment, this method logs success too.
        if (PFOResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetNewPAY006Recs() Success - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetNewPAY006Recs() Error - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return dsResult;
    }

    /// <summary>
    /// Same pattern for DataUtilities.GetNewPaymentSelections: an empty DataSet for a bad key or an
    /// exception, and status codes used only for the closing log. There is no opening log entry for
    /// this method.
    /// </summary>
    [WebMethod]
    public DataSet GetNewPaymentSelections(int PortalID, string Key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ")");

        PaymentAuthorizationReturn PFOResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        PFOResult.ResultCode = "-1";
        PFOResult.ResultValue = "";
        PFOResult.ResultText = "";
        DataSet dsResult = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key) == true)
            {
                dsResult = DataUtilities.GetNewPaymentSelections(PortalID);
                PFOResult.ResultCode = "0";
                PFOResult.ResultValue = "";
            }
            else
            {
                PFOResult.ResultCode = "-1";
                PFOResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            PFOResult.ResultCode = "-2";
            PFOResult.ResultText = err.Message;
            PFOResult.ResultValue = "";
        }
        if (PFOResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetNewPaymentSelections() Success - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetNewPaymentSelections() Error - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return dsResult;
    }

    /// <summary>
    /// Variant that passes extSource on to DataUtilities.GetNewPaymentSelections2 and logs its
    /// inputs on entry; failures still return an empty DataSet.
    /// </summary>
    [WebMethod]
    public DataSet GetNewPaymentSelections2(int portalID, string key, string extSource)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + portalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(extSource + ")");
        DataUtilities.WriteLog("Inside GetNewPaymentSelections2: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        PaymentAuthorizationReturn PFOResult = new PaymentAuthorizationReturn();
        PFOResult.ResultCode = "-1";
        PFOResult.ResultValue = "";
        PFOResult.ResultText = "";
        DataSet dsResult = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, key) == true)
            {
                // extSource goes to DataUtilities untouched, null included.
                dsResult = DataUtilities.GetNewPaymentSelections2(portalID, extSource);
                PFOResult.ResultCode = "0";
                PFOResult.ResultValue = "";
            }
            else
            {
                PFOResult.ResultCode = "-1";
                PFOResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            PFOResult.ResultCode = "-2";
            PFOResult.ResultText = err.Message;
            PFOResult.ResultValue = "";
        }
        if (PFOResult.ResultCode == "0")
        {
            DataUtilities.WriteLog("GetNewPaymentSelections2() Success - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetNewPaymentSelections2() Error - Status: " + PFOResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return dsResult;
    }

    /// <summary>
    /// Inserts an externally processed payment through DataUtilities.InsertUTL045_External and
    /// returns its string result, or "Invalid Key" when the key fails. There is no try here, so an
    /// exception from the key check or the insert reaches the caller as a SOAP fault.
    /// </summary>
    [WebMethod]
    public string InsertUTL045_External(int PortalID, string Key, string CustomerNumber,
            string AccountNumber, string TransCode, double Amount, string ExtReference, 
            string Token, string ExtSource, int PaymentGatwayID, DateTime PaymentDate)
    {
        //It's a good idea to log the parameters..
        StringBuilder lcStatus = new StringBuilder()
            .AppendFormat("PortalID ({0})", PortalID)
            .AppendFormat("Key ({0})", DataUtilities.Abbreviate(Key))
            .AppendFormat("CustomerNumber ({0})", CustomerNumber)
            .AppendFormat("AccountNumber ({0})", AccountNumber)
            .AppendFormat("TransCode ({0})", TransCode)
            .AppendFormat("Amount ({0})", Amount.ToString())
            .AppendFormat("ExtReference ({0})", ExtReference)
            .AppendFormat("Token ({0})", Token)
            .AppendFormat("ExtSource ({0})", ExtSource)
            .AppendFormat("PaymentGatwayID ({0})", PaymentGatwayID.ToString())
            .AppendFormat("PaymentDate ({0})", PaymentDate.ToString())
            ;
        // The entry reads as consecutive "Name (value)" pairs with no separator between them, as
        // in "PortalID (5)Key (" followed by the shortened key.
        DataUtilities.WriteLog("Inside InsertUTL045_External: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        string ReturnValue = "";

        if (DataUtilities.IsValidKey(PortalID, Key) == true)
        {
            // The key goes on to DataUtilities with the portal, and the returned string comes back
            // unchanged, so callers must tell a real result from "Invalid Key" by its text.
            ReturnValue = DataUtilities.InsertUTL045_External(PortalID, Key, CustomerNumber, 
                AccountNumber, TransCode, Amount, ExtReference, Token, ExtSource, PaymentGatwayID, PaymentDate);
        }
        else
        {
            ReturnValue = "Invalid Key";
        }
        return ReturnValue;
    }
    /// <summary>
    /// Writes a log record through the gateway data access and returns its int result, or -1 for a
    /// failed key. The portal's connection info is loaded before the key is checked, and an
    /// unfilled one throws an ApplicationException that is not caught here.
    /// </summary>
    [WebMethod]
    public int CreateLogEntry(int portalID, string key, string customerNumber, string accountNumber,
        string recordType, string transactionType, string responseCode, string browserInfo,
        double amount, int parentTrans, string extReference, string extSource)
    {
        // Amount is logged with two decimals, so 12.5 shows as 12.50; like the entry above, the
        // pairs have no separator.
        StringBuilder lcStatus = new StringBuilder()
        .AppendFormat("PortalID ({0})", portalID)
        .AppendFormat("Key ({0})", DataUtilities.Abbreviate(key))
        .AppendFormat("CustomerNumber ({0})", customerNumber)
        .AppendFormat("AccountNumber ({0})", accountNumber)
        .AppendFormat("RecordType ({0})", recordType)
        .AppendFormat("ResponseCode ({0})", responseCode)
        .AppendFormat("TransactionType ({0})", transactionType)
        .AppendFormat("BrowserInfo ({0})", browserInfo)
        .AppendFormat("Amount ({0:F2})", amount)
        .AppendFormat("ParentTrans ({0})", parentTrans)
        .AppendFormat("ExtReference ({0})", extReference)
        .AppendFormat("ExtSource ({0})", extSource)
        ;

        DataUtilities.WriteLog("Inside CreateLogEntry: " + lcStatus.ToString(),
       System.Diagnostics.TraceEventType.Information, "Information");

        // This runs before the key check, so an unconfigured portal fails with a SOAP fault even
        // when the key is bad.
        PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(portalID);
        if (!connInfo.IsFilled)
        {
            throw new ApplicationException("Failed to obtain Third Party Connection Info");
        }

        int ReturnValue = -1;
        if (DataUtilities.IsValidKey(portalID, key))
        {
            Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA iP = PaymentAuthorization.BuildPaymentGatewayDA();
            // The provider name recorded is connInfo.ThirdParty, which is not an argument of this
            // method.
            ReturnValue = iP.CreateLogEntry(portalID, key, customerNumber, accountNumber, recordType,
                transactionType, connInfo.ThirdParty, responseCode, browserInfo,
                amount, parentTrans, extReference, extSource);
        }
        else
        {
            // An invalid key returns -1, the same value the initial assignment already holds.
            ReturnValue = -1;
            DataUtilities.WriteLog("CreateLogEntry: The provided key is invalid.",
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ReturnValue;
    }

    /// <summary>
    /// Asks the portal's provider to create a recurring card token. The path matches
    /// ProcessCreditCard3 up to the provider call, but fields go into CreditCardPaymentParameter
    /// untrimmed, and there is no customer/account or payment-total check. Codes: -3 for a bad key,
    /// -2 for a provider-selection failure, and -3 for other exceptions.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn CreateCCRecurringToken(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
         string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append((string.IsNullOrEmpty(CVV2) ? "" : "***") + ",");
        lcStatus.Append(DataUtilities.Abbreviate(CCNumber) + ",");
        lcStatus.Append(ExpDate + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append("Customer: " + lcCustomer + ",");
        lcStatus.Append("Account: " + lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(Country + ")");
        DataUtilities.WriteLog("Inside CreateCCRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn CreateCCRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        CreateCCRecurringTokenResult.ResultCode = "-2";
        CreateCCRecurringTokenResult.ResultText = "Error occurred during CreateCCRecurringToken()";
        CreateCCRecurringTokenResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3, and no token call is made.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                CreateCCRecurringTokenResult.ResultText = "Invalid Key";
                CreateCCRecurringTokenResult.AdditionalData = "Invalid Key";
                CreateCCRecurringTokenResult.ResultCode = "-3";
                CreateCCRecurringTokenResult.ResultValue = "0";
                CreateCCRecurringTokenResult.WasApproved = false;
            }
            else
            {
                // A blank TransCode is filled by the plain GetPaymentCode lookup, without the
                // PAY005 branch.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                CreditCardPaymentParameter oParameter = new CreditCardPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Unlike in ProcessCreditCard3, these values reach the provider exactly as passed,
                // with surrounding spaces and nulls kept.
                oParameter.CardHolderName = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.Country = Country;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.CVV2 = CVV2;
                oParameter.CreditCardNumber = CCNumber;
                oParameter.ExpiryDate = ExpDate;
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.CardType = CardType;
                oParameter.BrowserInfo = BrowserInfo;
                // Comment1 is rebuilt as "customer,account", while Comment2 keeps the caller's
                // value.
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Comment2;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // The provider's CreateCCRecurringToken result replaces the pre-filled error
                // object.
                CreateCCRecurringTokenResult = oFactory.PaymentAuthorization.CreateCCRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            CreateCCRecurringTokenResult.ResultText = "Error during CreateCCRecurringToken.  " + err.Message;
            CreateCCRecurringTokenResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            CreateCCRecurringTokenResult.ResultText = "Error during CreateCCRecurringToken.  " + err.ToString();
            CreateCCRecurringTokenResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        // WasApproved on the provider's result decides whether the outcome logs as Information or
        // Error.
        if (CreateCCRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("CreateCCRecurringToken() Success - Status: " + CreateCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("CreateCCRecurringToken() Error - Status: " + CreateCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return CreateCCRecurringTokenResult;
    }

    /// <summary>
    /// Updates a recurring card token through the portal's provider. Validation, lookup and field
    /// handling are identical to CreateCCRecurringToken; only the provider call differs, and the
    /// log line places Comment2 right after ThirdParty.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn UpdateCCRecurringToken(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
         string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append((string.IsNullOrEmpty(CVV2) ? "" : "***") + ",");
        lcStatus.Append(DataUtilities.Abbreviate(CCNumber) + ",");
        lcStatus.Append(ExpDate + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append("Customer: " + lcCustomer + ",");
        lcStatus.Append("Account: " + lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(Country + ")");
        DataUtilities.WriteLog("Inside UpdateCCRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn UpdateCCRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        UpdateCCRecurringTokenResult.ResultCode = "-2";
        UpdateCCRecurringTokenResult.ResultText = "Error occurred during UpdateCCRecurringToken()";
        UpdateCCRecurringTokenResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                UpdateCCRecurringTokenResult.ResultText = "Invalid Key";
                UpdateCCRecurringTokenResult.AdditionalData = "Invalid Key";
                UpdateCCRecurringTokenResult.ResultCode = "-3";
                UpdateCCRecurringTokenResult.ResultValue = "0";
                UpdateCCRecurringTokenResult.WasApproved = false;
            }
            else
            {
                // The same plain GetPaymentCode lookup as in CreateCCRecurringToken; only code "0"
                // changes TransCode.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                CreditCardPaymentParameter oParameter = new CreditCardPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Values pass untrimmed, as in CreateCCRecurringToken.
                oParameter.CardHolderName = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.Country = Country;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.CVV2 = CVV2;
                oParameter.CreditCardNumber = CCNumber;
                oParameter.ExpiryDate = ExpDate;
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.CardType = CardType;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Comment2;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // UpdateCCRecurringToken on the provider, whose result replaces the defaults.
                UpdateCCRecurringTokenResult = oFactory.PaymentAuthorization.UpdateCCRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // -2 for provider-selection failures and -3 otherwise, as in the card-charge methods.
            UpdateCCRecurringTokenResult.ResultText = "Error during UpdateCCRecurringToken.  " + err.Message;
            UpdateCCRecurringTokenResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            UpdateCCRecurringTokenResult.ResultText = "Error during UpdateCCRecurringToken.  " + err.ToString();
            UpdateCCRecurringTokenResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (UpdateCCRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("UpdateCCRecurringToken() Success - Status: " + UpdateCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("UpdateCCRecurringToken() Error - Status: " + UpdateCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return UpdateCCRecurringTokenResult;
    }

    /// <summary>
    /// Deletes a recurring card token through the portal's provider. Validation, lookup and field
    /// handling match UpdateCCRecurringToken, and the full card fields are still collected and
    /// forwarded.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn DeleteCCRecurringToken(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string CVV2, string CCNumber, string ExpDate, string Notes, string lcCustomer, string lcAccount, string TransCode, string BrowserInfo,
         string CardType, string Comment1, string Comment2, string ExternalSource, bool InsertUTL045, string Country)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append((string.IsNullOrEmpty(CVV2) ? "" : "***") + ",");
        lcStatus.Append(DataUtilities.Abbreviate(CCNumber) + ",");
        lcStatus.Append(ExpDate + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append("Customer: " + lcCustomer + ",");
        lcStatus.Append("Account: " + lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(Country + ")");
        DataUtilities.WriteLog("Inside DeleteCCRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn DeleteCCRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        DeleteCCRecurringTokenResult.ResultCode = "-2";
        DeleteCCRecurringTokenResult.ResultText = "Error occurred during  DeleteCCRecurringToken()";
        DeleteCCRecurringTokenResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                DeleteCCRecurringTokenResult.ResultText = "Invalid Key";
                DeleteCCRecurringTokenResult.AdditionalData = "Invalid Key";
                DeleteCCRecurringTokenResult.ResultCode = "-3";
                DeleteCCRecurringTokenResult.ResultValue = "0";
                DeleteCCRecurringTokenResult.WasApproved = false;
            }
            else
            {
                // As in the other token methods, a blank TransCode is filled only when CardType is
                // non-blank and GetPaymentCode returns "0".
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                CreditCardPaymentParameter oParameter = new CreditCardPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.CardHolderName = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.Country = Country;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.CVV2 = CVV2;
                oParameter.CreditCardNumber = CCNumber;
                oParameter.ExpiryDate = ExpDate;
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.CardType = CardType;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                oParameter.Comment2 = Comment2;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // DeleteCCRecurringToken on the provider decides the outcome, and WasApproved on
                // its result sets the log level.
                DeleteCCRecurringTokenResult = oFactory.PaymentAuthorization.DeleteCCRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // -2 for provider-selection failures and -3 for any other exception.
            DeleteCCRecurringTokenResult.ResultText = "Error during DeleteCCRecurringToken.  " + err.Message;
            DeleteCCRecurringTokenResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            DeleteCCRecurringTokenResult.ResultText = "Error during DeleteCCRecurringToken.  " + err.ToString();
            DeleteCCRecurringTokenResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (DeleteCCRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("DeleteCCRecurringToken() Success - Status: " + DeleteCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("DeleteCCRecurringToken() Error - Status: " + DeleteCCRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return DeleteCCRecurringTokenResult;
    }

    /// <summary>
    /// Charges a stored recurring card token, named by RecurringID, without card details. A blank
    /// TransactionCode is filled from CardType through GetPaymentCode, and the rest goes into
    /// RecurringPaymentParameter as given and on to the provider's ProcessRecurringCreditCard.
    /// Codes: -3 for a bad key, -2 for a provider-selection failure, and -3 for other exceptions.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessRecurringCreditCard(int PortalID, string Key, string ThirdParty, string RecurringID, string CustomerNumber, string AccountNumber, int TransactionID, string TransactionCode, string CardType,
        double Amount, double FeeAmount, string Comment1, string Comment2, string Notes, string ExternalSource, bool InsertUTL045, string BrowserInfo)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(RecurringID + ",");
        lcStatus.Append(CustomerNumber + ",");
        lcStatus.Append(AccountNumber + ",");
        lcStatus.Append(TransactionID.ToString() + ",");
        lcStatus.Append(TransactionCode + ",");
        lcStatus.Append(CardType + ",");
        // Amounts log with two decimals, so 25 shows as 25.00.
        lcStatus.Append(Amount.ToString("F2") + ",");
        lcStatus.Append(FeeAmount.ToString("F2") + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(BrowserInfo + ")");
        DataUtilities.WriteLog("Inside ProcessRecurringCreditCard: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn ProcessRecurringCreditCardResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessRecurringCreditCardResult.ResultCode = "-2";
        ProcessRecurringCreditCardResult.ResultText = "Error occurred during ProcessRecurringCreditCard()";
        ProcessRecurringCreditCardResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3, and no charge is attempted.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessRecurringCreditCardResult.ResultText = "Invalid Key";
                ProcessRecurringCreditCardResult.AdditionalData = "Invalid Key";
                ProcessRecurringCreditCardResult.ResultCode = "-3";
                ProcessRecurringCreditCardResult.ResultValue = "0";
                ProcessRecurringCreditCardResult.WasApproved = false;
            }
            else
            {
                // Here the lookup changes TransactionCode; a null TransactionCode or CardType
                // throws and ends as -3.
                if (TransactionCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransactionCode = result1.ResultValue;
                    }
                }

                RecurringPaymentParameter oParameter = new RecurringPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                // RecurringID has its own field here, unlike the e-check token methods, which
                // carry it in Comment2.
                oParameter.RecurringID = RecurringID;
                oParameter.CustomerNumber = CustomerNumber;
                oParameter.AccountNumber = AccountNumber;
                oParameter.TransactionID = TransactionID;
                oParameter.TransactionCode = TransactionCode;
                oParameter.CardType = CardType;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Comment1 is rebuilt from CustomerNumber and AccountNumber, so the caller's
                // Comment1 only reaches the log, while Comment2 passes through.
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", CustomerNumber, AccountNumber).ToString();
                oParameter.Comment2 = Comment2;
                oParameter.Notes = Notes;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;
                oParameter.BrowserInfo = BrowserInfo;

                // An unfilled connection throws, and the general catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // The provider's result replaces the pre-filled one.
                ProcessRecurringCreditCardResult = oFactory.PaymentAuthorization.ProcessRecurringCreditCard(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            ProcessRecurringCreditCardResult.ResultText = "Error during Process Recurring Credit Card.  " + err.Message;
            ProcessRecurringCreditCardResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            ProcessRecurringCreditCardResult.ResultText = "Error during Process Recurring Credit Card.  " + err.ToString();
            ProcessRecurringCreditCardResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (ProcessRecurringCreditCardResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessRecurringCreditCard() Success - Status: " + ProcessRecurringCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessRecurringCreditCard() Error - Status: " + ProcessRecurringCreditCardResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessRecurringCreditCardResult;
    }

    /// <summary>
    /// Asks the portal's provider to create a recurring e-check token. Fields go into
    /// ECheckPaymentParameter untrimmed, with check number "0001" and Comment2 set to Name. Codes
    /// follow the e-check convention: -3 for a bad key, -1 for a provider-selection failure, and -2
    /// for the default and other exceptions.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn CreateCheckRecurringToken(int PortalID, string Key, string ThirdParty, int TransactionID, double Amount, double FeeAmount, string Name, string Address, string City, string County,
        string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber, string Notes, string lcCustomer, string lcAccount,
        string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ")");
        DataUtilities.WriteLog("Inside CreateCheckRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn CreateCheckRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        CreateCheckRecurringTokenResult.ResultCode = "-2";
        CreateCheckRecurringTokenResult.ResultText = "Error occurred during CreateCheckRecurringToken()";
        CreateCheckRecurringTokenResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3, and no token call is made.
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                CreateCheckRecurringTokenResult.ResultText = "Invalid Key";
                CreateCheckRecurringTokenResult.AdditionalData = "Invalid Key";
                CreateCheckRecurringTokenResult.ResultCode = "-3";
                CreateCheckRecurringTokenResult.ResultValue = "0";
                CreateCheckRecurringTokenResult.WasApproved = false;
            }
            else
            {
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    // The plain GetPaymentCode lookup; ExternalSource plays no part in it here.
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.Name = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                // Routing and account numbers reach the provider as passed, untrimmed.
                oParameter.RoutingNumber = RoutingNumber;
                oParameter.CheckAccountNumber = AccountNumber;
                oParameter.CheckNumber = "0001";
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}", lcCustomer, lcAccount).ToString();
                // Comment2 carries the untrimmed Name, as in ProcessCheck.
                oParameter.Comment2 = Name;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -2.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // CreateCheckRecurringToken on the provider, whose result replaces the defaults.
                CreateCheckRecurringTokenResult = oFactory.PaymentAuthorization.CreateCheckRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            // -1 for provider-selection failures and -2 for everything else, matching the other
            // e-check methods.
            CreateCheckRecurringTokenResult.ResultText = "Error during CreateCheckRecurringToken.  " + err.Message;
            CreateCheckRecurringTokenResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            CreateCheckRecurringTokenResult.ResultText = "Error during CreateCheckRecurringToken.  " + err.ToString();
            CreateCheckRecurringTokenResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (CreateCheckRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("CreateCheckRecurringToken() Success - Status: " + CreateCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("CreateCheckRecurringToken() Error - Status: " + CreateCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return CreateCheckRecurringTokenResult;
    }

    /// <summary>
    /// Updates a recurring e-check token. RecurringID travels to the provider only as Comment2, and
    /// the check number is empty. Everything else matches CreateCheckRecurringToken, including the
    /// e-check result codes.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn UpdateCheckRecurringToken(int PortalID, string Key, string ThirdParty, string RecurringID, int TransactionID, double Amount, double FeeAmount,
        string Name, string Address, string City, string County, string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber,
        string AccountNumber, string Notes, string lcCustomer, string lcAccount, string TransCode,
        string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(RecurringID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ")");
        DataUtilities.WriteLog("Inside UpdateCheckRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn UpdateCheckRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        UpdateCheckRecurringTokenResult.ResultCode = "-2";
        UpdateCheckRecurringTokenResult.ResultText = "Error occurred during UpdateCheckRecurringToken()";
        UpdateCheckRecurringTokenResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                UpdateCheckRecurringTokenResult.ResultText = "Invalid Key";
                UpdateCheckRecurringTokenResult.AdditionalData = "Invalid Key";
                UpdateCheckRecurringTokenResult.ResultCode = "-3";
                UpdateCheckRecurringTokenResult.ResultValue = "0";
                UpdateCheckRecurringTokenResult.WasApproved = false;
            }
            else
            {
                // The plain GetPaymentCode lookup, as in CreateCheckRecurringToken.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.Name = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                oParameter.RoutingNumber = RoutingNumber;
                oParameter.CheckAccountNumber = AccountNumber;
                // An empty check number, not the "0001" used by the create call.
                oParameter.CheckNumber = "";
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}",lcCustomer, lcAccount).ToString();
                // No other field of oParameter is set from RecurringID, so Comment2 is its only
                // carrier.
                oParameter.Comment2 = RecurringID;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -2.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // UpdateCheckRecurringToken on the provider decides the result.
                UpdateCheckRecurringTokenResult = oFactory.PaymentAuthorization.UpdateCheckRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            UpdateCheckRecurringTokenResult.ResultText = "Error during UpdateCheckRecurringToken.  " + err.Message;
            UpdateCheckRecurringTokenResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            UpdateCheckRecurringTokenResult.ResultText = "Error during UpdateCheckRecurringToken.  " + err.ToString();
            UpdateCheckRecurringTokenResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (UpdateCheckRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("UpdateCheckRecurringToken() Success - Status: " + UpdateCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("UpdateCheckRecurringToken() Error - Status: " + UpdateCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return UpdateCheckRecurringTokenResult;
    }

    /// <summary>
    /// Deletes a recurring e-check token, with the same field handling as
    /// UpdateCheckRecurringToken: RecurringID in Comment2, an empty check number, untrimmed values
    /// and the e-check result codes.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn DeleteCheckRecurringToken(int PortalID, string Key, string ThirdParty, string RecurringID, int TransactionID, double Amount, double FeeAmount, string Name,
        string Address, string City, string County, string State, string ZipCode, string Email, string Phone, string AccountType, string CheckType, string RoutingNumber, string AccountNumber,
        string Notes, string lcCustomer, string lcAccount, string TransCode, string CardType, string ExternalSource, string BrowserInfo, bool InsertUTL045)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(TransactionID + ",");
        lcStatus.Append(RecurringID + ",");
        lcStatus.Append(Amount.ToString() + ",");
        lcStatus.Append(FeeAmount.ToString() + ",");
        lcStatus.Append(Name + ",");
        lcStatus.Append(Address + ",");
        lcStatus.Append(City + ",");
        lcStatus.Append(County + ",");
        lcStatus.Append(State + ",");
        lcStatus.Append(ZipCode + ",");
        lcStatus.Append(Email + ",");
        lcStatus.Append(Phone + ",");
        lcStatus.Append(AccountType + ",");
        lcStatus.Append(CheckType + ",");
        lcStatus.Append(DataUtilities.Abbreviate(RoutingNumber) + ",");
        lcStatus.Append(DataUtilities.Abbreviate(AccountNumber) + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(TransCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(BrowserInfo + ",");
        lcStatus.Append(InsertUTL045.ToString() + ")");
        DataUtilities.WriteLog("Inside DeleteCheckRecurringToken: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn DeleteCheckRecurringTokenResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        DeleteCheckRecurringTokenResult.ResultCode = "-2";
        DeleteCheckRecurringTokenResult.ResultText = "Error occurred during DeleteCheckRecurringToken()";
        DeleteCheckRecurringTokenResult.ResultValue = "0";
        ECheckPaymentParameter oParameter = new ECheckPaymentParameter();
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                DeleteCheckRecurringTokenResult.ResultText = "Invalid Key";
                DeleteCheckRecurringTokenResult.AdditionalData = "Invalid Key";
                DeleteCheckRecurringTokenResult.ResultCode = "-3";
                DeleteCheckRecurringTokenResult.ResultValue = "0";
                DeleteCheckRecurringTokenResult.WasApproved = false;
            }
            else
            {
                // The plain GetPaymentCode lookup; only code "0" changes TransCode.
                if (TransCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransCode = result1.ResultValue;
                    }
                }

                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.TransactionID = TransactionID;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                oParameter.Name = Name;
                oParameter.Address = Address;
                oParameter.City = City;
                oParameter.County = County;
                oParameter.State = State;
                oParameter.ZIPCode = ZipCode;
                oParameter.eMail = Email;
                oParameter.PhoneNumber = Phone;
                oParameter.AccountType = AccountType;
                oParameter.CheckType = CheckType;
                oParameter.RoutingNumber = RoutingNumber;
                oParameter.CheckAccountNumber = AccountNumber;
                oParameter.CheckNumber = "";
                oParameter.Notes = Notes;
                oParameter.CustomerNumber = lcCustomer;
                oParameter.AccountNumber = lcAccount;
                oParameter.TransactionCode = TransCode;
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}",lcCustomer, lcAccount).ToString();
                // As in the update call, Comment2 carries RecurringID.
                oParameter.Comment2 = RecurringID;
                oParameter.ExternalSource = ExternalSource;
                oParameter.BrowserInfo = BrowserInfo;
                oParameter.InsertUTL045 = InsertUTL045;

                // An unfilled connection throws, and the general catch reports it as -2.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // DeleteCheckRecurringToken on the provider decides the result.
                DeleteCheckRecurringTokenResult = oFactory.PaymentAuthorization.DeleteCheckRecurringToken(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            DeleteCheckRecurringTokenResult.ResultText = "Error during DeleteCheckRecurringToken.  " + err.Message;
            DeleteCheckRecurringTokenResult.ResultCode = "-1";
        }
        catch (Exception err)
        {
            DeleteCheckRecurringTokenResult.ResultText = "Error during DeleteCheckRecurringToken.  " + err.ToString();
            DeleteCheckRecurringTokenResult.ResultCode = "-2";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (DeleteCheckRecurringTokenResult.WasApproved)
        {
            DataUtilities.WriteLog("DeleteCheckRecurringToken() Success - Status: " + DeleteCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("DeleteCheckRecurringToken() Error - Status: " + DeleteCheckRecurringTokenResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return DeleteCheckRecurringTokenResult;
    }

    /// <summary>
    /// Charges a stored recurring e-check token named by RecurringID. The path matches
    /// ProcessRecurringCreditCard and ends in the provider's ProcessRecurringCheck, with the
    /// card-style codes: -3 for a bad key, -2 for a provider-selection failure, and -3 for other
    /// exceptions.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessRecurringCheck(int PortalID, string Key, string ThirdParty, string RecurringID, string CustomerNumber, string AccountNumber, int TransactionID,
        string TransactionCode, string CardType, double Amount, double FeeAmount, string Comment1, string Comment2, string Notes, string ExternalSource, bool InsertUTL045, string BrowserInfo)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(ThirdParty + ",");
        lcStatus.Append(RecurringID + ",");
        lcStatus.Append(CustomerNumber + ",");
        lcStatus.Append(AccountNumber + ",");
        lcStatus.Append(TransactionID.ToString() + ",");
        lcStatus.Append(TransactionCode + ",");
        lcStatus.Append(CardType + ",");
        lcStatus.Append(Amount.ToString("F2") + ",");
        lcStatus.Append(FeeAmount.ToString("F2") + ",");
        lcStatus.Append(Comment1 + ",");
        lcStatus.Append(Comment2 + ",");
        lcStatus.Append(Notes + ",");
        lcStatus.Append(ExternalSource + ",");
        lcStatus.Append(InsertUTL045.ToString() + ",");
        lcStatus.Append(BrowserInfo + ")");
        DataUtilities.WriteLog("Inside ProcessRecurringCheck: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn ProcessRecurringCheckResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        ProcessRecurringCheckResult.ResultCode = "-2";
        ProcessRecurringCheckResult.ResultText = "Error occurred during ProcessRecurringCheck()";
        ProcessRecurringCheckResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            if (!DataUtilities.IsValidKey(PortalID, Key))
            {
                ProcessRecurringCheckResult.ResultText = "Invalid Key";
                ProcessRecurringCheckResult.AdditionalData = "Invalid Key";
                ProcessRecurringCheckResult.ResultCode = "-3";
                ProcessRecurringCheckResult.ResultValue = "0";
                ProcessRecurringCheckResult.WasApproved = false;
            }
            else
            {
                // A null TransactionCode or CardType throws here and ends as -3.
                if (TransactionCode.Trim() == "" && CardType.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    result1 = GetPaymentCode(PortalID, Key, CardType);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        TransactionCode = result1.ResultValue;
                    }
                }

                RecurringPaymentParameter oParameter = new RecurringPaymentParameter();
                oParameter.PortalID = PortalID;
                oParameter.Key = Key;
                oParameter.ThirdParty = ThirdParty;
                oParameter.RecurringID = RecurringID;
                oParameter.CustomerNumber = CustomerNumber;
                oParameter.AccountNumber = AccountNumber;
                oParameter.TransactionID = TransactionID;
                oParameter.TransactionCode = TransactionCode;
                oParameter.CardType = CardType;
                oParameter.Amount = Amount;
                oParameter.FeeAmount = FeeAmount;
                // Comment1 is rebuilt from CustomerNumber and AccountNumber, replacing the
                // caller's Comment1.
                oParameter.Comment1 = new StringBuilder().AppendFormat("{0},{1}",CustomerNumber, AccountNumber).ToString();
                // Comment2 is fixed text here, so the caller's Comment2 only reaches the log.
                oParameter.Comment2 = "Recurring payment";
                oParameter.Notes = Notes;
                oParameter.ExternalSource = ExternalSource;
                oParameter.InsertUTL045 = InsertUTL045;
                oParameter.BrowserInfo = BrowserInfo;

                // An unfilled connection throws, and the general catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oParameter.ThirdParty = connInfo.ThirdParty;
                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // The provider's result replaces the defaults.
                ProcessRecurringCheckResult = oFactory.PaymentAuthorization.ProcessRecurringCheck(oParameter);
            }
        }
        catch (InvalidPaymentProviderException err)
        {
            ProcessRecurringCheckResult.ResultText = "Error during Process Recurring Check.  " + err.Message;
            ProcessRecurringCheckResult.ResultCode = "-2";
        }
        catch (Exception err)
        {
            ProcessRecurringCheckResult.ResultText = "Error during Process Recurring Check.  " + err.ToString();
            ProcessRecurringCheckResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (ProcessRecurringCheckResult.WasApproved)
        {
            DataUtilities.WriteLog("ProcessRecurringCheck() Success - Status: " + ProcessRecurringCheckResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("ProcessRecurringCheck() Error - Status: " + ProcessRecurringCheckResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return ProcessRecurringCheckResult;
    }

    /// <summary>
    /// Stores one named value under ExternalSource and Identifier for the portal through
    /// DataUtilities.AddParameter. The key goes along to DataUtilities; this method does no check,
    /// logging or exception handling of its own.
    /// </summary>
    [WebMethod]
    public bool AddParameter(int PortalID, string Key, string ExternalSource, double Identifier, string Name, string Value)
    {
        bool Result = DataUtilities.AddParameter(PortalID, Key, ExternalSource, Identifier, Name, Value);
        return Result;
    }

    /// <summary>
    /// Stores each item's Key and Value under one Identifier and stops at the first failure. Items
    /// stored before that failure remain, and the method returns false. An empty list stores
    /// nothing and returns true; a null list throws NullReferenceException, which reaches the
    /// caller as a SOAP fault.
    /// </summary>
    [WebMethod]
    public bool AddParameter2(int PortalID, string Key, string ExternalSource, double Identifier, List<PaymentParameterList> items)
    {
        bool Result = true;
        foreach (PaymentParameterList item in items)
        {
            // item.Key here is the parameter name, not the portal Key argument.
            Result = DataUtilities.AddParameter(PortalID, Key, ExternalSource, Identifier, item.Key, item.Value);
            if (!Result) break;
        }
        return Result;
    }

    /// <summary>
    /// Takes an identifier from DataUtilities.GetCounter, stores every item under it, and returns
    /// that identifier, which RetrieveParameters and DeleteParameters accept. On the first failed
    /// store the return becomes -1 and the loop stops, leaving earlier items in place. A counter of
    /// 42 with three stored items returns 42; a failure on the second item returns -1, with the
    /// first item left stored under 42.
    /// </summary>
    [WebMethod]
    public double AddParameter3(int PortalID, string Key, string ExternalSource, List<PaymentParameterList> items)
    {
        bool Result = true;
        // The counter is read once, before any item is stored, and an empty list still returns it.
        double retValue = DataUtilities.GetCounter(PortalID, Key, ExternalSource);
        foreach (PaymentParameterList item in items)
        {
            Result = DataUtilities.AddParameter(PortalID, Key, ExternalSource, retValue, item.Key, item.Value);
            if (!Result)
            {
                retValue = -1;
                break;
            }
        }
        return retValue;
    }

    /// <summary>
    /// Returns DataUtilities.GetCounter unchanged; AddParameter3 makes the same call to pick its
    /// identifier.
    /// </summary>
    [WebMethod]
    public double GetCounter(int PortalID, string Key, string ExternalSource)
    {
        double Result = DataUtilities.GetCounter(PortalID, Key, ExternalSource);
        return Result;
    }

    /// <summary>
    /// Removes the values stored under ExternalSource and Identifier; the boolean comes straight
    /// from DataUtilities.
    /// </summary>
    [WebMethod]
    public bool DeleteParameters(int PortalID, string Key, string ExternalSource, double Identifier)
    {
        bool Result = DataUtilities.DeleteParameters(PortalID, Key, ExternalSource, Identifier);
        return Result;
    }

    /// <summary>
    /// Delegates to DataUtilities.DeleteOldParameters with only portal and key, so which entries
    /// count as old is decided there.
    /// </summary>
    [WebMethod]
    public bool DeleteOldParameters(int PortalID, string Key)
    {
        bool Result = DataUtilities.DeleteOldParameters(PortalID, Key);
        return Result;
    }

    /// <summary>
    /// Returns the name/value list stored under ExternalSource and Identifier, as DataUtilities
    /// builds it.
    /// </summary>
    [WebMethod]
    public List<PaymentParameterList> RetrieveParameters(int PortalID, string Key, string ExternalSource, double Identifier)
    {
        List<PaymentParameterList> Result = DataUtilities.RetrieveParameters(PortalID, Key, ExternalSource, Identifier);
        return Result;
    }

    /// <summary>
    /// Pass-through to DataUtilities.GetCardTypes; the DataTable comes back unchanged, with no
    /// logging or exception handling here.
    /// </summary>
    [WebMethod]
    public DataTable GetCardTypes(int PortalID, string Key)
    {
        DataTable Result = DataUtilities.GetCardTypes(PortalID, Key);
        return Result;
    }

    /// <summary>
    /// Like GetCardTypes, with extSource passed on to DataUtilities.GetCardTypes2.
    /// </summary>
    [WebMethod]
    public DataTable GetCardTypes2(int PortalID, string Key, string extSource)
    {
        DataTable Result = DataUtilities.GetCardTypes2(PortalID, Key, extSource);
        return Result;
    }

    /// <summary>
    /// Pass-through to DataUtilities.GetPADefaults for the given Source.
    /// </summary>
    [WebMethod]
    public DataTable GetPADefaults(int PortalID, string Key, string Source)
    {
        DataTable Result = DataUtilities.GetPADefaults(PortalID, Key, Source);
        return Result;
    }

    /// <summary>
    /// Returns the portal's gateway connection info. A failed key or any exception returns a newly
    /// constructed PaymentGatewayConnectionInfo instead, and an unfilled result is logged but still
    /// returned, so callers check IsFilled themselves.
    /// </summary>
    [WebMethod]
    public PaymentGatewayConnectionInfo GetGatewayConnectionInfo(int PortalID, string Key)
    {
        DataUtilities.WriteLog("GetGatewayConnectionInfo()",
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentGatewayConnectionInfo Result = new PaymentGatewayConnectionInfo();
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key))
            {
                Result = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
                // An unfilled result is logged as an error but still returned as it is.
                if (!Result.IsFilled)
                {
                    DataUtilities.WriteLog("Call to GetGatewayConnectionInfo failed.",
                        System.Diagnostics.TraceEventType.Error, "Error");
                }
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog("Error calling GetGatewayConnectionInfo(): " + ex.Message,
                System.Diagnostics.TraceEventType.Error, "Error");
            // Any exception yields a fresh, unfilled object, the same as a bad key.
            Result = new PaymentGatewayConnectionInfo();
        }
        return Result;
    }

    /// <summary>
    /// Processes a return through the portal's provider, with the caller's name/value items as
    /// AuthorizationValues, TransactionID 0, and the given UniqueID and Amount. This method has no
    /// key check, logging or try: an unfilled connection throws an ApplicationException, and that
    /// or any provider exception reaches the caller as a SOAP fault.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn ProcessReturn(int PortalID, string Key, double UniqueID, string ExternalSource, double Amount, List<PaymentParameterList> items)
    {
        PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(PortalID);
        if (!connInfo.IsFilled)
        {
            throw new ApplicationException("Failed to obtain Third Party Connection Info");
        }

        PaymentAuthorizationFactories oFactories = new PaymentAuthorizationFactories();
        // The provider is chosen from the portal configuration before the parameter is built.
        PaymentAuthorizationFactory oFactory = oFactories.GetFactory(connInfo.ThirdParty);

        ProcessPayment oParameter = new ProcessPayment();
        oParameter.PortalID = PortalID;
        oParameter.Key = Key;
        oParameter.ExternalSource = ExternalSource;
        oParameter.TransactionID = 0;
        // The items list is passed by reference, not copied, so the provider works on the caller's
        // deserialised list.
        oParameter.AuthorizationValues = items;
        oParameter.UniqueId = UniqueID;
        oParameter.Amount = Amount;

        // The provider's result is returned unchanged, with no logging of its outcome.
        PaymentAuthorizationReturn Result = oFactory.PaymentAuthorization.ProcessReturn(oParameter);

        return Result;

    }

    #region PaymentHistory
    /// <summary>
    /// Adds a payment-history item for a customer and account through the gateway data access,
    /// passing EncKey, iteration, salt and vector along with it. There is no key check here; Key
    /// goes to the data access. Any exception is logged with its full text, and the method returns
    /// false.
    /// </summary>
    [WebMethod]
    public bool AddCustomerPaymentHistoryItem(int PortalID, string Key, string Customer, string Account,
        string CCToken, string ECToken, string Info, string EncKey, int iteration, string salt, string vector)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", PortalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(Customer + ",");
        lcStatus.Append(Account + ",");
        lcStatus.Append(CCToken + ",");
        lcStatus.Append(ECToken + ",");
        // EncKey, iteration, salt and vector are left out of the log line, while the tokens and
        // Info are written as given.
        lcStatus.Append(Info + ")");

        DataUtilities.WriteLog("Inside AddCustomerPaymentHistoryItem: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        bool isSuccess = false;
        try
        {
            PaymentHistoryItem item = new PaymentHistoryItem();
            item.Account = Account;
            item.Customer = Customer;
            item.CCToken = CCToken;
            item.ECToken = ECToken;
            item.Info = Info;

            Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
            // The result of the data-access call is returned as it is.
            isSuccess = paDA.AddCustomerPaymentHistoryItem(PortalID, Key, item, EncKey, iteration, salt, vector);
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("AddCustomerPaymentHistoryItem() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return isSuccess;
    }
    /// <summary>
    /// Deletes one payment-history item by ID for a customer and account. False comes back for a
    /// failed key, a false data-access result or an exception; only the exception is logged.
    /// </summary>
    [WebMethod]
    public bool DeleteCustomerPaymentHistoryItem(int PortalID, string Key, string Customer, string Account, long ID)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", PortalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(Customer + ",");
        lcStatus.Append(Account + ",");
        lcStatus.Append(ID.ToString() + "");

        DataUtilities.WriteLog("Inside DeleteCustomerPaymentHistoryItem: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        bool isSuccess = false;
        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key))
            {
                PaymentHistoryItem item = new PaymentHistoryItem();
                item.Account = Account;
                item.Customer = Customer;
                item.ID = ID;

                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                // Customer and Account are set beside the ID and passed with it to
                // DeleteCustomerPaymentHistoryItem.
                isSuccess = paDA.DeleteCustomerPaymentHistoryItem(PortalID, Key, item);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("DeleteCustomerPaymentHistoryItem() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return isSuccess;
    }
    /// <summary>
    /// Returns a customer's payment-history items, or null when the key fails or anything throws.
    /// The SYS001 info read through the external data access must be filled before the history
    /// lookup runs, and it is passed into that lookup.
    /// </summary>
    [WebMethod]
    public List<PaymentHistoryItem> RetrieveCustomerPaymentHistoryItems(int PortalID, string Key, string Customer, string Account)
    {
        List<PaymentHistoryItem> retValue = null;
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", PortalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(Customer + ",");
        lcStatus.Append(Account + ")");
        DataUtilities.WriteLog("Inside RetrieveCustomerPaymentHistoryItems: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        try
        {
            if (DataUtilities.IsValidKey(PortalID, Key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA appDA = PaymentAuthorization.BuildExternalAppDA(PortalID);
                // Read on each call from the portal's external data access.
                SYS001Info sysInfo =appDA.GetSys001Info_V3();
                if (!sysInfo.IsFilled)
                {
                    // Thrown so that the catch logs the problem and the method returns null.
                    throw new ApplicationException("Cannot get Sys001 info.");
                }
                retValue = paDA.RetrieveCustomerPaymentHistoryItems(PortalID, Key, Customer, Account, sysInfo);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("RetrieveCustomerPaymentHistoryItems() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
    #endregion
    /// <summary>
    /// Asks the portal's provider for the status of a transaction by its id. A single catch handles
    /// all exceptions as -3 with the full text, and a bad key is also -3. The result's WasApproved
    /// decides the log level.
    /// </summary>
    [WebMethod]
    public PaymentAuthorizationReturn GetTransactionStatus(int portalID, string Key, string transactionId)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(transactionId);
        DataUtilities.WriteLog("Inside GetTransactionStatus: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        PaymentAuthorizationReturn GetTransactionStatusResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        GetTransactionStatusResult.ResultCode = "-2";
        GetTransactionStatusResult.ResultText = "Error occurred during GetTransactionStatus()";
        GetTransactionStatusResult.ResultValue = "0";
        PaymentAuthorizationFactories oFactories = null;
        PaymentAuthorizationFactory oFactory = null;
        try
        {
            // A failed key gives -3 with "Invalid Key" in ResultText and AdditionalData.
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                GetTransactionStatusResult.ResultText = "Invalid Key";
                GetTransactionStatusResult.AdditionalData = "Invalid Key";
                GetTransactionStatusResult.ResultCode = "-3";
                GetTransactionStatusResult.ResultValue = "0";
                GetTransactionStatusResult.WasApproved = false;
            }
            else
            {
                // An unfilled connection throws, and the catch reports it as -3.
                PaymentGatewayConnectionInfo connInfo = DataUtilities.GetPaymentGatewayConnectionInfo(portalID);
                if (!connInfo.IsFilled)
                {
                    throw new ApplicationException("Failed to obtain Third Party Connection Info");
                }

                oFactories = new PaymentAuthorizationFactories();
                oFactory = oFactories.GetFactory(connInfo.ThirdParty);
                // The provider gets only the portal id and the transaction id; no parameter object
                // is built.
                GetTransactionStatusResult = oFactory.PaymentAuthorization.GetTransactionStatus(portalID, transactionId);
            }
        }
        catch (Exception err)
        {
            GetTransactionStatusResult.ResultText = "Error inside GetTransactionStatus.  " + err.ToString();
            GetTransactionStatusResult.ResultCode = "-3";
        }
        finally
        {
            oFactory = null;
            oFactories = null;
        }
        if (GetTransactionStatusResult.WasApproved)
        {
            DataUtilities.WriteLog("GetTransactionStatus() Success - Status: " + GetTransactionStatusResult.ToString(), System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("GetTransactionStatus() Error - Status: " + GetTransactionStatusResult.ToString(), System.Diagnostics.TraceEventType.Error, "Error");
        }
        return GetTransactionStatusResult;
    }

    /// <summary>
    /// Stores an array of postback values for the portal through the gateway data access and
    /// returns the data-access result, or false for a bad key or an exception. The values are
    /// logged before the try, so a null array throws NullReferenceException there and reaches the
    /// caller as a SOAP fault.
    /// </summary>
    [WebMethod]
    public bool StorePostbackParameters(int portalID, string Key, string[] parameters)
    {
        bool isSuccess = false;
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        foreach (string item in parameters)
        {
            // Each value is followed by a comma, so ["a","b"] adds "a,b," after the portal and
            // key.
            lcStatus.AppendFormat("{0},", item);
        }

        DataUtilities.WriteLog("Inside StorePostbackParameters: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        try
        {

            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                isSuccess = false;
                DataUtilities.WriteLog("StorePostbackParameters() Error: The key is invalid",
                    System.Diagnostics.TraceEventType.Error, "Error");
            }
            else
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                // The array goes to StorePostbackParameters unchanged.
                isSuccess = paDA.StorePostbackParameters(portalID, parameters);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog("StorePostbackParameters() Error: " + ex.Message,
                System.Diagnostics.TraceEventType.Error, "Error");
            isSuccess = false;
        }
        finally
        {
        }
        if (isSuccess)
        {
            DataUtilities.WriteLog("StorePostbackParameters() Success.",
                System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("StorePostbackParameters() Error.",
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return isSuccess;
    }

    /// <summary>
    /// Reads postback values for a customer, account, ExtSource and SettleCode. Null comes back for
    /// a bad key, an exception or a null data-access result, and the closing log treats every null
    /// as an error.
    /// </summary>
    [WebMethod]
    public string[] RetrievePostbackParameters(int portalID, string Key, string Customer, string Account, string ExtSource, string SettleCode)
    {
        string[] returnValue = null;
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        // The log line lists customer, account, ExtSource and SettleCode; the key is not part of
        // it.
        lcStatus.Append(Customer + ",");
        lcStatus.Append(Account + ",");
        lcStatus.Append(ExtSource + ",");
        lcStatus.Append(SettleCode + ",");
        DataUtilities.WriteLog("Inside RetrievePostbackParameters: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        try
        {
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                returnValue = null;
                DataUtilities.WriteLog("RetrievePostbackParameters() Error: The key is invalid",
                    System.Diagnostics.TraceEventType.Error, "Error");
            }
            else
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                // The portal id goes along with the four filters.
                returnValue = paDA.RetrievePostbackParameters(portalID, Customer, Account, ExtSource, SettleCode);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog("RetrievePostbackParameters() Error: " + ex.Message,
                System.Diagnostics.TraceEventType.Error, "Error");
            returnValue = null;
        }
        finally
        {
        }

        if (returnValue != null)
        {
            DataUtilities.WriteLog("RetrievePostbackParameters() Success.",
                System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("RetrievePostbackParameters() Error.",
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return returnValue;
    }

    /// <summary>
    /// Returns the gateway data access result of GetPayTransYears for the portal, or an empty
    /// DataSet for a bad key or an exception; exceptions are logged with their full text.
    /// </summary>
    [WebMethod]
    public DataSet GetPayTransYears(int portalID, string Key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ")");
        DataUtilities.WriteLog("Inside GetPayTransYears: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, Key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                retValue = paDA.GetPayTransYears(portalID);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetPayTransYears() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }

    /// <summary>
    /// Same pattern for year and month, which are passed on without range checks here.
    /// </summary>
    [WebMethod]
    public DataSet GetApprovalPayByYearMonth(int portalID, string Key, int year, int month)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(year.ToString() + ",");
        lcStatus.Append(month.ToString() + ")");
        DataUtilities.WriteLog("Inside GetApprovalPayByYearMonth: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, Key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                retValue = paDA.GetApprovalPayByYearMonth(portalID, year, month);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetApprovalPayByYearMonth() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }


    /// <summary>
    /// Returns approval payments matched by customer, account, amount and date. customer and
    /// account must be non-null, because their ToString runs before the try, so a null throws
    /// NullReferenceException that reaches the caller as a SOAP fault.
    /// </summary>
    [WebMethod]
    public DataSet GetApprovalPayByCustAcct(int portalID, string Key, string customer, string account, double amount, DateTime dateTime)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(customer.ToString() + ",");
        lcStatus.Append(account.ToString() + ",");
        lcStatus.Append(amount.ToString() + ",");
        // dateTime logs through its default ToString, so its format follows the server's culture.
        lcStatus.Append(dateTime.ToString() + ")");
        DataUtilities.WriteLog("Inside GetApprovalPayByCustAcct: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, Key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                retValue = paDA.GetApprovalPayByCustAcct(portalID, customer, account, amount, dateTime);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetApprovalPayByCustAcct() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }

    /// <summary>
    /// Returns one payment by primary key. The portal id only serves the key check; the lookup
    /// itself receives pk alone.
    /// </summary>
    [WebMethod]
    public DataSet GetPaymentByPK(int portalID, string Key, long pk)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(pk.ToString() + ")");
        DataUtilities.WriteLog("Inside GetPaymentByPK: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, Key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
                retValue = paDA.GetPaymentByPK(pk);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetPaymentByPK() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }

    /// <summary>
    /// Returns the last UTL045 payment for a customer and account through the portal's external
    /// data access. Only exceptions are logged, and a bad key returns an empty DataSet without a
    /// log entry. customer and account must be non-null, since their ToString runs outside the try.
    /// </summary>
    [WebMethod]
    public DataSet GetLastPaymentFromUTL045(int portalID, string key, string customer, string account)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(customer.ToString() + ",");
        lcStatus.Append(account.ToString() + ")");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                retValue = iP.GetLastPaymentFromUTL045(portalID, customer, account);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetLastPaymentFromUTL045() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }

    /// <summary>
    /// Reports the portal's PAY005 external-source setting. It returns false for a bad key or an
    /// exception, so callers such as ProcessCheck fall back to the plain GetPaymentCode lookup in
    /// both cases. PFOResult records codes but is neither returned nor logged.
    /// </summary>
    [WebMethod]
    public bool IsPAY005ExtSourceAvailable(int PortalId, string Key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + PortalId.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ")");

        PaymentAuthorizationReturn PFOResult = new PaymentAuthorizationReturn();
        // Initailize to an error
        PFOResult.ResultCode = "-1";
        PFOResult.ResultValue = "";
        PFOResult.ResultText = "";

        bool Result = false;
        try
        {
            if (DataUtilities.IsValidKey(PortalId, Key) == true)
            {
                 // The same DataUtilities call that GetPaymentCode2 makes, so both read one
                 // setting.
                 Result = DataUtilities.IsPAY005ExtSourceUsed(PortalId);
                PFOResult.ResultCode = "0";
                PFOResult.ResultValue = "";
            }
            else
            {
                PFOResult.ResultCode = "-1";
                PFOResult.ResultValue = "Invalid Key";
            }
        }
        catch (Exception err)
        {
            PFOResult.ResultCode = "-2";
            PFOResult.ResultText = err.Message;
            PFOResult.ResultValue = "";
        }
        return Result;
    }

    /// <summary>
    /// Returns the last BIF956 payment for a customer and account from the portal's external data
    /// access, or an empty DataSet for a bad key or an exception. customer and account must be
    /// non-null, because their ToString runs before the try.
    /// </summary>
    [WebMethod]
    public DataSet GetLastPaymentFromBIF956(int portalID, string key, string customer, string account)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(customer.ToString() + ",");
        lcStatus.Append(account.ToString() + ")");
        DataUtilities.WriteLog("Inside GetLastPaymentFromBIF956: " + lcStatus.ToString(),
           System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                retValue = iP.GetLastPaymentFromBIF956(portalID, customer, account);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetLastPaymentFromBIF956() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }

    /// <summary>
    /// Like GetLastPaymentFromBIF956, but passes transactionsFiltered on to the external data
    /// access; a null transactionsFiltered also throws before the try.
    /// </summary>
    [WebMethod]
    public DataSet GetLastPaymentFromBIF956_Filtered(int portalID, string key, string customer, string account, string transactionsFiltered)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(customer.ToString() + ",");
        lcStatus.Append(account.ToString() + ")");
        lcStatus.Append(transactionsFiltered.ToString() + ")");
        DataUtilities.WriteLog("Inside GetLastPaymentFromBIF956_Filtered: " + lcStatus.ToString(),
           System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                retValue = iP.GetLastPaymentFromBIF956_Filtered(portalID, customer, account, transactionsFiltered);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetLastPaymentFromBIF956_Filtered() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }


    /// <summary>
    /// Returns the last UTL045 payment key for a customer and account. portalID builds the data
    /// access and serves the key check, but the lookup itself takes only customer and account.
    /// </summary>
    [WebMethod]
    public DataSet GetLastPaymentPKFromUTL045(int portalID, string key, string customer, string account)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(customer.ToString() + ",");
        lcStatus.Append(account.ToString() + ")");
        DataUtilities.WriteLog("Inside GetLastPaymentPKFromUTL045: " + lcStatus.ToString(),
           System.Diagnostics.TraceEventType.Information, "Information");

        DataSet retValue = new DataSet();
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                retValue = iP.GetLastPaymentPKFromUTL045(customer, account);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetLastPaymentPKFromUTL045() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
    /// <summary>
    /// Stores payment lines under PortalID, Key, ExternalSource and UniqueID, the same four values
    /// GetPaymentData takes in ProcessCreditCard3 and ProcessCheck4, which sum those lines before
    /// charging. Returns false for a bad key. There is no try, so data-access exceptions reach the
    /// caller as SOAP faults.
    /// </summary>
    [WebMethod]
    public bool InsertPaymentData(int PortalID, string Key, string ExternalSource, double UniqueID, List<CustomerAccountPayment> items)
    {
        bool retValue = false;
        if (DataUtilities.IsValidKey(PortalID, Key))
        {
            Advanced.WebService.PaymentGateway.DataProvider.PaymentGatewayDA.IPaymentGatewayDA paDA = PaymentAuthorization.BuildPaymentGatewayDA();
            retValue = paDA.InsertPaymentData(PortalID, Key, ExternalSource, UniqueID, items);
        }
        return retValue;
    }

    /// <summary>
    /// Checks whether a matching UTL045 entry exists for customer, account, transaction code and
    /// amount, first filling a blank transCode from paymentCode with the PAY005-aware lookup. False
    /// covers no match, a bad key and any exception; only the log tells them apart.
    /// </summary>
    [WebMethod]
    public bool ExistInUTL045(int portalID, string Key, string payProvider, string paymentCode, double amount,
            string lcCustomer, string lcAccount, string transCode, string externalSource)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + portalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(payProvider + ",");
        lcStatus.Append(paymentCode + ",");
        lcStatus.Append(amount + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(transCode + ",");
        lcStatus.Append(externalSource + ")");

        DataUtilities.WriteLog("Inside ExistInUTL045: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        bool Result = false;
        try
        {
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                DataUtilities.WriteLog("ExistInUTL045() Error: Invalid Key. ", System.Diagnostics.TraceEventType.Error, "Error");
            }
            else
            {
                // paymentCode stands in for the card type in the lookup; a null transCode or
                // paymentCode throws and the method returns false.
                if (transCode.Trim() == "" && paymentCode.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    if (IsPAY005ExtSourceAvailable(portalID, Key)) result1 = GetPaymentCode2(portalID, Key, paymentCode, externalSource);
                    else result1 = GetPaymentCode(portalID, Key, paymentCode);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        transCode = result1.ResultValue;
                    }
                }

                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA paDA = PaymentAuthorization.BuildExternalAppDA(portalID);
                ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);
                // payProvider is only logged, and the fifth argument is always an empty string
                // from this method.
                Result = paDA.ExistInUTL045(lcCustomer, lcAccount, transCode, amount, "");
            }
        }
        catch (Exception err)
        {
            string lcStatus1 = "ExistInUTL045 Exception -" + err.ToString();
            DataUtilities.WriteLog(lcStatus1, System.Diagnostics.TraceEventType.Error, "Error");
        }
        finally
        { }
        if (Result)
        {
            DataUtilities.WriteLog("StoreEChExistInUTL045 Success: ", System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("StoreEChecExistInUTL045 Error: ", System.Diagnostics.TraceEventType.Error, "Error");
        }
        return Result;
    }

    /// <summary>
    /// Same flow as ExistInUTL045, but calls ExistDownPaymentInUTL045, which takes no fifth
    /// argument; false again covers no match, a bad key and exceptions.
    /// </summary>
    [WebMethod]
    public bool ExistDownPaymentInUTL045(int portalID, string Key, string payProvider, string paymentCode, double amount, string lcCustomer, string lcAccount, string transCode, string externalSource)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append("(" + portalID.ToString() + ",");
        lcStatus.Append(DataUtilities.Abbreviate(Key) + ",");
        lcStatus.Append(payProvider + ",");
        lcStatus.Append(paymentCode + ",");
        lcStatus.Append(amount + ",");
        lcStatus.Append(lcCustomer + ",");
        lcStatus.Append(lcAccount + ",");
        lcStatus.Append(transCode + ",");
        lcStatus.Append(externalSource + ")");

        DataUtilities.WriteLog("Inside ExistDownPaymentInUTL045: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");
        bool Result = false;
        try
        {
            if (!DataUtilities.IsValidKey(portalID, Key))
            {
                DataUtilities.WriteLog("ExistDownPaymentInUTL045() Error: Invalid Key. ", System.Diagnostics.TraceEventType.Error, "Error");
            }
            else
            {
                if (transCode.Trim() == "" && paymentCode.Trim().Length > 0)
                {
                    // Transaction Code is empty, try to use materials to determine the payment code
                    PaymentAuthorizationReturn result1 = new PaymentAuthorizationReturn();
                    if (IsPAY005ExtSourceAvailable(portalID, Key)) result1 = GetPaymentCode2(portalID, Key, paymentCode, externalSource);
                    else result1 = GetPaymentCode(portalID, Key, paymentCode);
                    if (result1.ResultCode == "0")
                    {
                        // Found a payment code
                        transCode = result1.ResultValue;
                    }
                }

                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA paDA = PaymentAuthorization.BuildExternalAppDA(portalID);
                ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);
                // Customer, account, the transCode after lookup, and amount are the only inputs to
                // this check.
                Result = paDA.ExistDownPaymentInUTL045(lcCustomer, lcAccount, transCode, amount);
            }
        }
        catch (Exception err)
        {
            string lcStatus1 = "ExistDownPaymentInUTL045 Exception -" + err.ToString();
            DataUtilities.WriteLog(lcStatus1, System.Diagnostics.TraceEventType.Error, "Error");
        }
        finally
        { }
        if (Result)
        {
            DataUtilities.WriteLog("StoreExistDownPaymentInUTL045 Success: ", System.Diagnostics.TraceEventType.Information, "Information");
        }
        else
        {
            DataUtilities.WriteLog("StoreExistDownPaymentInUTL045 Error: ", System.Diagnostics.TraceEventType.Error, "Error");
        }
        return Result;
    }

    /// <summary>
    /// Returns the card convenience fee for the given origin from the portal's external data
    /// access. It returns 0 for a bad key or an exception, which a caller cannot tell apart from a
    /// real zero fee.
    /// </summary>
    [WebMethod]
    public decimal GetCCConvenienceFee(int portalID, string key, string origin)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ",");
        lcStatus.Append(origin + ")");
        DataUtilities.WriteLog("Inside GetCCConvenienceFee: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        decimal retValue = new decimal(0.0);
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                // origin is passed on as given; this method does no check of its own.
                retValue = iP.GetCCConvenienceFee(origin);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("GetCCConvenienceFee() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
    /// <summary>
    /// Reports whether DataUtilities can reach the PAManager database. The portal and key gate the
    /// call but are not passed to it. Returns false for a bad key, an unreachable database or an
    /// exception.
    /// </summary>
    [WebMethod]
    public bool PAManagerDbAccessible(int portalID, string key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ")");
        DataUtilities.WriteLog("Inside PAManagerDbAccessible: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        bool retValue = false;
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                retValue = DataUtilities.PAManagerDbAccessible();
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("PAManagerDbAccessible() Exception {0}", ex.ToString()),
            System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
    /// <summary>
    /// The same check for the payment queue database, through
    /// DataUtilities.PaymentQueueDbAccessible.
    /// </summary>
    [WebMethod]
    public bool PaymentQueueDbAccessible(int portalID, string key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ")");
        DataUtilities.WriteLog("Inside PaymentQueueDbAccessible: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        bool retValue = false;
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                retValue = DataUtilities.PaymentQueueDbAccessible();
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("PaymentQueueDbAccessible() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
    /// <summary>
    /// Tests the portal's CIS database with the connection string from its external connection
    /// info, through the external data access built for the same portal. Returns false for a bad
    /// key, a failed test or an exception.
    /// </summary>
    [WebMethod]
    public bool CISDbAccessible(int portalID, string key)
    {
        StringBuilder lcStatus = new StringBuilder();
        lcStatus.Append(String.Format("({0},", portalID));
        lcStatus.Append(DataUtilities.Abbreviate(key) + ")");
        DataUtilities.WriteLog("Inside CISDbAccessible: " + lcStatus.ToString(),
            System.Diagnostics.TraceEventType.Information, "Information");

        bool retValue = false;
        try
        {
            if (DataUtilities.IsValidKey(portalID, key))
            {
                Advanced.WebService.PaymentGateway.DataProvider.ExternalAppDA.IExternalAppDA iP = PaymentAuthorization.BuildExternalAppDA(portalID);
                ExternalConnectionInfo connInfo = DataUtilities.GetExternalConnectionInfo(portalID);
                retValue = iP.CISDbAccessible(connInfo.ConnectionString);
            }
        }
        catch (Exception ex)
        {
            DataUtilities.WriteLog(String.Format("CISDbAccessible() Exception {0}", ex.ToString()),
                System.Diagnostics.TraceEventType.Error, "Error");
        }
        return retValue;
    }
}
