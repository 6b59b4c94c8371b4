/*
 * Stand-in for the maker's contract library Fendavel.MInfraIS2, which is not to be had: the ten
 * inventory objects that agents report and the back end stores and announces, each with only the
 * members that the back end reads, written from their callers.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Fendavel.MInfraIS2.Info
{
    public enum ConnectionType { lAdapter, lRASEntry }

    [DataContract]
    public abstract class CMIOB_Base
    {
        [DataMember] public bool isSignaled;
        [DataMember] public int ContOfSignals;

        /// <summary>
        /// Copies into this stored object every data member of the report that differs from it and
        /// returns how many it copied. ContOfSignals and LastModifiedDateTime belong to the back end
        /// and are not merged.
        /// </summary>
        protected int MergeDataMembers(CMIOB_Base aReport)
        {
            int iCopied = 0;
            foreach (FieldInfo aField in GetType().GetFields())
            {
                if (!aField.IsDefined(typeof(DataMemberAttribute), false) || aField.Name == nameof(ContOfSignals) || aField.Name == nameof(CMIOB_MedienCenter.LastModifiedDateTime))
                {
                    continue;
                }
                object aValue = aField.GetValue(aReport);
                if (!object.Equals(aField.GetValue(this), aValue))
                {
                    aField.SetValue(this, aValue);
                    iCopied++;
                }
            }
            return iCopied;
        }
    }

    [DataContract]
    public class CMIOB_Adapter : CMIOB_Base
    {
        [DataMember] public string DeviceID;

        public int Merge(CMIOB_Adapter report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_IPMac : CMIOB_Base
    {
        [DataMember] public string MacAddress;
        [DataMember] public int MACAddressNBUnitID;

        public int Merge(CMIOB_IPMac report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_ComputerExtended : CMIOB_Base
    {
        [DataMember] public Guid Guid;

        public int Merge(CMIOB_ComputerExtended report) { return MergeDataMembers(report); }
    }

    /// <summary>
    /// A connection runs over an adapter (DeviceID) or over a RAS entry (RASEntryGuid).
    /// </summary>
    [DataContract]
    public class CMIOB_Connection : CMIOB_Base
    {
        [DataMember] public ConnectionType eConnectionType;
        [DataMember] public string DeviceID;
        [DataMember] public Guid RASEntryGuid;

        public string GetIdentifier4eConnectionType()
        {
            return eConnectionType == ConnectionType.lAdapter ? DeviceID : RASEntryGuid.ToString();
        }

        public int Merge(CMIOB_Connection report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_TR64Router : CMIOB_Base
    {
        [DataMember] public string Serialnumber;

        public int Merge(CMIOB_TR64Router report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_RASEntry : CMIOB_Base
    {
        [DataMember] public Guid Guid;
        [DataMember] public string EntryName;

        public int Merge(CMIOB_RASEntry report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_MedienCenter : CMIOB_Base
    {
        [DataMember] public string userName;
        [DataMember] public DateTime LastModifiedDateTime;

        public int Merge(CMIOB_MedienCenter report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_WLanBssid : CMIOB_Base
    {
        [DataMember] public string Bssid;
        [DataMember] public string DeviceID;

        public int Merge(CMIOB_WLanBssid report) { return MergeDataMembers(report); }
    }

    [DataContract]
    public class CMIOB_WLanProfile : CMIOB_Base
    {
        [DataMember] public string Name;
        [DataMember] public string DeviceID;

        public int Merge(CMIOB_WLanProfile report) { return MergeDataMembers(report); }

        public override string ToString()
        {
            return "CMIOB_WLanProfile Name: " + Name + " DeviceID: " + DeviceID + " isSignaled: " + isSignaled + " ContOfSignals: " + ContOfSignals;
        }
    }

    [DataContract]
    public class CMIOB_UPnPDevice : CMIOB_Base
    {
        [DataMember] public string UDN;

        public int Merge(CMIOB_UPnPDevice report) { return MergeDataMembers(report); }
    }
}
