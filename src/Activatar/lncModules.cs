/*
 * Lists the module kinds that ProjectModule can carry; Ifc is the only value, so it is also the
 * default, 0.
 */
namespace Activatar
{
    public enum lncModules
    {
        Ifc
    }
}
