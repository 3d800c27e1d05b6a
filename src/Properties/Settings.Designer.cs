using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace CC4000Loader.Properties
{
    [CompilerGenerated]
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.8.0.0")]
    internal sealed partial class Settings : System.Configuration.ApplicationSettingsBase
    {
        /// The default settings of the application.
        private static Settings defaultInstance = ((Settings)(System.Configuration.SettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("https://api.example/IdentityServer/")]
        public string IdentityUrl
        {
            get
            {
                return ((string)(this["IdentityUrl"]));
            }
        }

        [System.Configuration.ApplicationScopedSetting]
        [System.Configuration.DefaultSettingValue("https://api.example/ccApi/")]
        public string CcApiUrl
        {
            get
            {
                return ((string)(this["CcApiUrl"]));
            }
        }
    }
}
