/*
 * Exercises IniParser against temporary files, with each test building its own parser from a path
 * and sharing no state. The tests cover typed reads of sections and keys, a write then reread
 * through SaveSettings, the AutoEQ.ini copied beside the test assembly, and a path that does not
 * exist.
 */
using System.IO;
using JSD100MALib;
using Xunit;

namespace JSD100MA.Tests
{
    public class IniParserTests
    {
        [Fact]
        public void ReadsASpeakerFilesSectionsAndKeys()
        {
            string path = Path.GetTempFileName();
            // The input uses CR LF line ends and spaces around each equals sign.
            File.WriteAllText(path, "[Model]\r\nName = \r\nBands = 2\r\n\r\n[HP Filter]\r\nHPF = 220\r\nHPQ = 0.707\r\n");

            IniParser ini = new IniParser(path);

            Assert.Equal(2, ini.GetIntSetting("Model", "Bands"));
            Assert.Equal(0.707, ini.GetDoubleSetting("HP Filter", "HPQ"));
            Assert.Equal("", ini.GetSetting("Model", "Name"));
            // Neither the Low Band section nor its key exists, and GetIntSetting gives 0 instead
            // of throwing.
            Assert.Equal(0, ini.GetIntSetting("Low Band", "LPFreq"));
            File.Delete(path);
        }

        [Fact]
        public void SavedSettingIsReadBackAndTheRestIsKept()
        {
            string path = Path.GetTempFileName();
            // This file uses LF-only line ends, so both line-end styles are read.
            File.WriteAllText(path, "[Initialize]\nFader = 2\nEQSPL = 80\n");

            IniParser ini = new IniParser(path);
            ini.AddSetting("Initialize", "Fader", "4.5");
            // Response is a section the file did not have; after SaveSettings it reads back beside
            // the kept Initialize keys.
            ini.AddSetting("Response", "Band25", "0.0");
            ini.SaveSettings();

            IniParser reread = new IniParser(path);
            Assert.Equal(4.5, reread.GetDoubleSetting("Initialize", "Fader"));
            Assert.Equal(80, reread.GetIntSetting("Initialize", "EQSPL"));
            Assert.Equal("0.0", reread.GetSetting("Response", "Band25"));
            File.Delete(path);
        }

        [Fact]
        public void ShippedAutoEqSettingsAreCopiedWithANormalizeWindowAndBandRange()
        {
            // Without the file the Normalize window is 0..0 and its scan never ends.
            IniParser ini = new IniParser(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AutoEQ.ini"));

            // Only the width of the window is pinned at 6; its two ends may be any pair that far
            // apart.
            Assert.Equal(6, ini.GetDoubleSetting("Normalize", "Maximum") - ini.GetDoubleSetting("Normalize", "Minimum"));
            Assert.Equal(-6, ini.GetDoubleSetting("EQBandRange", "EQMinimumDB"));
        }

        [Fact]
        public void AMissingFileReadsAsZero()
        {
            // Reading from a file that does not exist gives 0, not an exception.
            IniParser ini = new IniParser(Path.Combine(Path.GetTempPath(), "no-such-speaker.ini"));

            Assert.Equal(0, ini.GetDoubleSetting("Initialize", "Settling"));
        }
    }
}
