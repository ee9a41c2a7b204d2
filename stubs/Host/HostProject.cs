// Stand-in for the host application's project: the IProjectDomainExt that the host
// hands to the module, running the mediator's actions for it.
using System;
using HostServices;
using ILVSLib;
using exnMediatorLib;

namespace Host
{
    public class HostProject : IProjectDomainExt
    {
        readonly MediatorBase m_Mediator;

        public Guid ProjGID { get; } = Guid.NewGuid();
        public Guid MSRMNTOwnerGID { get; } = Guid.NewGuid();
        public bool EnableNotifications { get { return true; } }
        public IHostServices Services { get; private set; }

        public HostProject(IHostServices services, MediatorBase mediator)
        {
            Services = services;
            m_Mediator = mediator;
        }

        public object MdtrExec(ProjMdtrActions actionId, object prms, bool async = false)
        {
            return m_Mediator.Exec(actionId, prms);
        }
    }
}
