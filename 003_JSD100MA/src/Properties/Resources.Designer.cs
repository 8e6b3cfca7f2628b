namespace JSD100MA.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((object.ReferenceEquals(resourceMan, null))) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSD100MA.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string CFGExt {
            get {
                return ResourceManager.GetString("CFGExt", resourceCulture);
            }
        }
        
        internal static string ConfigFolder {
            get {
                return ResourceManager.GetString("ConfigFolder", resourceCulture);
            }
        }
        
        internal static string EQCurveFolder {
            get {
                return ResourceManager.GetString("EQCurveFolder", resourceCulture);
            }
        }
        
        internal static string EQSet1 {
            get {
                return ResourceManager.GetString("EQSet1", resourceCulture);
            }
        }
        
        internal static string EQSet2 {
            get {
                return ResourceManager.GetString("EQSet2", resourceCulture);
            }
        }
        
        internal static string EQSet3 {
            get {
                return ResourceManager.GetString("EQSet3", resourceCulture);
            }
        }
        
        internal static string EQSet4 {
            get {
                return ResourceManager.GetString("EQSet4", resourceCulture);
            }
        }
        
        internal static string ErrorMsg_AnErrorOcurred {
            get {
                return ResourceManager.GetString("ErrorMsg_AnErrorOcurred", resourceCulture);
            }
        }
        
        internal static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        internal static string IniFileType {
            get {
                return ResourceManager.GetString("IniFileType", resourceCulture);
            }
        }
        
        internal static string InvalidEntry {
            get {
                return ResourceManager.GetString("InvalidEntry", resourceCulture);
            }
        }
        
        internal static string InvalidIPEntry {
            get {
                return ResourceManager.GetString("InvalidIPEntry", resourceCulture);
            }
        }
        
        internal static string J100LogExt {
            get {
                return ResourceManager.GetString("J100LogExt", resourceCulture);
            }
        }
        
        internal static string J100LogFilter {
            get {
                return ResourceManager.GetString("J100LogFilter", resourceCulture);
            }
        }
        
        internal static string J100ResponseExt {
            get {
                return ResourceManager.GetString("J100ResponseExt", resourceCulture);
            }
        }
        
        internal static string J100ResponseFilter {
            get {
                return ResourceManager.GetString("J100ResponseFilter", resourceCulture);
            }
        }
        
        internal static string JSD100DLExt {
            get {
                return ResourceManager.GetString("JSD100DLExt", resourceCulture);
            }
        }
        
        internal static string JSD100DLFilter {
            get {
                return ResourceManager.GetString("JSD100DLFilter", resourceCulture);
            }
        }
        
        internal static string JSD100MAFilter {
            get {
                return ResourceManager.GetString("JSD100MAFilter", resourceCulture);
            }
        }
        
        internal static string JsdMaCfgFilter {
            get {
                return ResourceManager.GetString("JsdMaCfgFilter", resourceCulture);
            }
        }
        
        internal static string JSDMAExt {
            get {
                return ResourceManager.GetString("JSDMAExt", resourceCulture);
            }
        }
        
        internal static string MicLibraryFolder {
            get {
                return ResourceManager.GetString("MicLibraryFolder", resourceCulture);
            }
        }
        
        internal static string NewAuditoriumScreen {
            get {
                return ResourceManager.GetString("NewAuditoriumScreen", resourceCulture);
            }
        }
        
        internal static string NewGroup {
            get {
                return ResourceManager.GetString("NewGroup", resourceCulture);
            }
        }
        
        internal static string NewIPAddress {
            get {
                return ResourceManager.GetString("NewIPAddress", resourceCulture);
            }
        }
        
        internal static string PromptDeleteAuditorium {
            get {
                return ResourceManager.GetString("PromptDeleteAuditorium", resourceCulture);
            }
        }
        
        internal static string PromptDeleteAuditoriumCaption {
            get {
                return ResourceManager.GetString("PromptDeleteAuditoriumCaption", resourceCulture);
            }
        }
        
        internal static string PromptDeleteAuditoriums {
            get {
                return ResourceManager.GetString("PromptDeleteAuditoriums", resourceCulture);
            }
        }
        
        internal static string PromptDeleteGroup {
            get {
                return ResourceManager.GetString("PromptDeleteGroup", resourceCulture);
            }
        }
        
        internal static string PromptDeleteGroupCaption {
            get {
                return ResourceManager.GetString("PromptDeleteGroupCaption", resourceCulture);
            }
        }
        
        internal static string PromptDeleteNetDevice {
            get {
                return ResourceManager.GetString("PromptDeleteNetDevice", resourceCulture);
            }
        }
        
        internal static string PromptDeleteNetDeviceCaption {
            get {
                return ResourceManager.GetString("PromptDeleteNetDeviceCaption", resourceCulture);
            }
        }
        
        internal static string PromptOverWritingEQSettings {
            get {
                return ResourceManager.GetString("PromptOverWritingEQSettings", resourceCulture);
            }
        }
        
        internal static string SpeakerFolderBiamp {
            get {
                return ResourceManager.GetString("SpeakerFolderBiamp", resourceCulture);
            }
        }
        
        internal static string SpeakerFolderTriamp {
            get {
                return ResourceManager.GetString("SpeakerFolderTriamp", resourceCulture);
            }
        }
        
        internal static string SystemLogClear {
            get {
                return ResourceManager.GetString("SystemLogClear", resourceCulture);
            }
        }
        
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
