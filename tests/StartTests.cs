/*
 * Checks that an agent connected to the started back end reads the lInited state.
 */
using Fendavel.MInfraIS2;
using Xunit;

namespace MInfraIS2Mgmt.Tests
{
    public class StartTests : BackEndTest
    {
        [Fact]
        public void AnAgentGetsInitedFromTheStartedBackEnd()
        {
            Assert.Equal(ManagerState.lInited, Agent(new Recorder()).GetState());
        }
    }
}
