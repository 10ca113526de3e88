using System;

namespace Advanced.WebService.PaymentGateway.DataProvider
{
  /// <summary>
  /// The answer of every payment call: result code and texts, approval flag and the processor's values.
  /// </summary>
  [Serializable]
  public class PaymentAuthorizationReturn
  {
    public enum AdvStatus { Unknown, PendingExternal, Success, Fail }

    public string ResultCode { get; set; }
    public string ResultText { get; set; }
    public string UserFriendlyResultText { get; set; }
    public string ResultValue { get; set; }
    public string AdditionalData { get; set; }
    public string AdditionalData2 { get; set; }
    public string AuthCode { get; set; }
    public bool WasApproved { get; set; }
    public AdvStatus AdvancedStatus { get; set; }

    public override string ToString()
    {
      return ModelText.Describe(this);
    }
  }
}
