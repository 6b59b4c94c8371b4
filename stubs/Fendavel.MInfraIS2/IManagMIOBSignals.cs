/*
 * Stand-in for the maker's contract library Fendavel.MInfraIS2, which is not to be had: the agents'
 * service contract, its callback contract and the states they carry, written from their callers.
 */
using System.ServiceModel;
using Fendavel.MInfraIS2.Info;

namespace Fendavel.MInfraIS2
{
    public enum ManagerState { lInitialising, lInited }

    public enum ServiceState { lRunning, lStopped }

    public enum SignalTyp { lAdded, lChanged }

    [ServiceContract(CallbackContract = typeof(IManagMIOBSignalsCallback))]
    public interface IManagMIOBSignals
    {
        [OperationContract] void InfoCMIOB_AdapterChange(CMIOB_Adapter adapter);
        [OperationContract] void InfoCMIOB_IPMacChange(CMIOB_IPMac InfoCMIOB_IPMac);
        [OperationContract] void InfoCMIOB_ComputerExtendedChange(CMIOB_ComputerExtended cMIOB_ComputerExtended);
        [OperationContract] void InfoCMIOB_ConnectionChange(CMIOB_Connection CMIOB_Connection);
        [OperationContract] void InfoCMIOB_TR64RouterChange(CMIOB_TR64Router CMIOB_TR64Router);
        [OperationContract] void InfoCMIOB_RASEntryChange(CMIOB_RASEntry CMIOB_RASEntry);
        [OperationContract] void InfoCMIOB_MedienCenterChange(CMIOB_MedienCenter CMIOB_MedienCenter);
        [OperationContract] void InfoCMIOB_WLanBssidChange(CMIOB_WLanBssid CMIOB_WLanBssid);
        [OperationContract] void InfoCMIOB_WLanProfileChange(CMIOB_WLanProfile InfoCMIOB_WLanProfile);
        [OperationContract] void InfoCMIOB_UPnPDeviceChange(CMIOB_UPnPDevice CMIOB_UPnPDevice);
        [OperationContract] ManagerState GetState();
        [OperationContract] ManagerState GetAlive(bool WithCallback, ServiceState ServiceState);
    }

    /// <summary>
    /// One-way, since the back end calls it from inside a request.
    /// </summary>
    public interface IManagMIOBSignalsCallback
    {
        [OperationContract(IsOneWay = true)] void IsInited(ManagerState State);
        [OperationContract(IsOneWay = true)] void IsAlive();
    }
}
