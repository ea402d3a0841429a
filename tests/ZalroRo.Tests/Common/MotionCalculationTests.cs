using Xunit;
using ZalroRo.Common.Utility;

namespace ZalroRo.Tests.Common
{
    public class MotionCalculationTests
    {
        private static MotionCalculation.MotionSetting Setting(double s, double t3, double t5)
        {
            var setting = new MotionCalculation.MotionSetting
            {
                jm = 0.00039, ja = 0.30039, s = s, ttar = 0.5, t_s = 0.5, v0 = 1800, n0 = 5, tm = 4.2, tpm = 10.5,
                t_3 = t3, t_5 = t5,
            };
            MotionCalculation.MotionSettingCalc(setting);
            return setting;
        }

        [Fact]
        public void InterferenceAvoidanceAndPositioningCompletionTimesAreAddedToTheCycle()
        {
            // 360 deg is a short move (no constant-speed part); 36000 deg holds v0 for a while.
            var shortPlain = Setting(360, 0, 0);
            var shortWith = Setting(360, 0.2, 0.1);
            Assert.Equal(shortPlain.t_1 + 0.3, shortWith.t_1, 10);
            Assert.Equal(shortWith.t_1 + 0.5, shortWith.tt_1, 10);

            var longPlain = Setting(36000, 0, 0);
            var longWith = Setting(36000, 0.2, 0.1);
            Assert.Equal(longPlain.t + 0.3, longWith.t, 10);
            Assert.Equal(longWith.t + 0.5, longWith.tt, 10);
            // The added segments carry running torque, so the RMS torque over the longer cycle changes.
            Assert.NotEqual(longPlain.trms, longWith.trms);
        }
    }
}
