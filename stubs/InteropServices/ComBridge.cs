// Stand-in for the phone's COM bridge (Microsoft.Phone.InteropServices.dll). There is no COM
// here: ZuneLib's class is compiled into the app (stubs/ZuneLib), so registering its DLL has
// nothing left to do.
using System;

namespace Microsoft.Phone.InteropServices
{
    public static class ComBridge
    {
        internal static void RegisterComDll(string componentDllName, Guid clsid)
        {
        }
    }
}
