/*
 * The back end's in-memory inventory. Each object is stored under its type and its identifying
 * key; Find only looks up, GetOrCreate stores a new object holding the key when none is there.
 * Requests arrive concurrently, so every access to the table is locked.
 */
using System;
using System.Collections.Generic;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;

namespace MInfraIS2Mgmt
{
    /// <summary>
    /// Holds one shared instance per identity for each of the ten inventory object types, so that
    /// every report about the same thing reaches the same object. Each type has a Find and
    /// GetOrCreate pair that only packs its key values, and GetOrCreate adds a factory that sets
    /// them on a new object, while the two private generics do the lookups. The ready state is kept
    /// apart: it starts as lInitialising, SetInited switches it, and GetState and GetAlive read it.
    /// </summary>
    public sealed class MioDatabase4Signal
    {
        /// <summary>
        /// The key is the stored type, the first key, and the second key or null. Tuple equality
        /// compares the parts with Equals, so boxed ints, Guids and enums match by value and
        /// strings match case-sensitively. The type part keeps a CMIOB_ComputerExtended and a
        /// CMIOB_RASEntry with the same Guid as two entries.
        /// </summary>
        private readonly Dictionary<Tuple<Type, object, object>, object> _Objects = new Dictionary<Tuple<Type, object, object>, object>();

        /// <summary>
        /// lInitialising until the start has set up everything else.
        /// </summary>
        private volatile ManagerState _eManagerState = ManagerState.lInitialising;

#region    === PUBLIC =====================

        #region === CMIOB ===========================

            public CMIOB_Adapter FindCMIOB_Adapter(string DeviceID) { return Find<CMIOB_Adapter>(DeviceID, null); }
            public CMIOB_Adapter GetOrCreateCMIOB_Adapter(string DeviceID) { return GetOrCreate(DeviceID, null, () => new CMIOB_Adapter { DeviceID = DeviceID }); }

            /// <summary>
            /// With a two-part key, the same MacAddress with MACAddressNBUnitID 1 and with 2 gives
            /// two objects.
            /// </summary>
            public CMIOB_IPMac FindCMIOB_IPMac(string MacAddress, int MACAddressNBUnitID) { return Find<CMIOB_IPMac>(MacAddress, MACAddressNBUnitID); }
            public CMIOB_IPMac GetOrCreateCMIOB_IPMac(string MacAddress, int MACAddressNBUnitID) { return GetOrCreate(MacAddress, MACAddressNBUnitID, () => new CMIOB_IPMac { MacAddress = MacAddress, MACAddressNBUnitID = MACAddressNBUnitID }); }

            public CMIOB_ComputerExtended FindCMIOB_ComputerExtended(Guid Guid) { return Find<CMIOB_ComputerExtended>(Guid, null); }
            public CMIOB_ComputerExtended GetOrCreateCMIOB_ComputerExtended(Guid Guid) { return GetOrCreate(Guid, null, () => new CMIOB_ComputerExtended { Guid = Guid }); }

            public CMIOB_Connection FindCMIOB_Connection(ConnectionType eConnectionType, string Identifier) { return Find<CMIOB_Connection>(eConnectionType, Identifier); }
            public CMIOB_Connection GetOrCreateCMIOB_Connection(ConnectionType eConnectionType, string Identifier)
            {
                // The key keeps Identifier as passed, while an lRASEntry object holds it parsed as
                // a Guid. new Guid throws FormatException on a string that is not a Guid, and
                // GetOrCreate then adds nothing. One Guid written in two spellings makes two
                // entries.
                return GetOrCreate(eConnectionType, Identifier, () => eConnectionType == ConnectionType.lAdapter
                                                                      ? new CMIOB_Connection { eConnectionType = eConnectionType, DeviceID = Identifier }
                                                                      : new CMIOB_Connection { eConnectionType = eConnectionType, RASEntryGuid = new Guid(Identifier) });
            }

            public CMIOB_TR64Router FindCMIOB_TR64Router(string Serialnumber) { return Find<CMIOB_TR64Router>(Serialnumber, null); }
            public CMIOB_TR64Router GetOrCreateCMIOB_TR64Router(string Serialnumber) { return GetOrCreate(Serialnumber, null, () => new CMIOB_TR64Router { Serialnumber = Serialnumber }); }

