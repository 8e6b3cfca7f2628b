using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// The Auto-EQ settings file. AutoEQ's constructor needs an auditorium, which needs WPF, so the
    /// object is made without it and given the band list and file name that constructor sets.
    /// </summary>
    public class AutoEQTests
    {
        private static object Field(AutoEQ autoEq, string name)
        {
            return typeof(AutoEQ).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(autoEq);
        }

        [Fact]
        public void SettingsWithoutANormalizeWindowGetOneThatSlides()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "[Normalize]\r\nStageSPL = 80\r\nSamples = 3\r\n");
            AutoEQ autoEq = (AutoEQ)FormatterServices.GetUninitializedObject(typeof(AutoEQ));
            typeof(AutoEQ).GetField("_ParamfileName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(autoEq, path);
            typeof(AutoEQ).GetMethod("CreateNormalizeDataList", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(autoEq, null);

            typeof(AutoEQ).GetMethod("AutoEQParamReadFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(autoEq, null);

            Assert.True((double)Field(autoEq, "_normMaxLimit") > (double)Field(autoEq, "_normMinLimit"));
            File.Delete(path);
        }
    }
}
