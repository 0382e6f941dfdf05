namespace Redemption
{
    using System;
    using System.Runtime.InteropServices;

    public static partial class RedemptionLoader
    {
        // Redemption.dll Location.
        public static readonly string DllLocation64Bit;
        public static readonly string DllLocation32Bit;
        /// <summary>
        /// Each Create method passes one Redemption class ID to NewRedemptionObject and casts the
        /// result. An unknown ID makes DllGetClassObject fail and throw, and an object lacking the
        /// interface makes the cast throw.
        /// </summary>
        public static RDOSession CreateRDOSession()
        {
            return (RDOSession) NewRedemptionObject(new Guid("29AB7A12-B531-450E-8F7A-EA94C2F3C05F"));
        }
        public static SafeMailItem CreateSafeMailItem()
        {
            return (SafeMailItem) NewRedemptionObject(new Guid("741BEEFD-AEC0-4AFF-84AF-4F61D15F5526"));
        }
        public static SafeContactItem CreateSafeContactItem()
        {
            return (SafeContactItem) NewRedemptionObject(new Guid("4FD5C4D3-6C15-4EA0-9EB9-EEE8FC74A91B"));
        }
        public static SafeAppointmentItem CreateSafeAppointmentItem()
        {
            return (SafeAppointmentItem) NewRedemptionObject(new Guid("620D55B0-F2FB-464E-A278-B4308DB1DB2B"));
        }
        public static SafeTaskItem CreateSafeTaskItem()
        {
            return (SafeTaskItem) NewRedemptionObject(new Guid("7A41359E-0407-470F-B3F7-7C6A0F7C449A"));
        }
        public static SafeJournalItem CreateSafeJournalItem()
        {
            return (SafeJournalItem) NewRedemptionObject(new Guid("C5AA36A1-8BD1-47E0-90F8-47E7239C6EA1"));
        }
        public static SafeMeetingItem CreateSafeMeetingItem()
        {
            return (SafeMeetingItem) NewRedemptionObject(new Guid("FA2CBAFB-F7B1-4F41-9B7A-73329A6C1CB7"));
        }
        public static SafePostItem CreateSafePostItem()
        {
            return (SafePostItem) NewRedemptionObject(new Guid("11E2BC0C-5D4F-4E0C-B438-501FFE05A382"));
        }
        public static SafeReportItem CreateSafeReportItem()
        {
            return (SafeReportItem) NewRedemptionObject(new Guid("D46BA7B2-899F-4F60-85C7-4DF5713F6F18"));
        }
        public static MAPIFolder CreateMAPIFolder()
        {
            return (MAPIFolder) NewRedemptionObject(new Guid("03C4C5F4-1893-444C-B8D8-002F0034DA92"));
        }
        public static SafeCurrentUser CreateSafeCurrentUser()
        {
            return (SafeCurrentUser) NewRedemptionObject(new Guid("7ED1E9B1-CB57-4FA0-84E8-FAE653FE8E6B"));
        }
        public static SafeDistList CreateSafeDistList()
        {
            return (SafeDistList) NewRedemptionObject(new Guid("7C4A630A-DE98-4E3E-8093-E8F5E159BB72"));
        }
        public static AddressLists CreateAddressLists()
        {
            return (AddressLists) NewRedemptionObject(new Guid("37587889-FC28-4507-B6D3-8557305F7511"));
        }
        public static MAPITable CreateMAPITable()
        {
            return (MAPITable) NewRedemptionObject(new Guid("A6931B16-90FA-4D69-A49F-3ABFA2C04060"));
        }
        public static MAPIUtils CreateMAPIUtils()
        {
            return (MAPIUtils) NewRedemptionObject(new Guid("4A5E947E-C407-4DCC-A0B5-5658E457153B"));
        }
        public static SafeInspector CreateSafeInspector(){
            return (SafeInspector) NewRedemptionObject(new Guid("ED323630-B4FD-4628-BC6A-D4CC44AE3F00"));
        }
            
        // Following part is my re-implementation of CoCreateObject - that one will load the same instance of dll for the
        // same process regardless of its platform - while CreateObject is good when only one isntance of Outlook is loaded
        // in the process - we can have two (ulgy) instances of Outlook in the one (this) process - 32 and 64 bit one - and
        // that's why I have to provide a manual instantiation routine for COM object factory
        private delegate int DllGetClassObject(
            ref Guid ClassId,
            ref Guid InterfaceId,
            [MarshalAs(UnmanagedType.Interface)] out object ppunk);

        private delegate int DllCanUnloadNow();
        /// <summary>
        /// Declared here so the factory returned by DllGetClassObject can be called through COM
        /// interop.
        /// </summary>
        [ComImport, Guid("00000001-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(false)]
        private interface IClassFactory
        {
      
            void CreateInstance([MarshalAs(UnmanagedType.Interface)] object pUnkOuter, ref Guid refiid, [MarshalAs(UnmanagedType.Interface)] out object ppunk);
            void LockServer(bool fLock);
        }
        /// <summary>
        /// These are passed by ref to native code, so they are static fields, not constants.
        /// </summary>
        private static Guid IID_IClassFactory = new Guid("00000001-0000-0000-C000-000000000046");
        private static Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        private static IntPtr _redemptionDllHandle = IntPtr.Zero;
        private static IntPtr _dllGetClassObjectPtr = IntPtr.Zero;
        private static DllGetClassObject _dllGetClassObject = null;
        private static readonly object _criticalSection = new object();
        /// <summary>
        /// The paths are fixed once, relative to the assembly folder. Both builds must sit in a
        /// "Redemption" subfolder next to it.
        /// </summary>
        static RedemptionLoader()
        {
            String dllBasePath = caltevia.Common.Core.PathHelper.AssemblyPath;
            DllLocation64Bit = System.IO.Path.Combine(dllBasePath, @"Redemption\Redemption64.dll");
            DllLocation32Bit = System.IO.Path.Combine(dllBasePath, @"Redemption\Redemption.dll");
        }
        
        // Critical: we have to be thread-safe
        private static IUnknown NewRedemptionObject(Guid guid)
        {
            object comObject = null;
            // Without Win32 (Mono on Linux) the stand-in class with this class ID is created.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return (IUnknown)Activator.CreateInstance(Array.Find(typeof(IUnknown).Assembly.GetTypes(), t => t.GUID == guid));

            // The lock covers the one-time load and every instantiation, so no caller sees a
            // half-initialised delegate.
            lock (_criticalSection)
            {
                // Set up until the delegate exists, so a failed lookup is tried and reported again.
                if (_dllGetClassObject == null)
                {
                    // first let's load the specific dll for a passed string
                    String dllLocation;
                    // IntPtr.Size is 8 only in a 64-bit process. A process cannot load a dll of
                    // the other bitness, so the matching build is chosen.
                    if (IntPtr.Size == 8) // test if we are in 64-bit proces
                    {
                        dllLocation = DllLocation64Bit;
                    }
                    else
                    {
                        dllLocation = DllLocation32Bit;
                    }
                    // The handle is kept for the life of the process. Later calls skip loading and
                    // go straight to the class factory.
                    _redemptionDllHandle = Win32NativeMethods.LoadLibraryW(dllLocation);
                    if (System.IntPtr.Equals(_redemptionDllHandle, System.IntPtr.Zero))
                        throw new Exception(String.Format("Could not load '{0}'\n" +
                            "Make sure the dll exists.", dllLocation));
                    // and now let's retrieve a pointer to the DllGetClassObjectFunction
                    _dllGetClassObjectPtr =
                        Win32NativeMethods.GetProcAddress(_redemptionDllHandle, "DllGetClassObject");
                    if (System.IntPtr.Equals(_dllGetClassObjectPtr, System.IntPtr.Zero))
                        throw new Exception("Could not retrieve a pointer to the "
                            + "'DllGetClassObject' function exported by the dll");
                    // The export is called directly instead of going through COM registration. The
                    // class is created from the build loaded here, with no registry lookup.
                    _dllGetClassObject =
                        (DllGetClassObject)Marshal.GetDelegateForFunctionPointer(_dllGetClassObjectPtr, typeof(DllGetClassObject));
                }
                object classFactoryObject;
                // A non-zero HRESULT is reported as a plain Exception without the code.
                int res = _dllGetClassObject(ref guid, ref IID_IClassFactory, out classFactoryObject);
                if (res != 0)
                    throw new Exception("DllGetClassObject failed");

                IClassFactory factory = classFactoryObject as IClassFactory;
                // creating an actual instance

                factory.CreateInstance(null, ref IID_IUnknown, out comObject);
                // The class factory is no longer needed once the instance exists.
                Marshal.ReleaseComObject(classFactoryObject);
                Marshal.ReleaseComObject(factory);
            }

            return comObject as IUnknown;
        }
        private class Win32NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
            public static extern IntPtr GetProcAddress(IntPtr hModule,
                String lpProcName);
            [DllImport("kernel32.dll")]
            public static extern bool FreeLibrary(IntPtr hModule);
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr LoadLibraryW(String lpFileName);
        }
    }
}
