namespace JSD100MALib.Properties {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSD100MALib.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static string AESGoodData {
            get {
                return ResourceManager.GetString("AESGoodData", resourceCulture);
            }
        }
        
        internal static string AesOutputSampleRate {
            get {
                return ResourceManager.GetString("AesOutputSampleRate", resourceCulture);
            }
        }
        
        internal static string AESunkown {
            get {
                return ResourceManager.GetString("AESunkown", resourceCulture);
            }
        }
        
        internal static string AnalogFormat1 {
            get {
                return ResourceManager.GetString("AnalogFormat1", resourceCulture);
            }
        }
        
        internal static string AnalogFormat2 {
            get {
                return ResourceManager.GetString("AnalogFormat2", resourceCulture);
            }
        }
        
        internal static string AnalogFormat3 {
            get {
                return ResourceManager.GetString("AnalogFormat3", resourceCulture);
            }
        }
        
        internal static string AnalogFormat4 {
            get {
                return ResourceManager.GetString("AnalogFormat4", resourceCulture);
            }
        }
        
        internal static string AnalogSource {
            get {
                return ResourceManager.GetString("AnalogSource", resourceCulture);
            }
        }
        
        internal static string AudioDecode {
            get {
                return ResourceManager.GetString("AudioDecode", resourceCulture);
            }
        }
        
        internal static string AutoEQAdjEquilization {
            get {
                return ResourceManager.GetString("AutoEQAdjEquilization", resourceCulture);
            }
        }
        
        internal static string AutoEQAdjMainFader {
            get {
                return ResourceManager.GetString("AutoEQAdjMainFader", resourceCulture);
            }
        }
        
        internal static string AutoEQAdjRTADataOffset {
            get {
                return ResourceManager.GetString("AutoEQAdjRTADataOffset", resourceCulture);
            }
        }
        
        internal static string AutoEQAdjSPL {
            get {
                return ResourceManager.GetString("AutoEQAdjSPL", resourceCulture);
            }
        }
        
        internal static string AutoEQAplifierHigh {
            get {
                return ResourceManager.GetString("AutoEQAplifierHigh", resourceCulture);
            }
        }
        
        internal static string AutoEQCanceled {
            get {
                return ResourceManager.GetString("AutoEQCanceled", resourceCulture);
            }
        }
        
        internal static string AutoEQComplete {
            get {
                return ResourceManager.GetString("AutoEQComplete", resourceCulture);
            }
        }
        
        internal static string AutoEQExit {
            get {
                return ResourceManager.GetString("AutoEQExit", resourceCulture);
            }
        }
        
        internal static string AutoEQFaderLevelPinkNoiseHigh {
            get {
                return ResourceManager.GetString("AutoEQFaderLevelPinkNoiseHigh", resourceCulture);
            }
        }
        
        internal static string AutoEQNoGainChange {
            get {
                return ResourceManager.GetString("AutoEQNoGainChange", resourceCulture);
            }
        }
        
        internal static string AutoEQNoiseLevelTooHigh {
            get {
                return ResourceManager.GetString("AutoEQNoiseLevelTooHigh", resourceCulture);
            }
        }
        
        internal static string AutoEQNoSoundPresent {
            get {
                return ResourceManager.GetString("AutoEQNoSoundPresent", resourceCulture);
            }
        }
        
        internal static string AutoEQSettingAuditoriumSPL {
            get {
                return ResourceManager.GetString("AutoEQSettingAuditoriumSPL", resourceCulture);
            }
        }
        
        internal static string AutoEQStart {
            get {
                return ResourceManager.GetString("AutoEQStart", resourceCulture);
            }
        }
        
        internal static string AutoEQWarning {
            get {
                return ResourceManager.GetString("AutoEQWarning", resourceCulture);
            }
        }
        
        internal static string BackingUpToSDCard {
            get {
                return ResourceManager.GetString("BackingUpToSDCard", resourceCulture);
            }
        }
        
        internal static string BackSurroundSource {
            get {
                return ResourceManager.GetString("BackSurroundSource", resourceCulture);
            }
        }
        
        internal static string BackupOperationFailed {
            get {
                return ResourceManager.GetString("BackupOperationFailed", resourceCulture);
            }
        }
        