            public CMIOB_RASEntry FindCMIOB_RASEntry(Guid Guid) { return Find<CMIOB_RASEntry>(Guid, null); }
            public CMIOB_RASEntry GetOrCreateCMIOB_RASEntry(Guid Guid) { return GetOrCreate(Guid, null, () => new CMIOB_RASEntry { Guid = Guid }); }

            public CMIOB_MedienCenter FindCMIOB_MedienCenter(string userName) { return Find<CMIOB_MedienCenter>(userName, null); }
            public CMIOB_MedienCenter GetOrCreateCMIOB_MedienCenter(string userName) { return GetOrCreate(userName, null, () => new CMIOB_MedienCenter { userName = userName }); }

            public CMIOB_WLanBssid FindCMIOB_WLanBssid(string Bssid, string DeviceID) { return Find<CMIOB_WLanBssid>(Bssid, DeviceID); }
            public CMIOB_WLanBssid GetOrCreateCMIOB_WLanBssid(string Bssid, string DeviceID) { return GetOrCreate(Bssid, DeviceID, () => new CMIOB_WLanBssid { Bssid = Bssid, DeviceID = DeviceID }); }

            public CMIOB_WLanProfile FindCMIOB_WLanProfile(string Name, string DeviceID) { return Find<CMIOB_WLanProfile>(Name, DeviceID); }
            public CMIOB_WLanProfile GetOrCreateCMIOB_WLanProfile(string Name, string DeviceID) { return GetOrCreate(Name, DeviceID, () => new CMIOB_WLanProfile { Name = Name, DeviceID = DeviceID }); }

            public CMIOB_UPnPDevice FindCMIOB_UPnPDevice(string UDN) { return Find<CMIOB_UPnPDevice>(UDN, null); }
            public CMIOB_UPnPDevice GetOrCreateCMIOB_UPnPDevice(string UDN) { return GetOrCreate(UDN, null, () => new CMIOB_UPnPDevice { UDN = UDN }); }

        #endregion === CMIOB ========================

            public ManagerState GetState()
            {
                return _eManagerState;
            }

            /// <summary>
            /// Answers the inventory's state; it has no callbacks of its own to make.
            /// </summary>
            public ManagerState GetAlive(bool WithCallback)
            {
                // WithCallback is not read, so the answer is the same as GetState's.
                return _eManagerState;
            }

            /// <summary>
            /// Called by the start once the services are open.
            /// </summary>
            public void SetInited()
            {
                // The field is volatile, so request threads see this write from the start's thread
                // without taking a lock.
                _eManagerState = ManagerState.lInited;
            }

#endregion === PUBLIC ============================

#region === PRIVATE ============================

            /// <summary>
            /// Returns null when nothing is stored under the key, and the cast of null to T does
            /// not throw. Because typeof(T) is part of the key and GetOrCreate stores only a T
            /// under it, a stored value is always a T.
            /// </summary>
            private T Find<T>(object aKey, object aKey2) where T : class
            {
                lock (_Objects)
                {
                    object aObject;
                    _Objects.TryGetValue(Tuple.Create(typeof(T), aKey, aKey2), out aObject);
                    return (T)aObject;
                }
            }

            /// <summary>
            /// Lookup and insert share one lock, so two requests racing on the same new key get the
            /// one object, and the factory also runs inside that lock. The stored instance itself
            /// is returned, and callers change it outside the lock.
            /// </summary>
            private T GetOrCreate<T>(object aKey, object aKey2, Func<T> aCreate) where T : class
            {
                lock (_Objects)
                {
                    Tuple<Type, object, object> aTableKey = Tuple.Create(typeof(T), aKey, aKey2);
                    object aObject;
                    if (!_Objects.TryGetValue(aTableKey, out aObject))
                    {
                        // Runs only on a miss, and if it throws, the exception leaves the lock
                        // before Add and the table is unchanged.
                        aObject = aCreate();
                        _Objects.Add(aTableKey, aObject);
                    }
                    return (T)aObject;
                }
            }

#endregion === PRIVATE ============================

    }
}
