/*
 * The back end, started once for all tests through Program.Start on a port of their own, and the
 * duplex clients that the tests connect to it. Each client is aborted when its test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Fendavel.MInfraIS2;
using Fendavel.MInfraIS2.Info;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MInfraIS2Mgmt.Tests
{
    public abstract class BackEndTest : IDisposable
    {
        private const string BaseAddress = "net.tcp://localhost:18731/";
        private readonly List<ICommunicationObject> _Clients = new List<ICommunicationObject>();

        static BackEndTest()
        {
            Program.Start(BaseAddress);
        }

        protected IManagMIOBSignals Agent(Recorder aRecorder) { return Connect<IManagMIOBSignals>(aRecorder, "ManagMIOBSignals"); }

        /// <summary>
        /// A management client, subscribed by its GetState.
        /// </summary>
        protected IManagSignals Manager(Recorder aRecorder)
        {
            IManagSignals aManager = Connect<IManagSignals>(aRecorder, "ManagSignals");
            Assert.Equal(ManagerState.lInited, aManager.GetState());
            return aManager;
        }

        /// <summary>
        /// Gone, as a client that has gone away is, and given the back end a moment to see it.
        /// </summary>
        protected static void Gone(object aClient)
        {
            ((ICommunicationObject)aClient).Abort();
            Thread.Sleep(300);
        }

        protected static string Output(Action aAction)
        {
            TextWriter aConsole = Console.Out;
            StringWriter aOutput = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(aOutput));
            try { aAction(); }
            finally { Console.SetOut(aConsole); }
            return aOutput.ToString();
        }

        /// <summary>
        /// Mono's net.tcp listener can miss a connection that comes in just as it goes back to
        /// accepting, and that client then waits for ever; the pause lets it get there first.
        /// </summary>
        private T Connect<T>(Recorder aRecorder, string aService)
        {
            Thread.Sleep(200);
            T aClient = new DuplexChannelFactory<T>(new InstanceContext(aRecorder), new NetTcpBinding(SecurityMode.None), new EndpointAddress(BaseAddress + aService)).CreateChannel();
            _Clients.Add((ICommunicationObject)aClient);
            return aClient;
        }

        public void Dispose()
        {
            _Clients.ForEach(aClient => aClient.Abort());
        }
    }

    /// <summary>
    /// Records every callback a client receives.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class Recorder : IManagMIOBSignalsCallback, IManagSignalsCallback
    {
        private readonly List<(string Name, object Arg, CMIOB_Base Info)> _Calls = new List<(string, object, CMIOB_Base)>();

        /// <summary>
        /// The calls of that name (null: all) once there are aCount of them or 10 s have passed,
        /// and 300 ms more, so that a call too many is there to be seen.
        /// </summary>
        public List<(string Name, object Arg, CMIOB_Base Info)> WaitFor(string aName, int aCount)
        {
            DateTime aUntil = DateTime.Now.AddSeconds(10);
            lock (_Calls)
            {
                while (Calls(aName).Count < aCount && DateTime.Now < aUntil)
                {
                    Monitor.Wait(_Calls, 100);
                }
            }
            Thread.Sleep(300);
            lock (_Calls)
            {
                return Calls(aName);
            }
        }

        private List<(string Name, object Arg, CMIOB_Base Info)> Calls(string aName)
        {
            return _Calls.Where(aCall => aName == null || aCall.Name == aName).ToList();
        }

        private void Add(string aName, object aArg, CMIOB_Base aInfo = null)
        {
            lock (_Calls)
            {
                _Calls.Add((aName, aArg, aInfo));
                Monitor.PulseAll(_Calls);
            }
        }

        public void IsInited(ManagerState State) { Add("IsInited", State); }
        public void IsAlive() { Add("IsAlive", null); }
        public void RequestAlive(ServiceState ServiceState) { Add("RequestAlive", ServiceState); }
        public void InfoCMIOB_Adapter(SignalTyp eSignalTyp, CMIOB_Adapter Adapter) { Add("InfoCMIOB_Adapter", eSignalTyp, Adapter); }
        public void InfoCMIOB_IPMac(SignalTyp eSignalTyp, CMIOB_IPMac IPMac) { Add("InfoCMIOB_IPMac", eSignalTyp, IPMac); }
        public void InfoCMIOB_ComputerExtended(SignalTyp eSignalTyp, CMIOB_ComputerExtended ComputerExtended) { Add("InfoCMIOB_ComputerExtended", eSignalTyp, ComputerExtended); }
        public void InfoCMIOB_Connection(SignalTyp eSignalTyp, CMIOB_Connection Connection) { Add("InfoCMIOB_Connection", eSignalTyp, Connection); }
        public void InfoCMIOB_TR64Router(SignalTyp eSignalTyp, CMIOB_TR64Router Router) { Add("InfoCMIOB_TR64Router", eSignalTyp, Router); }
        public void InfoCMIOB_RASEntry(SignalTyp eSignalTyp, CMIOB_RASEntry RASEntry) { Add("InfoCMIOB_RASEntry", eSignalTyp, RASEntry); }
        public void InfoCMIOB_MedienCenter(SignalTyp eSignalTyp, CMIOB_MedienCenter MedienCenter) { Add("InfoCMIOB_MedienCenter", eSignalTyp, MedienCenter); }
        public void InfoCMIOB_WLanBssid(SignalTyp eSignalTyp, CMIOB_WLanBssid WLanBssid) { Add("InfoCMIOB_WLanBssid", eSignalTyp, WLanBssid); }
        public void InfoCMIOB_WLanProfile(SignalTyp eSignalTyp, CMIOB_WLanProfile WLanProfile) { Add("InfoCMIOB_WLanProfile", eSignalTyp, WLanProfile); }
        public void InfoCMIOB_UPnPDevice(SignalTyp eSignalTyp, CMIOB_UPnPDevice UPnPDevice) { Add("InfoCMIOB_UPnPDevice", eSignalTyp, UPnPDevice); }
    }
}
