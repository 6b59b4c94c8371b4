/*
 * Turns one incoming change report into an inventory update and a subscriber notice. Every Info
 * method follows the same sequence. It looks the object up in Managers.MioDatabase4Signal by its
 * identifying key, creates it when absent and marks the signal as added (otherwise as changed),
 * flags the report as signaled and merges it into the stored object. Only when Merge returns a
 * nonzero count does it raise the stored object's signal counter and pass the stored object to
 * Managers.SrvManagSignalsCB. A volatile counter shared by all calls brackets each method so that
 * overlapping calls show up in the trace. GetState and GetAlive report the database's status.
 */
#define EXTENDED_DEBUGOUT
using System;
using System.Diagnostics;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Fendavel.MSystemHlp;

namespace MInfraIS2Mgmt.MIOBSignals
{
    /// <summary>
    /// One instance serves every request through the singleton that the service front end reads, so
    /// concurrent calls run on the same object and share the same counter.
    /// </summary>
    public sealed class ManagMIOBSignalsImpl :
        IManagMIOBSignals
    {
        /// <summary>
        /// Incremented at the start of every Info method. Each call keeps its own snapshot and
        /// compares it in finally to detect calls that started in the meantime. The value is only
        /// read for tracing and never affects a result.
        /// </summary>
        private volatile int _dbgVarMIOBSignals;

        /// <summary>
        /// Held by every Info method from the lookup to the notice, so that two reports for the
        /// same key can't both announce it added, merge into the stored object at once or lose a
        /// ContOfSignals increment.
        /// </summary>
        private readonly object _lockMIOBSignals = new object();


#region    === CONSTRUCTOR ====================



        public ManagMIOBSignalsImpl()
        {
        }

#endregion === CONSTRUCTOR =================

#region    === PUBLIC =====================


        #region === IManagMIOBSignals ===========================

#region === InfoCMIOB_AdapterChange ==================

            /// <summary>
            /// Keyed by DeviceID. A null report throws NullReferenceException at the lookup; the
            /// exception is traced and rethrown after the counter has already been incremented.
            /// </summary>
            public void InfoCMIOB_AdapterChange(CMIOB_Adapter adapter)
            {

                // The increment and the snapshot are two separate steps, so another call may
                // increment between them, in which case the snapshot already includes that call.
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    // Defaults to changed and switches to added only when the lookup finds
                    // nothing, so the notice tells whether the key was known before this report.
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    // Find only looks up and never creates, which is what lets the method tell an
                    // added object from a changed one.
                    CMIOB_Adapter Adapter = Managers.MioDatabase4Signal.FindCMIOB_Adapter(adapter.DeviceID);

                    if (Adapter == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_AdapterChange CMIOB_Adapter not found DeviceID:" + adapter.DeviceID.ToString());
                        // Reached only after Find returned null. The returned object is the one
                        // merged into and sent, so later reports with the same DeviceID take the
                        // changed path.
                        Adapter = Managers.MioDatabase4Signal.GetOrCreateCMIOB_Adapter(adapter.DeviceID);
                    }

                // The flag is set on the incoming report, not on the stored object, and before
                // Merge runs.
                adapter.isSignaled = true;
                    // The stored Adapter is updated in place and the report is not kept; the
                    // returned count is only compared against zero.
                    int diff = Adapter.Merge(adapter);

                    // A zero result sends nothing and leaves ContOfSignals unchanged, even for a
                    // newly created entry, so such an entry exists in the database without ever
                    // being announced as added. Example: a first report for a DeviceID whose Merge
                    // returns 3 gives one lAdded notice and raises ContOfSignals by one; a repeat
                    // whose Merge returns 0 gives no notice.
                    if (diff != 0)
                    {
                        // Counted on the stored object, so it accumulates across all effective
                        // reports for the same key.
                        Adapter.ContOfSignals++;

                        // Subscribers receive the stored object after merging, not the incoming
                        // report.
                        Managers.SrvManagSignalsCB.InfoCMIOB_Adapter(eSignalTyp, Adapter);
                    }
                }
                catch (Exception aExc)
                {
                    // Tracing happens before the bare rethrow, so the method label and stack are
                    // logged while the caller still receives the original exception with its stack
                    // intact.
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_AdapterChange");
                    throw;
                }
                finally
                {
                    // Runs on success and on failure alike. Example: call A increments to 5, then
                    // call B increments to 6 before A gets here, so A traces started: 5 stopped:
                    // 6.
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_AdapterChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_AdapterChange ===============

#region === InfoCMIOB_IPMacChange ===============

            /// <summary>
            /// Keyed by the pair MacAddress and MACAddressNBUnitID, so the same MAC under a
            /// different unit ID is looked up, created and announced as a separate entry.
            /// </summary>
            public void InfoCMIOB_IPMacChange(CMIOB_IPMac IPMac)
            {

                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_IPMac ip = Managers.MioDatabase4Signal.FindCMIOB_IPMac(IPMac.MacAddress, IPMac.MACAddressNBUnitID);

                    if (ip == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_IPMacChange CMIOB_IPMac not found MacAddress:" + IPMac.MacAddress.ToString() + " MACAddressNBUnitID:" + IPMac.MACAddressNBUnitID.ToString());
                        ip = Managers.MioDatabase4Signal.GetOrCreateCMIOB_IPMac(IPMac.MacAddress, IPMac.MACAddressNBUnitID);
                    }

                    IPMac.isSignaled = true;
                    int diff = ip.Merge(IPMac);

                    if (diff != 0)
                    {
                        ip.ContOfSignals ++;

                        Managers.SrvManagSignalsCB.InfoCMIOB_IPMac(eSignalTyp, ip);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_IPMacChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_IPMacChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_IPMacChange ==============

#region === InfoCMIOB_ComputerExtendedChange ===============

            /// <summary>
            /// Keyed by Guid alone; the rest of the flow matches the adapter case.
            /// </summary>
            public void InfoCMIOB_ComputerExtendedChange(CMIOB_ComputerExtended ComputerExtended)
            {

                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_ComputerExtended computer = Managers.MioDatabase4Signal.FindCMIOB_ComputerExtended(ComputerExtended.Guid);
        
                    if (computer == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_ComputerExtendedChange CMIOB_ComputerExtended not found Guid:" + ComputerExtended.Guid.ToString());
                        computer = Managers.MioDatabase4Signal.GetOrCreateCMIOB_ComputerExtended(ComputerExtended.Guid);
                    }
        
                    ComputerExtended.isSignaled = true;
                    int diff = computer.Merge(ComputerExtended);
        
                    if (diff != 0)
                    {
                        computer.ContOfSignals ++;
        
                        Managers.SrvManagSignalsCB.InfoCMIOB_ComputerExtended(eSignalTyp, computer);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_ComputerExtendedChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_ComputerExtendedChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_ComputerExtendedChange ==============

#region === InfoCMIOB_ConnectionChange ==============

            /// <summary>
            /// Keyed by eConnectionType together with the identifier returned by
            /// GetIdentifier4eConnectionType. That method is called again for the trace and for
            /// GetOrCreate, so the created entry gets the same key the lookup used.
            /// </summary>
            public void InfoCMIOB_ConnectionChange(CMIOB_Connection Connection)
            {

                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_Connection conn = Managers.MioDatabase4Signal.FindCMIOB_Connection(Connection.eConnectionType, Connection.GetIdentifier4eConnectionType());

                    if (conn == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_ConnectionChange CMIOB_Connection not found eConnectionType:" + Connection.eConnectionType.ToString() + " Identifier:" + Connection.GetIdentifier4eConnectionType());
                        conn = Managers.MioDatabase4Signal.GetOrCreateCMIOB_Connection(Connection.eConnectionType, Connection.GetIdentifier4eConnectionType());
                    }

                    Connection.isSignaled = true;
                    int diff = conn.Merge(Connection);

                    if (diff != 0)
                    {
                        conn.ContOfSignals ++;

                        Managers.SrvManagSignalsCB.InfoCMIOB_Connection(eSignalTyp, conn);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_ConnectionChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_ConnectionChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_ConnectionChange ===============

#region === InfoCMIOB_TR64RouterChange ===============

            /// <summary>
            /// Keyed by Serialnumber; otherwise the flow is the same as for adapters.
            /// </summary>
            public void InfoCMIOB_TR64RouterChange(CMIOB_TR64Router router)
            {

                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_TR64Router rout = Managers.MioDatabase4Signal.FindCMIOB_TR64Router(router.Serialnumber);

                    if (rout == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_TR64RouterChange CMIOB_TR64Router not found: " + router.Serialnumber);
                        rout = Managers.MioDatabase4Signal.GetOrCreateCMIOB_TR64Router(router.Serialnumber);
                    }

                    router.isSignaled = true;
                    int diff = rout.Merge(router);

                    if (diff != 0)
                    {
                        rout.ContOfSignals ++;

                        Managers.SrvManagSignalsCB.InfoCMIOB_TR64Router(eSignalTyp, rout);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_TR64RouterChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_TR64RouterChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_TR64RouterChange ==============

#region === InfoCMIOB_RASEntryChange ===============
        
            /// <summary>
            /// Keyed by Guid, while the not-found trace logs EntryName, which may be null.
            /// </summary>
            public void InfoCMIOB_RASEntryChange(CMIOB_RASEntry RASEntry)
            {
        
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_RASEntry entry = Managers.MioDatabase4Signal.FindCMIOB_RASEntry(RASEntry.Guid);
        
                    if (entry == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_RASEntryChange CMIOB_RASEntry not found: " + RASEntry.EntryName);
                        entry = Managers.MioDatabase4Signal.GetOrCreateCMIOB_RASEntry(RASEntry.Guid);
                    }
        
                    RASEntry.isSignaled = true;
                    int diff = entry.Merge(RASEntry);
        
                    if (diff != 0)
                    {
                        entry.ContOfSignals ++;
        
                        Managers.SrvManagSignalsCB.InfoCMIOB_RASEntry(eSignalTyp, entry);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_RASEntryChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_RASEntryChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_RASEntryChange =============

#region === InfoCMIOB_MedienCenterChange ===============
        
            /// <summary>
            /// Keyed by userName; this is the only flow here that also stamps the stored object.
            /// </summary>
            public void InfoCMIOB_MedienCenterChange(CMIOB_MedienCenter MedienCenter)
            {
        
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_MedienCenter entry = Managers.MioDatabase4Signal.FindCMIOB_MedienCenter(MedienCenter.userName);
        
                    if (entry == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_MedienCenterChange CMIOB_MedienCenter not found: " + MedienCenter.userName.ToString());
                        entry = Managers.MioDatabase4Signal.GetOrCreateCMIOB_MedienCenter(MedienCenter.userName);
                    }
        
                    MedienCenter.isSignaled = true;
                    int diff = entry.Merge(MedienCenter);
        
                    if (diff != 0)
                    {
                        // Set with local time and only when Merge reported a difference, so it
                        // marks the last effective change rather than the last report received.
                        entry.LastModifiedDateTime = DateTime.Now;
                        entry.ContOfSignals ++;
        
                        Managers.SrvManagSignalsCB.InfoCMIOB_MedienCenter(eSignalTyp, entry);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_MedienCenterChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_MedienCenterChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_MedienCenterChange ===============
            
#region === InfoCMIOB_WLanBssidChange ===============
        
            /// <summary>
            /// Keyed by Bssid plus DeviceID, so one BSSID seen by two devices yields two entries
            /// and two added notices.
            /// </summary>
            public void InfoCMIOB_WLanBssidChange(CMIOB_WLanBssid WLanBssid)
            {
        
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_WLanBssid entry = Managers.MioDatabase4Signal.FindCMIOB_WLanBssid(WLanBssid.Bssid, WLanBssid.DeviceID);
        
                    if (entry == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_WLanBssidChange CMIOB_WLanBssid not found ->  Bssid: " + WLanBssid.Bssid.ToString() + " DeviceID: " + WLanBssid.DeviceID);
                        entry = Managers.MioDatabase4Signal.GetOrCreateCMIOB_WLanBssid(WLanBssid.Bssid, WLanBssid.DeviceID);
                    }
        
                    WLanBssid.isSignaled = true;
                    int diff = entry.Merge(WLanBssid);
        
                    if (diff != 0)
                    {
                        entry.ContOfSignals ++;
        
                        Managers.SrvManagSignalsCB.InfoCMIOB_WLanBssid(eSignalTyp, entry);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_WLanBssidChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_WLanBssidChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_WLanBssidChange ===============
            
#region === InfoCMIOB_WLanProfileChange ===============
            
            /// <summary>
            /// Keyed by profile Name plus DeviceID; the not-found trace prints the whole report
            /// through its ToString.
            /// </summary>
            public void InfoCMIOB_WLanProfileChange(CMIOB_WLanProfile WLanProfile)
            {
            
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_WLanProfile entry = Managers.MioDatabase4Signal.FindCMIOB_WLanProfile(WLanProfile.Name, WLanProfile.DeviceID);
            
                    if (entry == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_WLanProfileChange CMIOB_WLanProfile not found: " + WLanProfile.ToString());
                        entry = Managers.MioDatabase4Signal.GetOrCreateCMIOB_WLanProfile(WLanProfile.Name, WLanProfile.DeviceID);
                    }
            
                    WLanProfile.isSignaled = true;
                    int diff = entry.Merge(WLanProfile);
            
                    if (diff != 0)
                    {
                        entry.ContOfSignals ++;
            
                        Managers.SrvManagSignalsCB.InfoCMIOB_WLanProfile(eSignalTyp, entry);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_WLanProfileChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_WLanProfileChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_WLanProfileChange ===============

#region === InfoCMIOB_UPnPDeviceChange ===============
        
            /// <summary>
            /// Keyed by UDN; otherwise the flow is the same as for adapters.
            /// </summary>
            public void InfoCMIOB_UPnPDeviceChange(CMIOB_UPnPDevice UPnPDevice)
            {
        
                _dbgVarMIOBSignals ++;
                int dbgTraceNumber = _dbgVarMIOBSignals;
                lock (_lockMIOBSignals)
                try
                {
                    SignalTyp eSignalTyp = SignalTyp.lChanged;
                    CMIOB_UPnPDevice upnpdev = Managers.MioDatabase4Signal.FindCMIOB_UPnPDevice(UPnPDevice.UDN);
        
                    if (upnpdev == null)
                    {
                        eSignalTyp = SignalTyp.lAdded;
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_UPnPDeviceChange CMIOB_UPnPDevice not found: " + UPnPDevice.UDN.ToString());
                        upnpdev = Managers.MioDatabase4Signal.GetOrCreateCMIOB_UPnPDevice(UPnPDevice.UDN);
                    }
        
                    UPnPDevice.isSignaled = true;
                    int diff = upnpdev.Merge(UPnPDevice);
        
                    if (diff != 0)
                    {
                        upnpdev.ContOfSignals ++;
               
                        Managers.SrvManagSignalsCB.InfoCMIOB_UPnPDevice(eSignalTyp, upnpdev);
                    }
                }
                catch (Exception aExc)
                {
                    Trace(aExc, "IManagMIOBSignals.InfoCMIOB_UPnPDeviceChange");
                    throw;
                }
                finally
                {
                    if (dbgTraceNumber != _dbgVarMIOBSignals)
                    {
                        Trace("MManagMIOBSignalsImpl.InfoCMIOB_UPnPDeviceChange variable inconsistents started: " + dbgTraceNumber.ToString() + " stopped: " + _dbgVarMIOBSignals.ToString());
                    }
                }
            }

#endregion === InfoCMIOB_UPnPDeviceChange ===============
            


            /// <returns> Return ManagerState</returns>
            public ManagerState GetState()
            {
                // Delegates entirely to the signal database, since this class keeps no state of
                // its own to report.
                return Managers.MioDatabase4Signal.GetState();
            }

        #endregion === IManagMIOBSignals ========================

        public ManagerState GetAlive(bool WithCallback, ServiceState ServiceState)
        {
            // WithCallback goes only to the database. SrvManagSignalsCB then receives ServiceState
            // through RequestAlive, and the returned state is the database's answer, never
            // anything from RequestAlive.
            ManagerState eManagerState = Managers.MioDatabase4Signal.GetAlive(WithCallback);

            Managers.SrvManagSignalsCB.RequestAlive(ServiceState);

            return eManagerState;

        }





#endregion === PUBLIC ============================

#region === PRIVATE ============================

            /// <summary>
            /// Conditional on EXTENDED_DEBUGOUT, so without the define both the trace calls and the
            /// evaluation of their string arguments vanish from every call site in this file.
            /// </summary>
            [Conditional("EXTENDED_DEBUGOUT")]
            private void Trace(Exception aExc, string aMethod)
            {
                Trace("Exception in " + aMethod + ":" + Environment.NewLine + aExc.ToString());
            }

            [Conditional("EXTENDED_DEBUGOUT")]
            private void Trace(string aMessage)
            {
                OutputHelper.WriteLine("TRACE: " + aMessage);
            }

#endregion === PRIVATE ============================

    }
}
