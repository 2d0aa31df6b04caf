// Stand-in for the remote object that the device data process publishes:
// it answers from files in a devices folder instead of asking a device.
using System;
using System.IO;

namespace Com.HP.App.HPAppTools
{
    public class ExternalApplicationData : MarshalByRefObject
    {
        public static string DevicesFolder;

        public string DataType { get; set; }
        public string DeviceReference { get; set; }
        public string Data { get; set; }
        public string LastError { get; set; }

        /// <summary>
        /// Reads the file DevicesFolder/DeviceReference/DataType as the device's answer.
        /// </summary>
        public void GetRequestedData()
        {
            string path = Path.Combine(DevicesFolder, DeviceReference, DataType);
            if (File.Exists(path))
            {
                Data = File.ReadAllText(path);
                LastError = "";
            }
            else
            {
                Data = "";
                LastError = "No " + DataType + " data for device " + DeviceReference;
            }
        }
    }
}
