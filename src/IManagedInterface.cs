/*
 * Interface, tagged with a GUID, that returns data for a device reference and data type and passes
 * back an error string.
 */
using System;
using System.Runtime.InteropServices;

namespace Com.HP.App.ExternalAppDataProxy
{
	[Guid("34504EFA-DB49-4f0f-BBD4-58238B0B9670")]
	public interface IManagedInterface
	{
		String GetApplicationData(String deviceRef, String dataType, out String error);
	}
}
