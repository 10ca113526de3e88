// Stand-in for the CyberSource client SDK's SoapClient, written from the callers
// (src/CyberSourcePaymentAuthorization.cs). It does the processor's part in-process: each request
// is decided from what it carries (Luhn check, expiry, amount, known request and subscription ids)
// against a static in-memory ledger.
using System;
using System.Collections.Generic;
using System.Globalization;
using CyberSource.Clients.SoapWebReference;

namespace CyberSource.Clients
{
    public static class SoapClient
    {
        const string ACCEPT = "100", MISSING = "101", INVALID = "102", EXPIRED = "202", BAD_ACCOUNT = "231";

        class Capture { public string Token; public decimal Open; }
        class Profile { public Card Card; public Check Check; }

        static readonly object Sync = new object();
        /// <summary>
        /// Captures and subscriptions live only in static memory for the life of the process, so a
        /// restart forgets every request and subscription id that the real service would still
        /// recognize.
        /// </summary>
        static readonly Dictionary<string, Capture> Captures = new Dictionary<string, Capture>();
        static readonly Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
        static long counter = DateTime.UtcNow.Ticks % 1000000000L;

        /// <summary>
        /// This call never goes over the network, so it never throws a transport or SOAP fault as
        /// the SDK's call can. Only the first requested service in the chain below runs, while the
        /// real service can process several services in one request.
        /// </summary>
        public static ReplyMessage RunTransaction(RequestMessage request)
        {
            lock (Sync)
            {
                List<string> missing = new List<string>(), invalid = new List<string>();
                ReplyMessage reply = new ReplyMessage();
                decimal? captured = null;
                if (Runs(request.paySubscriptionCreateService == null ? null : request.paySubscriptionCreateService.run))
                    CreateProfile(request, reply, missing, invalid);
                else if (Runs(request.paySubscriptionUpdateService == null ? null : request.paySubscriptionUpdateService.run))
                    UpdateProfile(request, reply, missing, invalid);
                else if (Runs(request.ccCreditService == null ? null : request.ccCreditService.run))
                    Credit(request, missing, invalid);
                else if (Runs(request.ccAuthService == null ? null : request.ccAuthService.run))
                    captured = Charge(request, missing, invalid);
                else if (Runs(request.ecDebitService == null ? null : request.ecDebitService.run))
                    Debit(request, missing, invalid);
                else
                    missing.Add("ccAuthService_run");

                // A rejection here carries only the decision, the reason code and the field lists,
                // but the real service also returns a request id with a rejected reply.
                if (missing.Count > 0 || invalid.Count > 0)
                {
                    return new ReplyMessage
                    {
                        decision = "REJECT",
                        reasonCode = missing.Count > 0 ? MISSING : invalid.Contains("card_accountNumber") ? BAD_ACCOUNT
                            : invalid.Contains("card_expirationYear") ? EXPIRED : INVALID,
                        missingField = missing.Count > 0 ? missing.ToArray() : null,
                        invalidField = invalid.Count > 0 ? invalid.ToArray() : null
                    };
                }
                reply.decision = "ACCEPT";
                reply.reasonCode = ACCEPT;
                reply.requestID = NextId(22);
                reply.requestToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                if (captured != null)
                    Captures[reply.requestID] = new Capture { Token = reply.requestToken, Open = captured.Value };
                return reply;
            }
        }

        static bool Runs(string run) { return "true".Equals(run, StringComparison.OrdinalIgnoreCase); }

        static string NextId(int length)
        {
            counter++;
            string id = DateTime.UtcNow.ToString("yyMMddHHmmss") + counter.ToString().PadLeft(10, '0');
            return id.Substring(id.Length - length);
        }

        static decimal? Amount(RequestMessage request, List<string> missing, List<string> invalid)
        {
            string text = request.purchaseTotals == null ? null : request.purchaseTotals.grandTotalAmount;
            decimal amount;
            if (string.IsNullOrEmpty(text)) { missing.Add("purchaseTotals_grandTotalAmount"); return null; }
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount < 0)
            {
                invalid.Add("purchaseTotals_grandTotalAmount");
                return null;
            }
            return amount;
        }

        // A charge of a known card subscription, or of the card the request carries. Returns the
        // amount a later credit may take back when the request also captures.
        static decimal? Charge(RequestMessage request, List<string> missing, List<string> invalid)
        {
            decimal? amount = Amount(request, missing, invalid);
            if (amount == 0) invalid.Add("purchaseTotals_grandTotalAmount");
            string subscriptionId = request.recurringSubscriptionInfo == null ? null : request.recurringSubscriptionInfo.subscriptionID;
            Profile profile;
            if (!string.IsNullOrEmpty(subscriptionId))
            {
                if (!Profiles.TryGetValue(subscriptionId, out profile) || profile.Card == null)
                    invalid.Add("recurringSubscriptionInfo_subscriptionID");
                else
                    CheckCard(profile.Card, missing, invalid);
            }
            else
                CheckCard(request.card, missing, invalid);

            return Runs(request.ccCaptureService == null ? null : request.ccCaptureService.run) ? amount : null;
        }

