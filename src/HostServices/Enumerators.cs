/*
 * Lists the table kinds the host loads and saves by name, and the use mode LoadData accepts.
 */
namespace HostServices
{
    public enum DataItem
    {
        HostData,
        Msrmnts,
        IfcModelVersions,
        MsrmntIfcModelVersions,
        DRAWINGSV,
        MSRMNTV,
        MsrmntsDrngWbs,
        MsrmntsIfcWbs
    }

    public enum ObjectUseMode
    {
        fmView,
        LockMod
    }
}
