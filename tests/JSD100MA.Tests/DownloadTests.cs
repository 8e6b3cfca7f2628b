/*
 * Writes hex text to a temporary file, loads it into a Download and calls its private record
 * parser by reflection. The test expects no parse either for records that end in LF alone or for a
 * record that ends in a lone CR.
 */
using System.IO;
using System.Reflection;
using System.Text;
using JSD100MALib.Model;
using Xunit;

namespace JSD100MA.Tests
{
    /// <summary>
    /// Reading a firmware hex file record by record, as the USB firmware load does.
    /// </summary>
    public class DownloadTests
    {
        private static bool ParseFirstRecord(string hexFile)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, hexFile);
            Download download = new Download(null);
            download.Load(path);
            File.Delete(path);
            return (bool)typeof(Download).GetMethod("ParseHexFileData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(download, null);
        }

        [Fact]
        public void RecordsWithoutCrLfFailToParse()
        {
            StringBuilder lfOnly = new StringBuilder();
            for (int i = 0; i < 50; i++)
            {
                // Each line is a 16-byte data record at address 0000 in Intel HEX form, ended by
                // LF with no CR.
                lfOnly.Append(":10000000000102030405060708090A0B0C0D0E0F78\n");
            }

            Assert.False(ParseFirstRecord(lfOnly.ToString()));
            // A single end-of-file record ended by CR without LF also fails.
            Assert.False(ParseFirstRecord(":00000001FF\r"));
        }
    }
}
