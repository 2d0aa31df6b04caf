// Stand-in for the process that publishes ExternalApplicationData at ipc://KPipe/ExternalApplicationPipe.
// Usage: HPAppTools.exe <devices folder>
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace Com.HP.App.HPAppTools
{
    public static class Server
    {
        public static void Main(string[] args)
        {
            ExternalApplicationData.DevicesFolder = args[0];
            ChannelServices.RegisterChannel(new IpcChannel("KPipe"), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(ExternalApplicationData), "ExternalApplicationPipe", WellKnownObjectMode.Singleton);
            Console.WriteLine("Listening at ipc://KPipe/ExternalApplicationPipe");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
