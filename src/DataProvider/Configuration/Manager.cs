using System;
using System.Configuration;

namespace Advanced.WebService.PaymentGateway.DataProvider.Configuration
{
  /// <summary>
  /// The service's own settings, read from the application settings.
  /// </summary>
  public static class Manager
  {
    public static string GetCollectionMode(string extSource) { throw new NotImplementedException(); }
    public static bool AreSerializedObjectsLogged() { throw new NotImplementedException(); }
    public static int GetTimeout() { throw new NotImplementedException(); }
    public static double GetDefaultFeeAmount() { throw new NotImplementedException(); }
    public static bool IsPFPDualAuthorization() { throw new NotImplementedException(); }
    public static bool UseSeparateUrlsForCOandREAccounts { get { throw new NotImplementedException(); } }
  }
}
