/*
 * Enum values shared by notifications and mediator calls. Each value is an implicit ordinal
 * starting at 0, so inserting a member renumbers the ones after it.
 */
namespace ILVSLib
{
    public enum NotificationClientClass
    {
        Mechanical,
        ncMeasurementServer
    }

    /// <summary>
    /// Action ids passed to IProjectDomainExt.MdtrExec and on to MediatorBase.Exec.
    /// Program.BuildModel sends BuildIfcModel.
    /// </summary>
    public enum ProjMdtrActions
    {
        MeasurementsIfcTree,
        WBSMeasurementsIfcTree,
        IfcModel,
        IfcModelMsrmnts,
        BuildIfcModel,
        ClearIfcModel,
        CreateProjectModuleIfc,
        CopyIfcMsrmnts,
        GetVisibleElements,
        GetElmntsFilter
    }

    public enum MeasurementNotificationCode
    {
        Change
    }

    public enum ProjectViewNotificationCode
    {
        SendStatus,
        Refresh
    }

    public enum ProjectDomainNotificationCode
    {
        Refresh
    }

    public enum IfcMsrmntNotificationCode
    {
        imncIfcTypeUpdated
    }
}
