namespace Advanced.WebService.PaymentGateway.TF_ACH
{
  using System.Xml.Serialization;

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.paymentresource.com/webservices/")]
  public partial class CheckStatus
  {

    private string authCodeField;

    private string messageField;
    
    private System.DateTime postedDateField;

    private string refIDField;

    private string statusField;

    private int successField;
    
    private int transIDField;

    private decimal amountField;
    
    public string AuthCode
    {
      get
      {
        return this.authCodeField;
      }
      set
      {
        this.authCodeField = value;
      }
    }

    public string Message
    {
      get
      {
        return this.messageField;
      }
      set
      {
        this.messageField = value;
      }
    }

    public System.DateTime PostedDate
    {
      get
      {
        return this.postedDateField;
      }
      set
      {
        this.postedDateField = value;
      }
    }
    
    public string RefID
    {
      get
      {
        return this.refIDField;
      }
      set
      {
        this.refIDField = value;
      }
    }

    public string Status
    {
      get
      {
        return this.statusField;
      }
      set
      {
        this.statusField = value;
      }
    }

    public int Success
    {
      get
      {
        return this.successField;
      }
      set
      {
        this.successField = value;
      }
    }

    public int TransID
    {
      get
      {
        return this.transIDField;
      }
      set
      {
        this.transIDField = value;
      }
    }

    public decimal Amount
    {
      get
      {
        return this.amountField;
      }
      set
      {
        this.amountField = value;
      }
    }
  }


  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18060")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.paymentresource.com/webservices/")]
  public partial class RecurringStatus
  {
    private decimal amountField;
    
    private string authCodeField;

    private string messageField;
    
    private System.DateTime postedDateField;
    
    private int recurringIDField;

    private string refIDField;

    private string statusField;

    private int successField;
    
    public decimal Amount
    {
      get
      {
        return this.amountField;
      }
      set
      {
        this.amountField = value;
      }
    }

    public string AuthCode
    {
      get
      {
        return this.authCodeField;
      }
      set
      {
        this.authCodeField = value;
      }
    }

    public string Message
    {
      get
      {
        return this.messageField;
      }
      set
      {
        this.messageField = value;
      }
    }

    public System.DateTime PostedDate
    {
      get
      {
        return this.postedDateField;
      }
      set
      {
        this.postedDateField = value;
      }
    }

    public int RecurringID
    {
      get
      {
        return this.recurringIDField;
      }
      set
      {
        this.recurringIDField = value;
      }
    }

    public string RefID
    {
      get
      {
        return this.refIDField;
      }
      set
      {
        this.refIDField = value;
      }
    }

    public string Status
    {
      get
      {
        return this.statusField;
      }
      set
      {
        this.statusField = value;
      }
    }

    public int Success
    {
      get
      {
        return this.successField;
      }
      set
      {
        this.successField = value;
      }
    }
  }
}
