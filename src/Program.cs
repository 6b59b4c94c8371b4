/*
 * The start: sets up the shared parts in Managers, opens the agents' service ManagMIOBSignals and
 * the management clients' service ManagSignals over net.tcp under the base address in App.config,
 * marks the inventory ready and serves until the process is stopped (Ctrl+C). Mono's net.tcp
 * listener takes its port for itself, so two hosts can't share it: both endpoints are opened in one
 * host, whose ManagSignals endpoint serves ManagSignalsIF.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Fendavel.MInfraIS2;
using Fendavel.MSystemHlp;
using MInfraIS2Mgmt.MIOBSignals;

namespace MInfraIS2Mgmt
{
    public static class Program
    {
        public static void Main()
        {
            string aBaseAddress = ConfigurationManager.AppSettings["BaseAddress"];
            Start(aBaseAddress);
            OutputHelper.WriteLine("MInfraIS2Mgmt listens on " + aBaseAddress + "ManagMIOBSignals and " + aBaseAddress + "ManagSignals; Ctrl+C stops it.");
            // Waits without reading the console, so that it also serves when started without one.
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Everything the back end needs before it serves; returns the open host.
        /// </summary>
        public static ServiceHost Start(string aBaseAddress)
        {
            Managers.MioDatabase4Signal = new MioDatabase4Signal();
            Managers.SrvManagSignalsCB = new ManagSignalsCallbackHandler();
            Managers.ManagMIOBSignalsImplSingleton = new ManagMIOBSignalsImpl();

            NetTcpBinding aBinding = new NetTcpBinding(SecurityMode.None);
            ServiceHost aHost = new ServiceHost(typeof(ManagMIOBSignalsIF), new Uri(aBaseAddress));
            aHost.AddServiceEndpoint(typeof(IManagMIOBSignals), aBinding, "ManagMIOBSignals");

            ServiceEndpoint aManagSignals = new ServiceEndpoint(ContractDescription.GetContract(typeof(IManagSignals)), aBinding,
                                                                new EndpointAddress(new Uri(new Uri(aBaseAddress), "ManagSignals")));
            aManagSignals.Behaviors.Add(new ManagSignalsEndpointBehavior());
            aHost.Description.Endpoints.Add(aManagSignals);
            aHost.Open();

            Managers.MioDatabase4Signal.SetInited();
            return aHost;
        }

        /// <summary>
        /// Has the endpoint it is added to serve ManagSignalsIF, its instances and its callbacks.
        /// </summary>
        private sealed class ManagSignalsEndpointBehavior : IEndpointBehavior, IInstanceProvider
        {
            /// <summary>
            /// Mono takes the callback contract from the runtime's Type and makes the host's
            /// service type unless an InstanceProvider is given.
            /// </summary>
            public void ApplyDispatchBehavior(ServiceEndpoint aEndpoint, EndpointDispatcher aEndpointDispatcher)
            {
                aEndpointDispatcher.DispatchRuntime.Type = typeof(ManagSignalsIF);
                aEndpointDispatcher.DispatchRuntime.InstanceProvider = this;
            }

            public object GetInstance(InstanceContext aInstanceContext) { return new ManagSignalsIF(); }
            public object GetInstance(InstanceContext aInstanceContext, Message aMessage) { return new ManagSignalsIF(); }
            public void ReleaseInstance(InstanceContext aInstanceContext, object aInstance) { }
            public void AddBindingParameters(ServiceEndpoint aEndpoint, BindingParameterCollection aParameters) { }
            public void ApplyClientBehavior(ServiceEndpoint aEndpoint, ClientRuntime aClientRuntime) { }
            public void Validate(ServiceEndpoint aEndpoint) { }
        }
    }
}