        static void Debit(RequestMessage request, List<string> missing, List<string> invalid)
        {
            decimal? amount = Amount(request, missing, invalid);
            if (amount == 0) invalid.Add("purchaseTotals_grandTotalAmount");
            CheckBank(request.check, missing, invalid);
        }

        static void Credit(RequestMessage request, List<string> missing, List<string> invalid)
        {
            decimal? amount = Amount(request, missing, invalid);
            string id = request.ccCreditService.captureRequestID;
            Capture capture;
            if (string.IsNullOrEmpty(id)) { missing.Add("ccCreditService_captureRequestID"); return; }
            if (!Captures.TryGetValue(id, out capture)) { invalid.Add("ccCreditService_captureRequestID"); return; }
            if (!string.IsNullOrEmpty(request.ccCreditService.captureRequestToken) && request.ccCreditService.captureRequestToken != capture.Token)
                invalid.Add("ccCreditService_captureRequestToken");
            if (amount != null && (amount == 0 || amount > capture.Open))
                invalid.Add("purchaseTotals_grandTotalAmount");
            if (missing.Count == 0 && invalid.Count == 0)
                capture.Open -= amount.Value;
        }

        static void CreateProfile(RequestMessage request, ReplyMessage reply, List<string> missing, List<string> invalid)
        {
            Amount(request, missing, invalid);
            bool byCheck = request.subscription != null && "check".Equals(request.subscription.paymentMethod, StringComparison.OrdinalIgnoreCase);
            if (byCheck) CheckBank(request.check, missing, invalid);
            else CheckCard(request.card, missing, invalid);
            if (missing.Count > 0 || invalid.Count > 0) return;

            string id = NextId(16);
            Profiles[id] = byCheck ? new Profile { Check = request.check } : new Profile { Card = request.card };
            reply.paySubscriptionCreateReply = new PaySubscriptionCreateReply { reasonCode = ACCEPT, subscriptionID = id };
        }

        // Replaces the card of a known subscription; card fields left out keep their stored values.
        static void UpdateProfile(RequestMessage request, ReplyMessage reply, List<string> missing, List<string> invalid)
        {
            string id = request.recurringSubscriptionInfo == null ? null : request.recurringSubscriptionInfo.subscriptionID;
            Profile profile;
            if (string.IsNullOrEmpty(id)) { missing.Add("recurringSubscriptionInfo_subscriptionID"); return; }
            if (!Profiles.TryGetValue(id, out profile) || profile.Card == null) { invalid.Add("recurringSubscriptionInfo_subscriptionID"); return; }

            Card given = request.card ?? new Card(), card = new Card
            {
                cardType = given.cardType ?? profile.Card.cardType,
                accountNumber = given.accountNumber ?? profile.Card.accountNumber,
                expirationMonth = given.expirationMonth ?? profile.Card.expirationMonth,
                expirationYear = given.expirationYear ?? profile.Card.expirationYear
            };
            CheckCard(card, missing, invalid);
            if (missing.Count > 0 || invalid.Count > 0) return;

            profile.Card = card;
            reply.paySubscriptionUpdateReply = new PaySubscriptionUpdateReply { reasonCode = ACCEPT, subscriptionID = id };
        }

        /// <summary>
        /// Only the number's checksum and the expiry are judged, so a card that passes is never
        /// declined here, while the real processor can still decline it.
        /// </summary>
        static void CheckCard(Card card, List<string> missing, List<string> invalid)
        {
            card = card ?? new Card();
            if (string.IsNullOrEmpty(card.accountNumber)) missing.Add("card_accountNumber");
            else if (!Stubs.Processors.Checks.Luhn(card.accountNumber)) invalid.Add("card_accountNumber");

            int month, year;
            if (string.IsNullOrEmpty(card.expirationMonth)) missing.Add("card_expirationMonth");
            else if (!int.TryParse(card.expirationMonth, out month) || month < 1 || month > 12) invalid.Add("card_expirationMonth");
            else if (string.IsNullOrEmpty(card.expirationYear)) missing.Add("card_expirationYear");
            else if (!int.TryParse(card.expirationYear, out year) || !Stubs.Processors.Checks.NotPast(month, year))
                invalid.Add("card_expirationYear");
        }

        static void CheckBank(Check check, List<string> missing, List<string> invalid)
        {
            check = check ?? new Check();
            if (string.IsNullOrEmpty(check.accountNumber)) missing.Add("check_accountNumber");
            if (string.IsNullOrEmpty(check.bankTransitNumber)) missing.Add("check_bankTransitNumber");
            else if (!Stubs.Processors.Checks.RoutingNumber(check.bankTransitNumber)) invalid.Add("check_bankTransitNumber");
        }
    }
}
