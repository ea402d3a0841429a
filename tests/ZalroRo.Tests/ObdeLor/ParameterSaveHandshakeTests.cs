using Xunit;
using ZalroRo.Application.Data;

namespace ZalroRo.Tests.ObdeLor
{
    /// <summary>
    /// The ObdeLor wizard (048 WizardViewModel) and its window (049 WizardWindow) hand the parameter
    /// save over through ObdeLorData.ParaStatus, each under its own names for the states.
    /// </summary>
    public class ParameterSaveHandshakeTests
    {
        [Fact]
        public void WindowStartsOnWizardRequestAndWizardSeesItsResult()
        {
            var nd = new ObdeLorData();
            // Wizard, ParaReceiveWait: only an idle status turns into a request.
            Assert.True(nd.ParaStatus == ObdeLorData.pStatus.before || nd.ParaStatus == ObdeLorData.pStatus.done);
            nd.ParaStatus = ObdeLorData.pStatus.readStart;
            // WizardWindow.parameterDataReceive starts only at START, and marks the receive.
            Assert.False(nd.ParaStatus != ObdeLorData.pStatus.START);
            nd.ParaStatus = ObdeLorData.pStatus.PARAMETER_RECEIVING;
            Assert.False(nd.ParaStatusMatch());
            nd.ParaStatus = ObdeLorData.pStatus.PARAMETER_OK;
            // Wizard, Check_Savestatus: ended ends the wait with success.
            Assert.Equal(ObdeLorData.pStatus.ended, nd.ParaStatus);
            nd.ParaStatus = ObdeLorData.pStatus.FILE_OUTPUT_ERROR;
            Assert.Equal(ObdeLorData.pStatus.interrupted, nd.ParaStatus);
        }

        [Fact]
        public void WizardStepResetIsStepZero()
        {
            var nd = new ObdeLorData();
            nd.NiEATstep = ObdeLorData.step.SweepFR;
            nd.NiEATstepMatch();
            // The wizard "sets NiEATstep to 0" when a run ends; the window treats that as not started.
            nd.NiEATstep = ObdeLorData.step.NoStep;
            Assert.Equal(0, (int)nd.NiEATstep);
            Assert.Equal(ObdeLorData.step.NONE, nd.NiEATstep);
            Assert.False(nd.NiEATstepMatch());
        }
    }
}
