using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// Trace logging to a file. The constructor starts a timer that reads JSDDataSource.Instance,
    /// which needs WPF, so the object is made without it.
    /// </summary>
    public class DiagnosticsTests
    {
        [Fact]
        public void StopLoggingKeepsWhatWasTraced()
        {
            Diagnostics diagnostics = (Diagnostics)FormatterServices.GetUninitializedObject(typeof(Diagnostics));
            string path = Path.GetTempFileName();

            Assert.True(diagnostics.StartLogging(path));
            Trace.WriteLine("first traced line");
            diagnostics.StopLogging();

            Assert.Contains("first traced line", File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
