/*
 * Exposes the application's settings through one shared instance, Default, which here holds two
 * application-scoped web-service URLs; the other part of Settings adds a third. Each getter reads
 * the configured value by its property name and falls back to the default given in its attribute.
 */
namespace Advanced.WebService.PaymentGateway.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the instance so its indexer can be used from several threads at once.
        /// The instance is created once, when the type initializes.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Being application-scoped, this has no setter and cannot be changed at run time.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8088/transfirst/CreditCard.asmx")]
        public string Advanced_WebService_PaymentGateway_TF_CC_CreditCard {
            // The key must match the property name exactly, since the base indexer looks the
            // setting up by that name.
            get {
                return ((string)(this["Advanced_WebService_PaymentGateway_TF_CC_CreditCard"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8088/transfirst/CheckVerify.asmx")]
        public string Advanced_WebService_PaymentGateway_TF_ACH_CheckVerify {
            get {
                return ((string)(this["Advanced_WebService_PaymentGateway_TF_ACH_CheckVerify"]));
            }
        }
    }
}
