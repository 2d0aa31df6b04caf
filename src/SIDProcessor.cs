/*
 * Looks up the account name for the well-known Windows SID string S-1-1-0 through advapi32. The
 * string is converted to a native SID, copied into a managed byte array and passed to
 * LookupAccountSid. If the first call reports too-small buffers, it is retried once with larger
 * ones. The name is returned on success, and null on any other outcome.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Com.HP.App.ExternalAppDataProxy
{
    public class SIDProcessor
    {
        private const int NO_ERROR = 0;
        /// <summary>
        /// Win32 code for a buffer that is too small; only this code leads to the single retry.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        [DllImport("advapi32.dll", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern bool LookupAccountSid(
           string lpSystemName,
           [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
           StringBuilder lpName,
           ref uint cchName,
           StringBuilder ReferencedDomainName,
           ref uint cchReferencedDomainName,
           out SID_NAME_USE peUse);

        [DllImport("advapi32", SetLastError=true)]
        private static extern bool ConvertStringSidToSid(
            string StringSid,
            out IntPtr ptrSid);

        [DllImport("advapi32", CharSet=CharSet.Auto)]	
        private static extern Int32 GetLengthSid(
        	IntPtr pSID);
        
        /// <summary>
        /// The values count up from SidTypeUser = 1, so SidTypeGroup is 2 and SidTypeComputer is 9.
        /// </summary>
        private enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }
        
        public String NameOfWorldSid()
        {
            String result = null;
             StringBuilder domainName = new StringBuilder();
             // The sizes start at each builder's default capacity and are passed by ref, so a
             // failed lookup can write back the sizes it needs.
             uint domainSize = (uint)domainName.Capacity;
    
             StringBuilder worldName = new StringBuilder();
             uint worldNameSize = (uint)worldName.Capacity;
    
            SID_NAME_USE accountType;
            Debug.WriteLine("NameOfWorldSid " );
            
			IntPtr ptr;
			// The SID's length from GetLengthSid sizes the managed copy, so the native buffer is
			// released before the lookup.
			ConvertStringSidToSid("S-1-1-0", out ptr);
			int ln = GetLengthSid(ptr);
            byte[] worldSid = new byte[ln];
            Marshal.Copy(ptr, worldSid, 0, ln);
            Marshal.FreeHGlobal(ptr);
			
            
    
            int errorCode = NO_ERROR;
            if (!LookupAccountSid(null, worldSid, worldName, ref worldNameSize, domainName, ref domainSize, out accountType))
            {
                errorCode = Marshal.GetLastWin32Error();
                if (errorCode == ERROR_INSUFFICIENT_BUFFER)
                {
                    // Both builders grow to the reported sizes before the one retry. Any other
                    // error code is kept and gives a null result.
                    worldName.EnsureCapacity((int)worldNameSize);
                    domainName.EnsureCapacity((int)domainSize);

                    errorCode = NO_ERROR;
                    if (!LookupAccountSid(null, worldSid, worldName, ref worldNameSize, domainName, ref domainSize, out accountType))
                    {
                        errorCode = Marshal.GetLastWin32Error();
                    }
                }
            }
    
             if (errorCode == NO_ERROR)
             {
                 result = worldName.ToString();
                 Debug.WriteLine(worldName.ToString());
             }
    
             return result;            
        }
    }
}
