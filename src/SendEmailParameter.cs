/*
 * SendEmail reads the SMTP fields only when the configured mailSettings name no pickup directory.
 */
namespace Advanced.WebService.PaymentGateway
{
  /// <summary>
  /// What Utilities.SendEmail needs to send one message.
  /// </summary>
  public class SendEmailParameter
  {
    public string Body { get; set; }
    public string FromAddress { get; set; }
    public string ToAddress { get; set; }
    public string Subject { get; set; }
    public string SMTPHost { get; set; }
    public string SMTPUser { get; set; }
    public string SMTPPassword { get; set; }
    public string SMTPDomain { get; set; }
    public int SMTPPort { get; set; }
    /// <summary>
    /// When false, SMTPUser, SMTPPassword and SMTPDomain become the client's NetworkCredential;
    /// when true, no credentials are set.
    /// </summary>
    public bool UseDefaultCredentials { get; set; }
  }
}
