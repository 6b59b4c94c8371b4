/*
 * The back end's shared parts, set once by the start and read by every request.
 */
using Fendavel.MInfraIS2;

namespace MInfraIS2Mgmt
{
    public static class Managers
    {
        /// <summary>
        /// The one ManagMIOBSignalsImpl that every ManagMIOBSignalsIF forwards to.
        /// </summary>
        public static IManagMIOBSignals ManagMIOBSignalsImplSingleton;

        public static MioDatabase4Signal MioDatabase4Signal;

        /// <summary>
        /// Delivers the inventory's notices to the management clients.
        /// </summary>
        public static ManagSignalsCallbackHandler SrvManagSignalsCB;
    }
}
