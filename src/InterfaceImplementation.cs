using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using Com.HP.App.HPAppTools;

namespace Com.HP.App.ExternalAppDataProxy
{
    /// <summary>
    /// Fixed GUID gives COM clients a stable class identity for this implementation.
    /// </summary>
    [Guid("DCC2D3A5-687C-4912-975A-934A6788D928")]
    public class InterfaceImplementation : IManagedInterface
    {
        /// <summary>
        /// This method calls data from the device GM through the Toolbelt to EWSFire
        /// and waits for a response from another remote proccess. When the data is 
        /// received it passes it back to the original caller.
        /// </summary>
        /// <param name="deviceRef">Device serial number</param>
        /// <param name="dataType">The type of data that that is being requested</param>
        /// <param name="_error">Any Error that may have occurred</param>
        /// <returns>The Data is Return from the Remote Process</returns>
        public string GetApplicationData(string deviceRef, string dataType, out string _error)
        {
            ExternalApplicationData externalApplicationData = null;

            Console.WriteLine("Passed in deviceRef " + deviceRef);
            Console.WriteLine("Passed in dataType " + dataType);
            _error = "";
            // Returned unchanged when the remote call throws or no proxy is obtained, so callers
            // can tell that no data arrived.
            string resultData = "BLANK";
            Console.WriteLine("Entering GetApplicationData");

            try
            {
                Console.WriteLine("Registered Channels");
                // Registering a second channel under an already registered name throws, so
                // repeated calls in one process reuse the existing ToolboxFXPipe channel.
                Boolean alreadyExists = false;

                foreach (var channel in ChannelServices.RegisteredChannels)
                {
                    Console.WriteLine(channel.ChannelName);
                    if (channel.ChannelName.Equals("ToolboxFXPipe"))
                    {
                        alreadyExists = true;
                    }
                }


                if (alreadyExists == false)
                {
                    BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Low;
                    BinaryClientFormatterSinkProvider clientProvider = new BinaryClientFormatterSinkProvider();
                    Hashtable properties = new Hashtable();
                    properties["name"] = "ToolboxFXPipe";
                    SIDProcessor sid = new SIDProcessor();
                    String world = sid.NameOfWorldSid();
                    // The group name comes from the world SID lookup and is null if that lookup
                    // fails.
                    properties["authorizedGroup"] = world;

                    IpcChannel ipcChannel = new IpcChannel(properties, clientProvider, serverProvider);
                    // Always true here because IpcChannel implements ISecurableChannel.
                    ChannelServices.RegisterChannel(ipcChannel, (object) ipcChannel is ISecurableChannel);
                }
                // GetObject only builds a proxy without contacting the server, so an unreachable
                // pipe surfaces as an exception on the first member access below.
                externalApplicationData = (ExternalApplicationData) Activator.GetObject(typeof (ExternalApplicationData), "ipc://KPipe/ExternalApplicationPipe");


                if (externalApplicationData != null)
                {
                    externalApplicationData.DataType = dataType;
                    externalApplicationData.DeviceReference = deviceRef;
                    // Data and LastError are read from the proxy after the try block.
                    externalApplicationData.GetRequestedData();
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Exception = " + e);
                // Clearing the proxy means callers get BLANK and an empty error rather than values
                // read over a failed connection.
                externalApplicationData = null;
            }
            if (externalApplicationData != null)
            {
                _error = externalApplicationData.LastError;
                resultData = externalApplicationData.Data;
            }
            // Runs on every path, including failures, after the results have been copied into
            // locals.
            RefreshMemory();
            return resultData;
        }
        


        /// <summary>
        /// Reduces the amount of working memory a process is allowed to maintain.
        /// </summary>
        public static void RefreshMemory()
        {
            const int MINUS_ONE = -1;
            // Passing -1 for both sizes asks Windows to trim the working set as far as it can
            // rather than setting limits.
            int minimumWorkingSetSize = MINUS_ONE;
            int maximumWorkingSetSize = MINUS_ONE;
            try
            {
                PlatformID platform = System.Environment.OSVersion.Platform;
                // SetProcessWorkingSetSize exists only on NT-based Windows.
                if (PlatformID.Win32NT == platform)
                {
                    // Set the working set to minus one is defined as minus one. So this call purges our process working memory.
                    // Let Win32 decide what the values should be for this process.
                    SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, (IntPtr) minimumWorkingSetSize, (IntPtr) maximumWorkingSetSize);
                }

            }
            catch (Exception e)
            {
                Console.WriteLine("FrameworkUIForm.RefreshMemory(): {0}", e.Message);
            }
        }

        [DllImport("kernel32.dll")]
        static extern int SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

    }
}
