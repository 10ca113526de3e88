// Stand-in for the Payflow Pro SDK's utility class, written from what PFPPaymentAuthorization calls
// (not the vendor's code).

using System;

namespace PayPal.Payments.Common.Utility
{
  public static class PayflowUtility
  {
    /// <summary>A fresh request id on each read.</summary>
    public static string RequestId { get { return Guid.NewGuid().ToString("N"); } }
  }
}
