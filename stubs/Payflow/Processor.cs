// Stand-in for the Payflow Pro processor behind the SDK (not the vendor's code): decides each transaction
// in-process from what it carries and keeps every transaction in a static in-memory ledger by PNREF.

using System;
using System.Collections.Generic;
using System.Globalization;
using PayPal.Payments.DataObjects;

namespace PayPal.Payments.Transactions
{
  internal static class Processor
  {
    private class Entry
    {
      public string TrxType;
      public int Result;
      public string RespMsg, AuthCode;
      public decimal Amount;
      public BaseTender Tender;
      public DateTime? DateToSettle, SettleDate;
      public bool Captured, Voided, Credited;
    }

    private static readonly Dictionary<string, Entry> Ledger = new Dictionary<string, Entry>();
    private static readonly Random Codes = new Random();

    internal static TransactionResponse Decide(BaseTransaction t)
    {
      lock (Ledger)
      {
        UserInfo u = t.User;
        if (u == null || Blank(u.User) || Blank(u.Partner) || Blank(u.Vendor) || Blank(u.Password))
          return Fail(1, "User authentication failed");
        // Only a blank host fails to connect here, so any other address goes on to be decided
        // whether or not it is reachable.
        if (t.Connection == null || Blank(t.Connection.HostAddress))
          return Fail(-1, "Failed to connect to host");

        Entry orig = null;
        if (t.OrigId != null && (!Ledger.TryGetValue(t.OrigId, out orig) || (t.TrxType != "I" && orig.Result != 0)))
          return NotFound();
        if (orig == null && t.TrxType != "A" && t.TrxType != "S") return NotFound();

        decimal amount = t.Invoice != null && t.Invoice.Amt != null ? t.Invoice.Amt.Value : 0m;
        switch (t.TrxType)
        {
          case "A":
          case "S":
            return Charge(t, orig == null ? t.Tender : orig.Tender, amount);
          // Always captures the whole authorized amount and only once, while the real service can
          // also capture a smaller amount.
          case "D":
            if (orig.TrxType != "A" || orig.Captured || orig.Voided) return Fail(111, "Capture error");
            orig.Captured = true;
            orig.SettleDate = DateTime.Now;
            return Record(new Entry { TrxType = "D", AuthCode = orig.AuthCode, Amount = orig.Amount, Tender = orig.Tender,
              DateToSettle = DateTime.Now, SettleDate = DateTime.Now });
          case "V":
            if (orig.Voided || orig.SettleDate != null || orig.DateToSettle == null) return Fail(108, "Void error");
            orig.Voided = true;
            orig.DateToSettle = null;
            return Record(new Entry { TrxType = "V", Amount = orig.Amount });
          // Always credits the whole original amount and allows only one credit, while the real
          // service can credit a smaller amount.
          case "C":
            if (orig.Credited || orig.SettleDate == null) return Fail(105, "Credit error");
            orig.Credited = true;
            return Record(new Entry { TrxType = "C", Amount = orig.Amount });
          case "I":
            return new TransactionResponse { Result = 0, Pnref = t.OrigId, RespMsg = orig.RespMsg, AuthCode = orig.AuthCode,
              OrigResult = orig.Result.ToString(CultureInfo.InvariantCulture),
              DateToSettle = Format(orig.DateToSettle), SettleDate = Format(orig.SettleDate) };
        }
        return Fail(7, "Field format error: TRXTYPE");
      }
    }

    /// <summary>An authorization ("A", zero amount allowed) or a sale ("S") on a card or a check.</summary>
    private static TransactionResponse Charge(BaseTransaction t, BaseTender tender, decimal amount)
    {
      if (amount < 0 || (amount == 0 && t.TrxType != "A"))
        return Record(NewEntry(t, tender, amount, 4, "Invalid amount"));

      BillTo billTo = t.Invoice != null ? t.Invoice.BillTo : null;
      CreditCard card = tender == null ? null : tender.Payment as CreditCard;
      CheckPayment check = tender == null ? null : tender.Payment as CheckPayment;
      if (card != null)
      {
        if (!Stubs.Processors.Checks.Luhn(card.Acct)) return Record(NewEntry(t, tender, amount, 23, "Invalid account number"));
        if (!Stubs.Processors.Checks.ExpiryNotPast(card.ExpDate)) return Record(NewEntry(t, tender, amount, 24, "Invalid expiration date"));
      }
      else if (check == null || !AllDigits(check.Micr))
        return Record(NewEntry(t, tender, amount, 23, "Invalid account number"));

      Entry e = NewEntry(t, tender, amount, 0, "Approved");
      e.AuthCode = card != null ? Codes.Next(100000, 1000000).ToString(CultureInfo.InvariantCulture) : null;
      e.DateToSettle = DateTime.Now;
      if (t.TrxType == "S") e.SettleDate = DateTime.Now;
      TransactionResponse r = Record(e);
      if (card != null)
      {
        // These AVS and CVV2 results show only whether the fields were given and well formed, not
        // whether they match the issuer's records as the real service checks.
        r.AVSAddr = billTo == null || Blank(billTo.Street) ? "N" : "Y";
        r.AVSZip = billTo == null || Blank(billTo.Zip) ? "N" : "Y";
        r.CVV2Match = card.Cvv2 != null && (card.Cvv2.Length == 3 || card.Cvv2.Length == 4) && AllDigits(card.Cvv2) ? "Y" : "N";
      }
      return r;
    }

    private static Entry NewEntry(BaseTransaction t, BaseTender tender, decimal amount, int result, string respMsg)
    {
      return new Entry { TrxType = t.TrxType, Result = result, RespMsg = respMsg, Amount = amount, Tender = tender };
    }

    private static TransactionResponse Record(Entry e)
    {
      string pnref = "P" + Guid.NewGuid().ToString("N").Substring(0, 11).ToUpperInvariant();
      if (e.RespMsg == null) e.RespMsg = "Approved";
      Ledger[pnref] = e;
      return new TransactionResponse { Result = e.Result, Pnref = pnref, RespMsg = e.RespMsg, AuthCode = e.AuthCode };
    }

    private static TransactionResponse Fail(int result, string respMsg)
    {
      return new TransactionResponse { Result = result, RespMsg = respMsg };
    }

    /// <summary>No approved transaction by that PNREF (an inquiry's OrigResult stays empty, not null).</summary>
    private static TransactionResponse NotFound()
    {
      TransactionResponse r = Fail(19, "Original transaction ID not found");
      r.OrigResult = "";
      return r;
    }

    private static string Format(DateTime? when)
    {
      return when == null ? null : when.Value.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
    }

    private static bool Blank(string s) { return string.IsNullOrEmpty(s) || s.Trim().Length == 0; }

    private static bool AllDigits(string s)
    {
      if (string.IsNullOrEmpty(s)) return false;
      foreach (char c in s) if (c < '0' || c > '9') return false;
      return true;
    }
  }
}
