using System.CodeDom.Compiler;
using System.Configuration;
using System.Windows;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace Zenmevel.Views.Properties {
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.3.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
