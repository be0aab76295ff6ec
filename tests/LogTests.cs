/*
 * Checks that Log writes only when EnableLog under the machine key Software\OEM\Alririo
 * Collection\Log is "1", and that each call then appends one line with the bracketed, padded level
 * and a timestamp. The value found before the test is put back, or deleted if there was none.
 */
using System.IO;
using LogMgr;
using Microsoft.Win32;
using Xunit;

// MyList, GiftCard and GiftCardToast are singletons, and the log reads one registry value
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public void WriteLogAppendsTaggedLinesOnlyWhenEnabled()
        {
            // A random folder that does not exist yet, so the enabled writes must create it along
            // with the file.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\OEM\Alririo Collection\Log"))
            {
                object before = key.GetValue("EnableLog");
                try
                {
                    key.SetValue("EnableLog", "0");
                    new Log(file, false).WriteLog(LogLevel.ENUM_Error, "not written");
                    Assert.False(File.Exists(file));

                    key.SetValue("EnableLog", "1");
                    Log log = new Log(file, false);
                    log.WriteLog(LogLevel.ENUM_Warning, "first");
                    log.WriteLog(LogLevel.ENUM_Info, "second");
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal(2, lines.Length);
                    // The level name is padded to nine characters; the time may carry fractional
                    // seconds.
                    Assert.Matches(@"^\[Warning  \]\[\d\d/\d\d/\d{4},\d\d:\d\d:\d\d(\.\d+)?\] first$", lines[0]);
                    Assert.Matches(@"^\[Info     \]\[\d\d/\d\d/\d{4},\d\d:\d\d:\d\d(\.\d+)?\] second$", lines[1]);
                }
                finally
                {
                    if (before == null)
                    {
                        key.DeleteValue("EnableLog");
                    }
                    else
                    {
                        key.SetValue("EnableLog", before);
                    }
                }
            }
        }
    }
}
