/*
 * Dispatches mediator actions to the registered module interfaces.
 */
using System.Collections.Generic;
using ILVSLib;
using exnMsrmntsBase;

namespace exnMediatorLib
{
    public class MediatorBase
    {
        readonly List<MsrmntsBaseIntfc> m_Intfcs = new List<MsrmntsBaseIntfc>();

        public void AddIntfc(MsrmntsBaseIntfc intfc)
        {
            m_Intfcs.Add(intfc);
        }

        public object Exec(ProjMdtrActions actionId, object prms)
        {
            // Interfaces are asked in registration order, and the first non-null result is
            // returned. An action every interface answers with null reaches all of them and yields
            // null. Adding the same interface twice is not prevented.
            foreach (MsrmntsBaseIntfc intfc in m_Intfcs)
            {
                object result = intfc.IntfcExec(actionId, prms);
                if (result != null) return result;
            }
            return null;
        }
    }
}
