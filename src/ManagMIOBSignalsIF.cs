/*
 * Exposes the signal service to WCF clients and forwards every change report unchanged to the
 * shared implementation in Managers.ManagMIOBSignalsImplSingleton. Because each request gets a
 * fresh instance, the constructor runs once per call. It picks up the shared implementation and
 * pushes its current state to subscribers through the callback handler before the operation runs.
 * Each operation wraps its forwarded call so that any exception is traced and then rethrown to the
 * caller. This define keeps the Conditional Trace methods and their call sites compiled in;
 * without it every trace call in this file disappears, while exceptions still propagate.
 */
#define EXTENDED_DEBUGOUT

using System;
using System.Diagnostics;
using System.ServiceModel;
using MgmtShared;
using Fendavel.MInfraIS2;
using Fendavel.MSystemHlp;
using Info = Fendavel.MInfraIS2.Info;

namespace MInfraIS2Mgmt
{
    /// <summary>
    /// Per-call instancing means nothing in the fields outlives a single request; the shared
    /// inventory lives only in the singleton that the constructor reads.
    /// </summary>
    [ServiceBehavior(Namespace="MInfraIS2AgentsUH", InstanceContextMode=InstanceContextMode.PerCall)]
    public sealed class ManagMIOBSignalsIF: MgmtBase<IManagMIOBSignals, IManagMIOBSignalsCallback>, IManagMIOBSignals
    {

        /// <summary>
        /// Read from the process-wide singleton on construction and dereferenced by every interface
        /// method, so if it is null each forwarding call throws NullReferenceException, which is
        /// traced and rethrown.
        /// </summary>
        private IManagMIOBSignals _ManagMIOBSignals;
        /// <summary>
        /// Created fresh per request; it pushes IsInited from the constructor and IsAlive from
        /// GetAlive.
        /// </summary>
        private ManagMIOBSignalsCallbackHandler _Callback;

        #region === CONSTRUCTOR | DESTRUCTOR ===============================

#region === CONSTRUCTOR ============================================

        public ManagMIOBSignalsIF()
        {
            _Callback = new ManagMIOBSignalsCallbackHandler();
            _ManagMIOBSignals = Managers.ManagMIOBSignalsImplSingleton;
            
            // With no singleton there is no state to report, so subscribers get no IsInited
            // message for this request.
            if(_ManagMIOBSignals != null)
            {
                // The state comes from the singleton's GetState, which asks the signal database,
                // and is broadcast to subscribers. Communication failures with subscribers are
                // swallowed inside the handler, so construction still completes.
                _Callback.IsInited(_ManagMIOBSignals.GetState());
            }
        }

#endregion === CONSTRUCTOR =========================================

#region === DESTRUCTOR =============================================

        /// <summary>
        /// Drops both references so this per-call instance no longer holds the singleton or the
        /// handler; any exception here is traced and rethrown.
        /// </summary>
        protected override void  OnDispose()
        {
            try
            {
                _ManagMIOBSignals    = null;
                _Callback        = null;
            }
            catch(Exception aExc)
            {
                Trace(aExc, "MInfraIS2Mgmt.ManagMIOBSignalsIF.IManagMIOBSignalsIF.OnDispose");
                throw;
            }
        }

#endregion === DESTRUCTOR ========================================

#endregion === CONSTRUCTOR | DESTRUCTOR ============================


        #region === INTERFACE ==============================

            /// <summary>
            /// All forwarding methods below share one pattern. They pass the report to the
            /// singleton, which merges it into the inventory and notifies subscribers, and on
            /// failure they trace and then rethrow so the caller still sees the original exception.
            /// </summary>
            public void InfoCMIOB_AdapterChange(Info.CMIOB_Adapter adapter)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_AdapterChange(adapter);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_AdapterChange");
                    throw;
                }

            }

            public void InfoCMIOB_IPMacChange(Info.CMIOB_IPMac InfoCMIOB_IPMac)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_IPMacChange(InfoCMIOB_IPMac);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_IPMacChange");
                    throw;
                }

            }

            public void InfoCMIOB_ComputerExtendedChange(Info.CMIOB_ComputerExtended cMIOB_ComputerExtended)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_ComputerExtendedChange(cMIOB_ComputerExtended);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_ComputerExtendedChange");
                    throw;
                }

            }

            public void InfoCMIOB_ConnectionChange(Info.CMIOB_Connection CMIOB_Connection)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_ConnectionChange(CMIOB_Connection);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_ConnectionChange");
                    throw;
                }

            }

            public void InfoCMIOB_TR64RouterChange(Info.CMIOB_TR64Router CMIOB_TR64Router)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_TR64RouterChange(CMIOB_TR64Router);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_TR64RouterChange");
                    throw;
                }

            }

            public void InfoCMIOB_RASEntryChange(Info.CMIOB_RASEntry CMIOB_RASEntry)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_RASEntryChange(CMIOB_RASEntry);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_RASEntryChange");
                    throw;
                }

            }

            public void InfoCMIOB_MedienCenterChange(Info.CMIOB_MedienCenter CMIOB_MedienCenter)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_MedienCenterChange(CMIOB_MedienCenter);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_MedienCenterChange");
                    throw;
                }

            }

            public void InfoCMIOB_WLanBssidChange(Info.CMIOB_WLanBssid CMIOB_WLanBssid)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_WLanBssidChange(CMIOB_WLanBssid);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_WLanBssidChange");
                    throw;
                }

            }
            
            public void InfoCMIOB_WLanProfileChange(Info.CMIOB_WLanProfile InfoCMIOB_WLanProfile)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_WLanProfileChange(InfoCMIOB_WLanProfile);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_WLanProfileChange");
                    throw;
                }

            }

            public void InfoCMIOB_UPnPDeviceChange(Info.CMIOB_UPnPDevice CMIOB_UPnPDevice)
            {
                try
                {
                    _ManagMIOBSignals.InfoCMIOB_UPnPDeviceChange(CMIOB_UPnPDevice);
                }
                catch(Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_UPnPDeviceChange");
                    throw;
                }

            }

            /// <returns> Return ManagerState</returns>
            public ManagerState GetState()
            {
                // Not wrapped in try, so a null singleton or a failing database surfaces to the
                // caller without a trace entry.
                return _ManagMIOBSignals.GetState();
            }

            /// <summary>
            /// Answers liveness locally: both arguments are ignored and the singleton is not
            /// consulted. After pinging subscribers through IsAlive, the result is always
            /// lInitialising.
            /// </summary>
            public ManagerState GetAlive(bool WithCallback, ServiceState ServiceState)
            {
                _Callback.IsAlive();

                return ManagerState.lInitialising;
            }

            /// <summary>
            /// Combines the method label and the full exception text, including the stack, into one
            /// trace message.
            /// </summary>
            [Conditional("EXTENDED_DEBUGOUT")]
            void Trace(Exception aExc, string Method)
            {
                Trace("Exception in " + Method + ":" + Environment.NewLine + aExc.ToString());
            }

            /// <summary>
            /// Both overloads carry Conditional, so their call sites, and the building of their
            /// string arguments, exist only while EXTENDED_DEBUGOUT is defined.
            /// </summary>
            [Conditional("EXTENDED_DEBUGOUT")]
            void Trace(string Message)
            {
                OutputHelper.WriteLine("TRACE: " + Message);
            }

        #endregion

    }

}
