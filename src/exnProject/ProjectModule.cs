/*
 * Pairs a project with a module kind, plus a parameter object carrying a project.
 */
using ILVSLib;
using Activatar;

namespace exnProject
{
    public class ProjectModule
    {
        public IProjectDomainExt Proj { get; private set; }
        /// <summary>
        /// lncModules has only Ifc, so this is always Ifc unless the enum grows.
        /// </summary>
        public lncModules Module { get; private set; }

        public ProjectModule(IProjectDomainExt proj, lncModules module)
        {
            Proj = proj;
            Module = module;
        }
    }

    public class CreateProjectModulePrms
    {
        public IProjectDomainExt Proj { get; set; }
    }
}
