/*
 * Checks how agent requests fan out. Each GetState tells every connected agent IsInited once.
 * GetAlive from an agent pings every agent with IsAlive, and GetAlive on the implementation asks
 * management clients through RequestAlive. A gone agent is logged while the others are still
 * served.
 */
using Fendavel.MInfraIS2;
using Xunit;

namespace MInfraIS2Mgmt.Tests
{
    public class SubscriberTests : BackEndTest
    {
        [Fact]
        public void EveryRequestTellsEachAgentOnceAndGetAlivePingsThem()
        {
            Recorder aFirst = new Recorder(), aSecond = new Recorder();
            IManagMIOBSignals aFirstAgent = Agent(aFirst), aSecondAgent = Agent(aSecond);

            Assert.Equal(ManagerState.lInited, aFirstAgent.GetState());
            aFirstAgent.GetState();
            aFirstAgent.GetState();
            Assert.Equal(3, aFirst.WaitFor("IsInited", 3).Count);
            // The first agent's three requests gave it three IsInited calls; the second agent's
            // request makes a fourth, so each request reaches every agent, not only the caller.
            aSecondAgent.GetState();
            Assert.Equal(4, aFirst.WaitFor("IsInited", 4).Count);
            Assert.Equal(ManagerState.lInited, Assert.Single(aSecond.WaitFor("IsInited", 1)).Arg);

            Assert.Equal(ManagerState.lInitialising, aSecondAgent.GetAlive(true, ServiceState.lRunning));
            Assert.Single(aFirst.WaitFor("IsAlive", 1));
            Assert.Single(aSecond.WaitFor("IsAlive", 1));
        }

        [Fact]
        public void AGoneAgentIsLoggedAndTheOthersAreStillServed()
        {
            Recorder aStaying = new Recorder();
            IManagMIOBSignals aGone = Agent(new Recorder()), aStayingAgent = Agent(aStaying);
            aGone.GetState();
            Gone(aGone);

            // The output records the failed IsInited callback to the gone agent, while GetAlive
            // still answers and the staying agent gets its notices.
            string sOutput = Output(() => Assert.Equal(ManagerState.lInitialising, aStayingAgent.GetAlive(true, ServiceState.lRunning)));

            Assert.Single(aStaying.WaitFor("IsInited", 1));
            Assert.Single(aStaying.WaitFor("IsAlive", 1));
            Assert.Contains("MInfraIS2Mgmt.ManagMIOBSignals.IManagMIOBSignalsCallback.IsInited ", sOutput);
        }

        [Fact]
        public void GetAliveOfTheImplAnswersTheInventorysStateAndAsksTheManagementClients()
        {
            Recorder aManager = new Recorder();
            Manager(aManager);

            // The implementation answers lInited and passes the given ServiceState, lStopped, on
            // to the management client.
            Assert.Equal(ManagerState.lInited, Managers.ManagMIOBSignalsImplSingleton.GetAlive(true, ServiceState.lStopped));

            Assert.Equal(ServiceState.lStopped, Assert.Single(aManager.WaitFor("RequestAlive", 1)).Arg);
        }
    }
}
