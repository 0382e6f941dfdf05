// Stands in for the Redemption classes that RedemptionLoader can create and the project never uses: each carries only its class ID.
namespace Redemption
{
    using System.Runtime.InteropServices;

    [Guid("741BEEFD-AEC0-4AFF-84AF-4F61D15F5526")] public class SafeMailItem : IUnknown { }
    [Guid("4FD5C4D3-6C15-4EA0-9EB9-EEE8FC74A91B")] public class SafeContactItem : IUnknown { }
    [Guid("620D55B0-F2FB-464E-A278-B4308DB1DB2B")] public class SafeAppointmentItem : IUnknown { }
    [Guid("7A41359E-0407-470F-B3F7-7C6A0F7C449A")] public class SafeTaskItem : IUnknown { }
    [Guid("C5AA36A1-8BD1-47E0-90F8-47E7239C6EA1")] public class SafeJournalItem : IUnknown { }
    [Guid("FA2CBAFB-F7B1-4F41-9B7A-73329A6C1CB7")] public class SafeMeetingItem : IUnknown { }
    [Guid("11E2BC0C-5D4F-4E0C-B438-501FFE05A382")] public class SafePostItem : IUnknown { }
    [Guid("D46BA7B2-899F-4F60-85C7-4DF5713F6F18")] public class SafeReportItem : IUnknown { }
    [Guid("7ED1E9B1-CB57-4FA0-84E8-FAE653FE8E6B")] public class SafeCurrentUser : IUnknown { }
    [Guid("7C4A630A-DE98-4E3E-8093-E8F5E159BB72")] public class SafeDistList : IUnknown { }
    [Guid("37587889-FC28-4507-B6D3-8557305F7511")] public class AddressLists : IUnknown { }
    [Guid("ED323630-B4FD-4628-BC6A-D4CC44AE3F00")] public class SafeInspector : IUnknown { }
}

/// <summary>
/// Global, not in Redemption: RedemptionLoader (namespace Redemption) still finds it, while
/// AddinModule, which imports both Redemption and Outlook, gets Outlook's MAPIFolder unambiguously.
/// </summary>
[System.Runtime.InteropServices.Guid("03C4C5F4-1893-444C-B8D8-002F0034DA92")]
public class MAPIFolder : Redemption.IUnknown { }
