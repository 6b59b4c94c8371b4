/*
 * Drives inventory reports through the agent interface, either over an agent connection from Agent
 * or straight into the back end's singleton implementation. It then checks two outcomes: the
 * notices a Recorder registered through Manager receives, and the objects kept in
 * MioDatabase4Signal. Together the tests show when a report counts as added, changed or nothing
 * new, which fields make up each key, and which fields the back end keeps for itself. They also
 * cover how concurrent reports are counted and how a failing report or a gone client is handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Xunit;

namespace MInfraIS2Mgmt.Tests
{
    public class ReportTests : BackEndTest
    {
        [Fact]
        public void EachKindIsAnnouncedAddedOnceAndChangedWhenItDiffers()
        {
            Recorder aManager = new Recorder();
            Manager(aManager);
            IManagMIOBSignals aAgent = Agent(new Recorder());
            string sKey = Guid.NewGuid().ToString();
            Guid aGuid = Guid.NewGuid();
            // Reports one object of each of ten kinds, with keys taken from fresh Guids so that
            // every object is new to the inventory on the first pass.
            Action aReportAll = () =>
            {
                aAgent.InfoCMIOB_AdapterChange(new CMIOB_Adapter { DeviceID = sKey });
                aAgent.InfoCMIOB_IPMacChange(new CMIOB_IPMac { MacAddress = sKey, MACAddressNBUnitID = 1 });
                aAgent.InfoCMIOB_ComputerExtendedChange(new CMIOB_ComputerExtended { Guid = aGuid });
                aAgent.InfoCMIOB_ConnectionChange(new CMIOB_Connection { eConnectionType = ConnectionType.lAdapter, DeviceID = sKey });
                aAgent.InfoCMIOB_TR64RouterChange(new CMIOB_TR64Router { Serialnumber = sKey });
                aAgent.InfoCMIOB_RASEntryChange(new CMIOB_RASEntry { Guid = aGuid, EntryName = "VPN" });
                aAgent.InfoCMIOB_MedienCenterChange(new CMIOB_MedienCenter { userName = sKey });
                aAgent.InfoCMIOB_WLanBssidChange(new CMIOB_WLanBssid { Bssid = sKey, DeviceID = "wlan0" });
                aAgent.InfoCMIOB_WLanProfileChange(new CMIOB_WLanProfile { Name = sKey, DeviceID = "wlan0" });
                aAgent.InfoCMIOB_UPnPDeviceChange(new CMIOB_UPnPDevice { UDN = sKey });
            };

            aReportAll();
            // A null name collects notices of every kind, so the next check can count ten calls
            // with ten distinct names.
            var aAdded = aManager.WaitFor(null, 10);
            Assert.Equal((10, 10), (aAdded.Count, aAdded.Select(aCall => aCall.Name).Distinct().Count()));
            // A first report is announced as lAdded, and the object the notice carries has a
            // signal count of 1 and isSignaled set.
            Assert.All(aAdded, aCall => Assert.Equal((SignalTyp.lAdded, 1, true), ((SignalTyp)aCall.Arg, aCall.Info.ContOfSignals, aCall.Info.isSignaled)));
            // The report left LastModifiedDateTime at its default, so a set value shows that the
            // back end stamps it.
            Assert.NotEqual(default(DateTime), ((CMIOB_MedienCenter)aAdded.Single(aCall => aCall.Name == "InfoCMIOB_MedienCenter").Info).LastModifiedDateTime);

            aReportAll();
            aAgent.InfoCMIOB_RASEntryChange(new CMIOB_RASEntry { Guid = aGuid, EntryName = "VPN2" });
            // The identical reports of the second pass raise no notice, so the eleventh notice is
            // the RAS entry change: EntryName going from VPN to VPN2 gives lChanged and a count of
            // 2.
            var aChanged = aManager.WaitFor(null, 11).Skip(10).Single();
            Assert.Equal(("InfoCMIOB_RASEntry", (object)SignalTyp.lChanged, 2, "VPN2"), (aChanged.Name, aChanged.Arg, aChanged.Info.ContOfSignals, ((CMIOB_RASEntry)aChanged.Info).EntryName));
        }

        [Fact]
        public void TheKeysMakeTwoReportsOneObjectOrTwo()
        {
            MioDatabase4Signal aInventory = Managers.MioDatabase4Signal;
            IManagMIOBSignals aImpl = Managers.ManagMIOBSignalsImplSingleton;
            string sKey = Guid.NewGuid().ToString();
            Guid aRASEntry = Guid.NewGuid();

            // An IP/MAC object is keyed by MacAddress and MACAddressNBUnitID together, so the same
            // MAC with unit 2 is a second object with its own count of 1.
            aImpl.InfoCMIOB_IPMacChange(new CMIOB_IPMac { MacAddress = sKey, MACAddressNBUnitID = 1 });
            aImpl.InfoCMIOB_IPMacChange(new CMIOB_IPMac { MacAddress = sKey, MACAddressNBUnitID = 2 });
            Assert.Equal(1, aInventory.FindCMIOB_IPMac(sKey, 2).ContOfSignals);
            Assert.NotSame(aInventory.FindCMIOB_IPMac(sKey, 1), aInventory.FindCMIOB_IPMac(sKey, 2));

            // A BSSID is keyed by Bssid plus DeviceID, so wlan1 makes a separate object.
            aImpl.InfoCMIOB_WLanBssidChange(new CMIOB_WLanBssid { Bssid = sKey, DeviceID = "wlan0" });
            aImpl.InfoCMIOB_WLanBssidChange(new CMIOB_WLanBssid { Bssid = sKey, DeviceID = "wlan1" });
            Assert.Equal(1, aInventory.FindCMIOB_WLanBssid(sKey, "wlan1").ContOfSignals);
            Assert.NotSame(aInventory.FindCMIOB_WLanBssid(sKey, "wlan0"), aInventory.FindCMIOB_WLanBssid(sKey, "wlan1"));

            // A connection is known by its adapter's DeviceID or by its RAS entry's Guid, as its type says.
            aImpl.InfoCMIOB_ConnectionChange(new CMIOB_Connection { eConnectionType = ConnectionType.lAdapter, DeviceID = sKey, RASEntryGuid = aRASEntry });
            // This report has the adapter connection's DeviceID, but as lRASEntry it is keyed by
            // the Guid, so it makes a new object and leaves the adapter one at a count of 1.
            aImpl.InfoCMIOB_ConnectionChange(new CMIOB_Connection { eConnectionType = ConnectionType.lRASEntry, DeviceID = sKey, RASEntryGuid = aRASEntry });
            // Same Guid with a new DeviceID changes that RAS connection: its count goes to 2 and
            // its DeviceID becomes ppp0.
            aImpl.InfoCMIOB_ConnectionChange(new CMIOB_Connection { eConnectionType = ConnectionType.lRASEntry, DeviceID = "ppp0", RASEntryGuid = aRASEntry });
            Assert.Equal(1, aInventory.FindCMIOB_Connection(ConnectionType.lAdapter, sKey).ContOfSignals);
            Assert.Equal(2, aInventory.FindCMIOB_Connection(ConnectionType.lRASEntry, aRASEntry.ToString()).ContOfSignals);
            Assert.Equal("ppp0", aInventory.FindCMIOB_Connection(ConnectionType.lRASEntry, aRASEntry.ToString()).DeviceID);
        }

        [Fact]
        public void OnlyADifferenceCountsAndTheBackEndsOwnMembersAreNotMerged()
        {
            IManagMIOBSignals aImpl = Managers.ManagMIOBSignalsImplSingleton;
            string sUser = Guid.NewGuid().ToString();

            aImpl.InfoCMIOB_MedienCenterChange(new CMIOB_MedienCenter { userName = sUser });
            CMIOB_MedienCenter aStored = Managers.MioDatabase4Signal.FindCMIOB_MedienCenter(sUser);
            DateTime aStamp = aStored.LastModifiedDateTime;
            // This report differs only in LastModifiedDateTime and ContOfSignals, which the back
            // end owns; neither is merged and nothing else differs, so the count stays 1 and the
            // stamp is unchanged.
            aImpl.InfoCMIOB_MedienCenterChange(new CMIOB_MedienCenter { userName = sUser, LastModifiedDateTime = new DateTime(2000, 1, 1), ContOfSignals = 7 });

            Assert.Equal((1, aStamp), (aStored.ContOfSignals, aStored.LastModifiedDateTime));
        }

        [Fact]
        public void ConcurrentReportsForOneKeyAnnounceItAddedOnceAndCountEach()
        {
            Recorder aManager = new Recorder();
            Manager(aManager);
            Guid aGuid = Guid.NewGuid();
            // The barrier releases all eight threads together, so their reports on one Guid race.
            Barrier aStart = new Barrier(8);
            // Each thread sends a distinct EntryName, VPN0 to VPN7, so every report differs from
            // what is stored and must count.
            List<Thread> aAgents = Enumerable.Range(0, 8).Select(i => new Thread(() => { aStart.SignalAndWait(); Managers.ManagMIOBSignalsImplSingleton.InfoCMIOB_RASEntryChange(new CMIOB_RASEntry { Guid = aGuid, EntryName = "VPN" + i }); })).ToList();

            aAgents.ForEach(aAgent => aAgent.Start());
            aAgents.ForEach(aAgent => aAgent.Join());

            var aNotices = aManager.WaitFor("InfoCMIOB_RASEntry", 8);
            // Exactly one of the eight notices is lAdded, and the stored count reaches 8.
            Assert.Equal((8, 1), (aNotices.Count, aNotices.Count(aCall => (SignalTyp)aCall.Arg == SignalTyp.lAdded)));
            Assert.Equal(8, Managers.MioDatabase4Signal.FindCMIOB_RASEntry(aGuid).ContOfSignals);
        }

        [Fact]
        public void AReportTheImplCannotHandleComesBackAsAFaultAndServingGoesOn()
        {
            // A null report makes the back end fail: the agent sees a FaultException and the
            // output gets a TRACE line naming the operation.
            string sOutput = Output(() => Assert.ThrowsAny<FaultException>(() => Agent(new Recorder()).InfoCMIOB_RASEntryChange(null)));

            Assert.Contains("TRACE: Exception in IManagMIOBSignals.InfoCMIOB_RASEntryChange", sOutput);
            // A new agent still gets lInited, so serving went on after the fault.
            Assert.Equal(ManagerState.lInited, Agent(new Recorder()).GetState());
        }

        [Fact]
        public void EveryManagementClientIsToldAndAGoneOneIsLoggedAndSkipped()
        {
            Recorder aFirst = new Recorder(), aSecond = new Recorder();
            // The handle Manager returns is what Gone takes later.
            IManagSignals aGone = Manager(aFirst);
            Manager(aSecond);

            Managers.ManagMIOBSignalsImplSingleton.InfoCMIOB_UPnPDeviceChange(new CMIOB_UPnPDevice { UDN = Guid.NewGuid().ToString() });
            Assert.Single(aFirst.WaitFor("InfoCMIOB_UPnPDevice", 1));
            Gone(aGone);
            string sOutput = Output(() => Managers.ManagMIOBSignalsImplSingleton.InfoCMIOB_UPnPDeviceChange(new CMIOB_UPnPDevice { UDN = Guid.NewGuid().ToString() }));

            // With the first client gone, the second still receives both notices and the output
            // names the failed callback.
            Assert.Equal(2, aSecond.WaitFor("InfoCMIOB_UPnPDevice", 2).Count);
            Assert.Contains("MInfraIS2Mgmt.ManagSignals.IManagSignalsCallback.InfoCMIOB_UPnPDevice ", sOutput);
        }
    }
}
