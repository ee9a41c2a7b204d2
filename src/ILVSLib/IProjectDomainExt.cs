/*
 * What the module sees of a project: its ids, data services and MdtrExec, through which mediator
 * actions are dispatched.
 */
using System;
using HostServices;

namespace ILVSLib
{
    public interface IProjectDomainExt
    {
        Guid ProjGID { get; }
        Guid MSRMNTOwnerGID { get; }
        bool EnableNotifications { get; }
        IHostServices Services { get; }
        object MdtrExec(ProjMdtrActions actionId, object prms, bool async = false);
    }
}
