/*
 * Exposes the inventory's notices to management clients. Each request gets a fresh instance, whose
 * base constructor makes the caller a subscriber of Managers.SrvManagSignalsCB.
 */
using System.ServiceModel;
using MgmtShared;
using Fendavel.MInfraIS2;

namespace MInfraIS2Mgmt
{
    [ServiceBehavior(Namespace="MInfraIS2AgentsUH", InstanceContextMode=InstanceContextMode.PerCall)]
    public sealed class ManagSignalsIF: MgmtBase<IManagSignals, IManagSignalsCallback>, IManagSignals
    {

        #region === INTERFACE ==============================

            /// <returns>The inventory's state</returns>
            public ManagerState GetState()
            {
                return Managers.MioDatabase4Signal.GetState();
            }

        #endregion

    }
}
