/*
 * Tests the proxy from Com.HP.App.ExternalAppDataProxy. One test checks the account name of the
 * world SID. The other checks that GetApplicationData gives BLANK and no error while no remote
 * process runs, and that it then passes on data and error text from the HPAppTools stub, which
 * runs as a separate mono process over a temporary devices folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using Com.HP.App.ExternalAppDataProxy;
using Xunit;

namespace Tests
{
    public class ProxyTests
    {
        [Fact]
        public void NameOfWorldSidIsEveryone()
        {
            Assert.Equal("Everyone", new SIDProcessor().NameOfWorldSid());
        }

        [Fact]
        public void GetApplicationDataAnswersFromTheRemoteProcess()
        {
            IManagedInterface proxy = new InterfaceImplementation();
            string error;
            Assert.Equal("BLANK", proxy.GetApplicationData("CN1", "SupplyLevels", out error));
            Assert.Equal("", error);
            // The first call must have registered a channel named ToolboxFXPipe whose ChannelData
            // is null; GetChannel gives null for an unknown name, so the cast would then throw.
            Assert.Null(((IChannelReceiver) ChannelServices.GetChannel("ToolboxFXPipe")).ChannelData);

            // A random folder name keeps runs apart; the stub reads devices/CN1/SupplyLevels for
            // device CN1 and data type SupplyLevels.
            string devices = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(devices, "CN1"));
            File.WriteAllText(Path.Combine(devices, "CN1", "SupplyLevels"), "Black: 78%");
            File.WriteAllText(Path.Combine(devices, "CN1", "UsageCounts"), "Pages: 10");
            var start = new ProcessStartInfo("mono", "HPAppTools.exe \"" + devices + "\"")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process server = Process.Start(start))
            {
                try
                {
                    // Waits for the stub's one Listening line, so calls start only after its
                    // service is registered.
                    server.StandardOutput.ReadLine();
                    Assert.Equal("Black: 78%", proxy.GetApplicationData("CN1", "SupplyLevels", out error));
                    Assert.Equal("", error);
                    Assert.Equal("Pages: 10", proxy.GetApplicationData("CN1", "UsageCounts", out error));
                    Assert.Equal("", error);
                    // CN2 has no folder, so the stub gives empty data and its own error text.
                    Assert.Equal("", proxy.GetApplicationData("CN2", "SupplyLevels", out error));
                    Assert.Equal("No SupplyLevels data for device CN2", error);
                }
                finally
                {
                    // Runs even when an assertion fails; the recursive delete removes the whole
                    // temporary tree.
                    server.Kill();
                    Directory.Delete(devices, true);
                }
            }
        }
    }
}
