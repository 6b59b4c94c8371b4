/*
 * Fans every inventory notice and every RequestAlive out to the management subscribers kept in the
 * base handler's Callbacks list. As in ManagMIOBSignalsCallbackHandler, a CommunicationException,
 * ObjectDisposedException or TimeoutException of one subscriber is written to OutputHelper and the
 * others are still served.
 */
using System;
using System.ServiceModel;
using MgmtShared;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp;

namespace MInfraIS2Mgmt
{
    /// <summary>
    /// Passes each of the eleven callback operations to every subscriber of IManagSignalsCallback
    /// through one helper, ForEachCB, which takes the operation's name and a lambda that makes the
    /// call. The subscriber list is read once per notice as a fresh copy from
    /// MgmtBaseCallbackHandler, so a client that subscribes during a broadcast is reached only from
    /// the next one. Only the three listed exception types are absorbed per subscriber; any other
    /// escapes ForEachCB, skips the subscribers after it and reaches whoever sent the notice.
    /// </summary>
    public sealed class ManagSignalsCallbackHandler : MgmtBaseCallbackHandler<IManagSignalsCallback>, IManagSignalsCallback
    {

        #region === PUBLIC ======================================

            /// <summary>
            /// Each notice passes its arguments on unchanged, and the string is the operation's
            /// name as it appears in a log line: InfoCMIOB_Adapter failing with a TimeoutException
            /// writes "MInfraIS2Mgmt.ManagSignals.IManagSignalsCallback.InfoCMIOB_Adapter
            /// TimeoutException:" followed by the message.
            /// </summary>
            public void InfoCMIOB_Adapter(SignalTyp eSignalTyp, CMIOB_Adapter Adapter) { ForEachCB("InfoCMIOB_Adapter", aCB => aCB.InfoCMIOB_Adapter(eSignalTyp, Adapter)); }
            public void InfoCMIOB_IPMac(SignalTyp eSignalTyp, CMIOB_IPMac IPMac) { ForEachCB("InfoCMIOB_IPMac", aCB => aCB.InfoCMIOB_IPMac(eSignalTyp, IPMac)); }
            public void InfoCMIOB_ComputerExtended(SignalTyp eSignalTyp, CMIOB_ComputerExtended ComputerExtended) { ForEachCB("InfoCMIOB_ComputerExtended", aCB => aCB.InfoCMIOB_ComputerExtended(eSignalTyp, ComputerExtended)); }
            public void InfoCMIOB_Connection(SignalTyp eSignalTyp, CMIOB_Connection Connection) { ForEachCB("InfoCMIOB_Connection", aCB => aCB.InfoCMIOB_Connection(eSignalTyp, Connection)); }
            public void InfoCMIOB_TR64Router(SignalTyp eSignalTyp, CMIOB_TR64Router Router) { ForEachCB("InfoCMIOB_TR64Router", aCB => aCB.InfoCMIOB_TR64Router(eSignalTyp, Router)); }
            public void InfoCMIOB_RASEntry(SignalTyp eSignalTyp, CMIOB_RASEntry RASEntry) { ForEachCB("InfoCMIOB_RASEntry", aCB => aCB.InfoCMIOB_RASEntry(eSignalTyp, RASEntry)); }
            public void InfoCMIOB_MedienCenter(SignalTyp eSignalTyp, CMIOB_MedienCenter MedienCenter) { ForEachCB("InfoCMIOB_MedienCenter", aCB => aCB.InfoCMIOB_MedienCenter(eSignalTyp, MedienCenter)); }
            public void InfoCMIOB_WLanBssid(SignalTyp eSignalTyp, CMIOB_WLanBssid WLanBssid) { ForEachCB("InfoCMIOB_WLanBssid", aCB => aCB.InfoCMIOB_WLanBssid(eSignalTyp, WLanBssid)); }
            public void InfoCMIOB_WLanProfile(SignalTyp eSignalTyp, CMIOB_WLanProfile WLanProfile) { ForEachCB("InfoCMIOB_WLanProfile", aCB => aCB.InfoCMIOB_WLanProfile(eSignalTyp, WLanProfile)); }
            public void InfoCMIOB_UPnPDevice(SignalTyp eSignalTyp, CMIOB_UPnPDevice UPnPDevice) { ForEachCB("InfoCMIOB_UPnPDevice", aCB => aCB.InfoCMIOB_UPnPDevice(eSignalTyp, UPnPDevice)); }
            /// <summary>
            /// The ServiceState it is given goes to the management subscribers, and it returns
            /// nothing, as the callback operations are one-way.
            /// </summary>
            public void RequestAlive(ServiceState ServiceState) { ForEachCB("RequestAlive", aCB => aCB.RequestAlive(ServiceState)); }

        #endregion === PUBLIC ===================================

        #region === PRIVATE =====================================

            /// <summary>
            /// aMethod is used only to name the operation in log lines, and aCall runs once for
            /// each subscriber with that subscriber's channel.
            /// </summary>
            private void ForEachCB(string aMethod, Action<IManagSignalsCallback> aCall)
            {
                // A failed subscriber is not taken out, because the table is written only by
                // Subscribe, so the same channel is tried again on the next notice until its
                // session subscribes anew. With three subscribers where the second throws
                // ObjectDisposedException, one line is logged and the third is still called.
                this.Callbacks?.ForEach( delegate(IManagSignalsCallback aCB) { try{ aCall(aCB); }
                                                                               catch(CommunicationException excCE)
                                                                                { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagSignals.IManagSignalsCallback." + aMethod + " CommunicationException:" + excCE.Message); }
                                                                               catch(ObjectDisposedException excOD)
                                                                                { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagSignals.IManagSignalsCallback." + aMethod + " ObjectDisposedException:" + excOD.Message); }
                                                                               catch(TimeoutException excTO)
                                                                                { OutputHelper.WriteLine("MInfraIS2Mgmt.ManagSignals.IManagSignalsCallback." + aMethod + " TimeoutException:" + excTO.Message); }
                                                                             }
                                       );
            }

        #endregion === PRIVATE ==================================

    }
}
