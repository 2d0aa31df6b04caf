/*
 * Passes the first two command-line arguments, a device reference and a data type, to the proxy,
 * then prints the returned data and error text.
 */
using System;
using Com.HP.App.ExternalAppDataProxy;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: Example.exe <deviceRef> <dataType>
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            IManagedInterface proxy = new InterfaceImplementation();
            string error;
            // Needs at least two arguments; with fewer, indexing args throws
            // IndexOutOfRangeException before anything prints.
            string data = proxy.GetApplicationData(args[0], args[1], out error);
            Console.WriteLine("Data: " + data);
            Console.WriteLine("Error: " + error);
        }
    }
}
