// Stand-in for the CyberSource client SDK's message types, written from the callers
// (src/CyberSourcePaymentAuthorization.cs): only the fields that code sets or reads.
namespace CyberSource.Clients.SoapWebReference
{
    public class RequestMessage
    {
        public string merchantReferenceCode;
        public CCAuthService ccAuthService;
        public CCCaptureService ccCaptureService;
        public CCCreditService ccCreditService;
        public ECDebitService ecDebitService;
        public PaySubscriptionCreateService paySubscriptionCreateService;
        public PaySubscriptionUpdateService paySubscriptionUpdateService;
        public BillTo billTo;
        public Check check;
        public PurchaseTotals purchaseTotals;
        public Card card;
        public RecurringSubscriptionInfo recurringSubscriptionInfo;
        public Subscription subscription;
    }

    public class CCAuthService { public string run; }
    public class CCCaptureService { public string run; }
    public class ECDebitService { public string run; }
    public class PaySubscriptionCreateService { public string run; }
    public class PaySubscriptionUpdateService { public string run; }

    public class CCCreditService
    {
        public string run;
        public string captureRequestID;
        public string captureRequestToken;
    }

    public class BillTo
    {
        public string firstName;
        public string lastName;
        public string street1;
        public string city;
        public string state;
        public string postalCode;
        public string country;
        public string email;
        public string customerID;
        public string driversLicenseNumber;
        public string driversLicenseState;
    }

    public class Check
    {
        public string accountNumber;
        public string bankTransitNumber;
        public string checkNumber;
        public string accountType;
    }

    public class PurchaseTotals
    {
        public string currency;
        public string grandTotalAmount;
    }

    public class Card
    {
        public string cardType;
        public string accountNumber;
        public string expirationMonth;
        public string expirationYear;
    }

    public class RecurringSubscriptionInfo
    {
        public string subscriptionID;
        public string frequency;
    }

    public class Subscription { public string paymentMethod; }

    /// <summary>
    /// The reply has no per-service replies such as ccAuthReply or ccCaptureReply, which the SDK's
    /// reply does have, so this stub returns no authorization code, AVS result or CVN result.
    /// </summary>
    public class ReplyMessage
    {
        public string decision;
        public string reasonCode;
        public string requestID;
        public string requestToken;
        public string[] missingField;
        public string[] invalidField;
        public PaySubscriptionCreateReply paySubscriptionCreateReply;
        public PaySubscriptionUpdateReply paySubscriptionUpdateReply;
    }

    public class PaySubscriptionCreateReply
    {
        public string reasonCode;
        public string subscriptionID;
    }

    public class PaySubscriptionUpdateReply
    {
        public string reasonCode;
        public string subscriptionID;
    }
}
