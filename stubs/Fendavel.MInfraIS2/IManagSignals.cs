/*
 * Stand-in for the maker's contract library Fendavel.MInfraIS2, which is not to be had: the
 * management clients' service contract, through which they subscribe, and the one-way notices the
 * back end sends them, written from their callers.
 */
using System.ServiceModel;
using Fendavel.MInfraIS2.Info;

namespace Fendavel.MInfraIS2
{
    [ServiceContract(CallbackContract = typeof(IManagSignalsCallback))]
    public interface IManagSignals
    {
        [OperationContract] ManagerState GetState();
    }

    public interface IManagSignalsCallback
    {
        [OperationContract(IsOneWay = true)] void InfoCMIOB_Adapter(SignalTyp eSignalTyp, CMIOB_Adapter Adapter);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_IPMac(SignalTyp eSignalTyp, CMIOB_IPMac IPMac);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_ComputerExtended(SignalTyp eSignalTyp, CMIOB_ComputerExtended ComputerExtended);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_Connection(SignalTyp eSignalTyp, CMIOB_Connection Connection);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_TR64Router(SignalTyp eSignalTyp, CMIOB_TR64Router Router);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_RASEntry(SignalTyp eSignalTyp, CMIOB_RASEntry RASEntry);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_MedienCenter(SignalTyp eSignalTyp, CMIOB_MedienCenter MedienCenter);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_WLanBssid(SignalTyp eSignalTyp, CMIOB_WLanBssid WLanBssid);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_WLanProfile(SignalTyp eSignalTyp, CMIOB_WLanProfile WLanProfile);
        [OperationContract(IsOneWay = true)] void InfoCMIOB_UPnPDevice(SignalTyp eSignalTyp, CMIOB_UPnPDevice UPnPDevice);
        [OperationContract(IsOneWay = true)] void RequestAlive(ServiceState ServiceState);
    }
}