        internal static string BackupOperationFailedFormat {
            get {
                return ResourceManager.GetString("BackupOperationFailedFormat", resourceCulture);
            }
        }
        
        internal static string BackupOperationFailedNoCard {
            get {
                return ResourceManager.GetString("BackupOperationFailedNoCard", resourceCulture);
            }
        }
        
        internal static string BackupOperationFailedTimeout {
            get {
                return ResourceManager.GetString("BackupOperationFailedTimeout", resourceCulture);
            }
        }
        
        internal static string BackupOperationFailedWriteProtected {
            get {
                return ResourceManager.GetString("BackupOperationFailedWriteProtected", resourceCulture);
            }
        }
        
        internal static string BackupOperationSuccess {
            get {
                return ResourceManager.GetString("BackupOperationSuccess", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap cancel {
            get {
                object obj = ResourceManager.GetObject("cancel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string ChannelConfiguration {
            get {
                return ResourceManager.GetString("ChannelConfiguration", resourceCulture);
            }
        }
        
        internal static string CommandNotRecognized {
            get {
                return ResourceManager.GetString("CommandNotRecognized", resourceCulture);
            }
        }
        
        internal static string CommandResponseTimeout {
            get {
                return ResourceManager.GetString("CommandResponseTimeout", resourceCulture);
            }
        }
        
        internal static string ConfigParameterError {
            get {
                return ResourceManager.GetString("ConfigParameterError", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon connect {
            get {
                object obj = ResourceManager.GetObject("connect", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ConnectingNetworkDevice {
            get {
                return ResourceManager.GetString("ConnectingNetworkDevice", resourceCulture);
            }
        }
        
        internal static string ConnectingSerialDevice {
            get {
                return ResourceManager.GetString("ConnectingSerialDevice", resourceCulture);
            }
        }
        
        internal static string ConnectingUsbDevice {
            get {
                return ResourceManager.GetString("ConnectingUsbDevice", resourceCulture);
            }
        }
        
        internal static string ConnectNetDeviceException {
            get {
                return ResourceManager.GetString("ConnectNetDeviceException", resourceCulture);
            }
        }
        
        internal static string ConnectNetDeviceFailed {
            get {
                return ResourceManager.GetString("ConnectNetDeviceFailed", resourceCulture);
            }
        }
        
        internal static string ConnectNetDeviceSuccess {
            get {
                return ResourceManager.GetString("ConnectNetDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string ConnectSerialDeviceFailed {
            get {
                return ResourceManager.GetString("ConnectSerialDeviceFailed", resourceCulture);
            }
        }
        
        internal static string ConnectSerialDeviceSuccess {
            get {
                return ResourceManager.GetString("ConnectSerialDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string ConnectUsbDeviceFailed {
            get {
                return ResourceManager.GetString("ConnectUsbDeviceFailed", resourceCulture);
            }
        }
        
        internal static string ConnectUsbDeviceSuccess {
            get {
                return ResourceManager.GetString("ConnectUsbDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string CrossoverType {
            get {
                return ResourceManager.GetString("CrossoverType", resourceCulture);
            }
        }
        
        internal static string DefaultSkinName {
            get {
                return ResourceManager.GetString("DefaultSkinName", resourceCulture);
            }
        }
        
        internal static string DI80Installed {
            get {
                return ResourceManager.GetString("DI80Installed", resourceCulture);
            }
        }
        
        internal static string DI84AAC {
            get {
                return ResourceManager.GetString("DI84AAC", resourceCulture);
            }
        }
        
        internal static string DI84AC3 {
            get {
                return ResourceManager.GetString("DI84AC3", resourceCulture);
            }
        }
        
        internal static string DI84DTS {
            get {
                return ResourceManager.GetString("DI84DTS", resourceCulture);
            }
        }
        
        internal static string DI84Installed {
            get {
                return ResourceManager.GetString("DI84Installed", resourceCulture);
            }
        }
        
        internal static string DI84PCM {
            get {
                return ResourceManager.GetString("DI84PCM", resourceCulture);
            }
        }
        
        internal static string DI84WaitingForData {
            get {
                return ResourceManager.GetString("DI84WaitingForData", resourceCulture);
            }
        }
        
        internal static string DigFormat1 {
            get {
                return ResourceManager.GetString("DigFormat1", resourceCulture);
            }
        }
        
        internal static string DigFormat2 {
            get {
                return ResourceManager.GetString("DigFormat2", resourceCulture);
            }
        }
        
        internal static string DigFormat3 {
            get {
                return ResourceManager.GetString("DigFormat3", resourceCulture);
            }
        }
        
        internal static string DigFormat4 {
            get {
                return ResourceManager.GetString("DigFormat4", resourceCulture);
            }
        }
        
        internal static string DisconnectNetDeviceSuccess {
            get {
                return ResourceManager.GetString("DisconnectNetDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string DisconnectSerialDeviceSuccess {
            get {
                return ResourceManager.GetString("DisconnectSerialDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string DisconnectUsbDeviceSuccess {
            get {
                return ResourceManager.GetString("DisconnectUsbDeviceSuccess", resourceCulture);
            }
        }
        
        internal static string DnsAddressNotValid {
            get {
                return ResourceManager.GetString("DnsAddressNotValid", resourceCulture);
            }
        }
        
        internal static string Downlaod_Log_Cancel {
            get {
                return ResourceManager.GetString("Downlaod_Log_Cancel", resourceCulture);
            }
        }
        
        internal static string Download_Msg_LogEmpty {
            get {
                return ResourceManager.GetString("Download_Msg_LogEmpty", resourceCulture);
            }
        }
        
        internal static string Download_Msg_RecordCount {
            get {
                return ResourceManager.GetString("Download_Msg_RecordCount", resourceCulture);
            }
        }
        
        internal static string DownloadErrorMsg {
            get {
                return ResourceManager.GetString("DownloadErrorMsg", resourceCulture);
            }
        }
        
        internal static string DownloadMsg_Download_In_Process {
            get {
                return ResourceManager.GetString("DownloadMsg_Download_In_Process", resourceCulture);
            }
        }
        
        internal static string DownloadMsg_DownloadCancel {
            get {
                return ResourceManager.GetString("DownloadMsg_DownloadCancel", resourceCulture);
            }
        }
        
        internal static string DownloadMsg_DownloadComplete {
            get {
                return ResourceManager.GetString("DownloadMsg_DownloadComplete", resourceCulture);
            }
        }
        
        internal static string DownloadMsg_DownloadingFile {
            get {
                return ResourceManager.GetString("DownloadMsg_DownloadingFile", resourceCulture);
            }
        }
        
        internal static string DownloadMsg_HexFileRead {
            get {
                return ResourceManager.GetString("DownloadMsg_HexFileRead", resourceCulture);
            }
        }
        
        internal static string ErrorMsg_CouldNotSave {
            get {
                return ResourceManager.GetString("ErrorMsg_CouldNotSave", resourceCulture);
            }
        }
        
        internal static string ErrorMsg_SavedSettingsErased {
            get {
                return ResourceManager.GetString("ErrorMsg_SavedSettingsErased", resourceCulture);
            }
        }
        
        internal static string ErrorTitle_CouldNotSave {
            get {
                return ResourceManager.GetString("ErrorTitle_CouldNotSave", resourceCulture);
            }
        }
        
        internal static string ErrorTitle_SavedSettingsErased {
            get {
                return ResourceManager.GetString("ErrorTitle_SavedSettingsErased", resourceCulture);
            }
        }
        
        internal static string FileCreationError {
            get {
                return ResourceManager.GetString("FileCreationError", resourceCulture);
            }
        }
        
        internal static string FileOpenError {
            get {
                return ResourceManager.GetString("FileOpenError", resourceCulture);
            }
        }
        
        internal static string FileOpenFail {
            get {
                return ResourceManager.GetString("FileOpenFail", resourceCulture);
            }
        }
        
        internal static string FileParserError {
            get {
                return ResourceManager.GetString("FileParserError", resourceCulture);
            }
        }
        
        internal static string FilterType {
            get {
                return ResourceManager.GetString("FilterType", resourceCulture);
            }
        }
        
        internal static string FirstAvailableDevice {
            get {
                return ResourceManager.GetString("FirstAvailableDevice", resourceCulture);
            }
        }
        
        internal static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        internal static string FormatBypassSourceMismatch {
            get {
                return ResourceManager.GetString("FormatBypassSourceMismatch", resourceCulture);
            }
        }
        
        internal static string FormatMainAudioSourceMismatch {
            get {
                return ResourceManager.GetString("FormatMainAudioSourceMismatch", resourceCulture);
            }
        }
        
        internal static string GatewayAddressNotValid {
            get {
                return ResourceManager.GetString("GatewayAddressNotValid", resourceCulture);
            }
        }
        
        internal static string GeneratorOnChannels {
            get {
                return ResourceManager.GetString("GeneratorOnChannels", resourceCulture);
            }
        }
        
        internal static string HiVnSource {
            get {
                return ResourceManager.GetString("HiVnSource", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon icchip {
            get {
                object obj = ResourceManager.GetObject("icchip", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string InputChannelPairs {
            get {
                return ResourceManager.GetString("InputChannelPairs", resourceCulture);
            }
        }
        
        internal static string InputFormat {
            get {
                return ResourceManager.GetString("InputFormat", resourceCulture);
            }
        }
        
        internal static string IPAddressNotValid {
            get {
                return ResourceManager.GetString("IPAddressNotValid", resourceCulture);
            }
        }
        
        internal static string LcRcSource {
            get {
                return ResourceManager.GetString("LcRcSource", resourceCulture);
            }
        }
        
        internal static string MalformedDeviceResponse {
            get {
                return ResourceManager.GetString("MalformedDeviceResponse", resourceCulture);
            }
        }
        
        internal static string MicChannels {
            get {
                return ResourceManager.GetString("MicChannels", resourceCulture);
            }
        }
        
        internal static string NoConfiguredNetDevice {
            get {
                return ResourceManager.GetString("NoConfiguredNetDevice", resourceCulture);
            }
        }
        
        internal static string NoConfiguredSerialDevice {
            get {
                return ResourceManager.GetString("NoConfiguredSerialDevice", resourceCulture);
            }
        }
        
        internal static string NoConfiguredUsbDevice {
            get {
                return ResourceManager.GetString("NoConfiguredUsbDevice", resourceCulture);
            }
        }
        
        internal static string NoConnection {
            get {
                return ResourceManager.GetString("NoConnection", resourceCulture);
            }
        }
        
        internal static string NotPresent {
            get {
                return ResourceManager.GetString("NotPresent", resourceCulture);
            }
        }
        
        internal static string OperationAlreadyInProgress {
            get {
                return ResourceManager.GetString("OperationAlreadyInProgress", resourceCulture);
            }
        }
        
        internal static string OverviewGroupName {
            get {
                return ResourceManager.GetString("OverviewGroupName", resourceCulture);
            }
        }
        
        internal static string ParseResultFailed {
            get {
                return ResourceManager.GetString("ParseResultFailed", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap pngConnecting {
            get {
                object obj = ResourceManager.GetObject("pngConnecting", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string Present {
            get {
                return ResourceManager.GetString("Present", resourceCulture);
            }
        }
        
        internal static string PromptLibraryFileTypeError {
            get {
                return ResourceManager.GetString("PromptLibraryFileTypeError", resourceCulture);
            }
        }
        
        internal static string QueryingUnitParameters {
            get {
                return ResourceManager.GetString("QueryingUnitParameters", resourceCulture);
            }
        }
        
        internal static string QueryingUnitSuccess {
            get {
                return ResourceManager.GetString("QueryingUnitSuccess", resourceCulture);
            }
        }
        
        internal static string ReadFailed {
            get {
                return ResourceManager.GetString("ReadFailed", resourceCulture);
            }
        }
        
        internal static string ReadFailedMsg {
            get {
                return ResourceManager.GetString("ReadFailedMsg", resourceCulture);
            }
        }
        
        internal static string ReadFailedNetDevice {
            get {
                return ResourceManager.GetString("ReadFailedNetDevice", resourceCulture);
            }
        }
        
        internal static string ReadFailedNetDeviceNoConnect {
            get {
                return ResourceManager.GetString("ReadFailedNetDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string ReadFailedNetDeviceNoResponse {
            get {
                return ResourceManager.GetString("ReadFailedNetDeviceNoResponse", resourceCulture);
            }
        }
        
        internal static string ReadFailedSerialDevice {
            get {
                return ResourceManager.GetString("ReadFailedSerialDevice", resourceCulture);
            }
        }
        
        internal static string ReadFailedSerialDeviceNoConnect {
            get {
                return ResourceManager.GetString("ReadFailedSerialDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string ReadFailedSerialDeviceNoResponse {
            get {
                return ResourceManager.GetString("ReadFailedSerialDeviceNoResponse", resourceCulture);
            }
        }
        
        internal static string ReadFailedUsbDevice {
            get {
                return ResourceManager.GetString("ReadFailedUsbDevice", resourceCulture);
            }
        }
        
        internal static string ReadFailedUsbDeviceNoConnect {
            get {
                return ResourceManager.GetString("ReadFailedUsbDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string ReadFailedUsbDeviceNoResponse {
            get {
                return ResourceManager.GetString("ReadFailedUsbDeviceNoResponse", resourceCulture);
            }
        }
        
        internal static string ReadSuccess {
            get {
                return ResourceManager.GetString("ReadSuccess", resourceCulture);
            }
        }
        
        internal static string ReceivingChannelParams {
            get {
                return ResourceManager.GetString("ReceivingChannelParams", resourceCulture);
            }
        }
        
        internal static string ReceivingCrossoverParams {
            get {
                return ResourceManager.GetString("ReceivingCrossoverParams", resourceCulture);
            }
        }
        
        internal static string ReceivingEQParams {
            get {
                return ResourceManager.GetString("ReceivingEQParams", resourceCulture);
            }
        }
        
        internal static string ReceivingFormatParams {
            get {
                return ResourceManager.GetString("ReceivingFormatParams", resourceCulture);
            }
        }
        
        internal static string ReceivingProfileParams {
            get {
                return ResourceManager.GetString("ReceivingProfileParams", resourceCulture);
            }
        }
        
        internal static string ReceivingSystemControlParams {
            get {
                return ResourceManager.GetString("ReceivingSystemControlParams", resourceCulture);
            }
        }
        
        internal static string ReceivingSystemParameters {
            get {
                return ResourceManager.GetString("ReceivingSystemParameters", resourceCulture);
            }
        }
        
        internal static string ResponseCurveFile {
            get {
                return ResourceManager.GetString("ResponseCurveFile", resourceCulture);
            }
        }
        
        internal static string ResponseTime {
            get {
                return ResourceManager.GetString("ResponseTime", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlash {
            get {
                return ResourceManager.GetString("SavingParametersToFlash", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlashandSD {
            get {
                return ResourceManager.GetString("SavingParametersToFlashandSD", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlashandSDFailed {
            get {
                return ResourceManager.GetString("SavingParametersToFlashandSDFailed", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlashandSDSuccess {
            get {
                return ResourceManager.GetString("SavingParametersToFlashandSDSuccess", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlashFailed {
            get {
                return ResourceManager.GetString("SavingParametersToFlashFailed", resourceCulture);
            }
        }
        
        internal static string SavingParametersToFlashSuccess {
            get {
                return ResourceManager.GetString("SavingParametersToFlashSuccess", resourceCulture);
            }
        }
        
        internal static string SendDownloadOperationFailed {
            get {
                return ResourceManager.GetString("SendDownloadOperationFailed", resourceCulture);
            }
        }
        
        internal static string SendingChannelParams {
            get {
                return ResourceManager.GetString("SendingChannelParams", resourceCulture);
            }
        }
        
        internal static string SendingCrossoverParams {
            get {
                return ResourceManager.GetString("SendingCrossoverParams", resourceCulture);
            }
        }
        
        internal static string SendingEQParams {
            get {
                return ResourceManager.GetString("SendingEQParams", resourceCulture);
            }
        }
        
        internal static string SendingFormatParams {
            get {
                return ResourceManager.GetString("SendingFormatParams", resourceCulture);
            }
        }
        
        internal static string SendingProfileParams {
            get {
                return ResourceManager.GetString("SendingProfileParams", resourceCulture);
            }
        }
        
        internal static string SendingSystemParameters {
            get {
                return ResourceManager.GetString("SendingSystemParameters", resourceCulture);
            }
        }
        
        internal static string SendingUnitParameters {
            get {
                return ResourceManager.GetString("SendingUnitParameters", resourceCulture);
            }
        }
        
        internal static string SendingUnitSuccess {
            get {
                return ResourceManager.GetString("SendingUnitSuccess", resourceCulture);
            }
        }
        
        internal static string SendLogDownloadOperationFailed {
            get {
                return ResourceManager.GetString("SendLogDownloadOperationFailed", resourceCulture);
            }
        }
        
        internal static string SleepExit {
            get {
                return ResourceManager.GetString("SleepExit", resourceCulture);
            }
        }
        
        internal static string SleepStatusMsg {
            get {
                return ResourceManager.GetString("SleepStatusMsg", resourceCulture);
            }
        }
        
        internal static string SpeakerLibraryBandError {
            get {
                return ResourceManager.GetString("SpeakerLibraryBandError", resourceCulture);
            }
        }
        
        internal static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
            }
        }
        
        internal static string SubnetMaskNotValid {
            get {
                return ResourceManager.GetString("SubnetMaskNotValid", resourceCulture);
            }
        }
        
        internal static string UnitConfiguration {
            get {
                return ResourceManager.GetString("UnitConfiguration", resourceCulture);
            }
        }
        
        internal static string UnitLogFileTitle {
            get {
                return ResourceManager.GetString("UnitLogFileTitle", resourceCulture);
            }
        }
        
        internal static string UnitLogHeading {
            get {
                return ResourceManager.GetString("UnitLogHeading", resourceCulture);
            }
        }
        
        internal static string UnitLogInfo {
            get {
                return ResourceManager.GetString("UnitLogInfo", resourceCulture);
            }
        }
        
        internal static string UnitLogInfoHeading {
            get {
                return ResourceManager.GetString("UnitLogInfoHeading", resourceCulture);
            }
        }
        
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        internal static string UnknownResult {
            get {
                return ResourceManager.GetString("UnknownResult", resourceCulture);
            }
        }
        
        internal static string UsbDeviceError {
            get {
                return ResourceManager.GetString("UsbDeviceError", resourceCulture);
            }
        }
        
        internal static string UsbPort {
            get {
                return ResourceManager.GetString("UsbPort", resourceCulture);
            }
        }
        
        internal static string UserCancelledOperation {
            get {
                return ResourceManager.GetString("UserCancelledOperation", resourceCulture);
            }
        }
        
        internal static string UserFormat1 {
            get {
                return ResourceManager.GetString("UserFormat1", resourceCulture);
            }
        }
        
        internal static string UserFormat2 {
            get {
                return ResourceManager.GetString("UserFormat2", resourceCulture);
            }
        }
        
        internal static string VerifyParameterCountMismatch {
            get {
                return ResourceManager.GetString("VerifyParameterCountMismatch", resourceCulture);
            }
        }
        
        internal static string VerifyParameterMismatch {
            get {
                return ResourceManager.GetString("VerifyParameterMismatch", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string WinUsbGUID {
            get {
                return ResourceManager.GetString("WinUsbGUID", resourceCulture);
            }
        }
        
        internal static string WriteFailedNetDevice {
            get {
                return ResourceManager.GetString("WriteFailedNetDevice", resourceCulture);
            }
        }
        
        internal static string WriteFailedNetDeviceNoConnect {
            get {
                return ResourceManager.GetString("WriteFailedNetDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string WriteFailedSerialDevice {
            get {
                return ResourceManager.GetString("WriteFailedSerialDevice", resourceCulture);
            }
        }
        
        internal static string WriteFailedSerialDeviceNoConnect {
            get {
                return ResourceManager.GetString("WriteFailedSerialDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string WriteFailedUsbDevice {
            get {
                return ResourceManager.GetString("WriteFailedUsbDevice", resourceCulture);
            }
        }
        
        internal static string WriteFailedUsbDeviceNoConnect {
            get {
                return ResourceManager.GetString("WriteFailedUsbDeviceNoConnect", resourceCulture);
            }
        }
        
        internal static string XSP100DefaultFileName {
            get {
                return ResourceManager.GetString("XSP100DefaultFileName", resourceCulture);
            }
        }
    }
}
