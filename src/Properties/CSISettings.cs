/*
 * Adds one read-only, application-scoped setting to the shared Settings class. Its value comes
 * from configuration under the property's name, or otherwise from the attribute's default.
 */
namespace Advanced.WebService.PaymentGateway.Properties {
    
    
    // The CSI processing gateway's URL (the ProcessingGateway proxy reads it).
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8088/processors/csi.asmx")]
        public string Advanced_WebService_PaymentGateway_CSIProcessingGateway_ProcessingGateway {
            get {
                // This key must stay identical to the property name, because the base indexer
                // finds the setting by it.
                return ((string)(this["Advanced_WebService_PaymentGateway_CSIProcessingGateway_ProcessingGateway"]));
            }
        }
    }
}
