using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;
using ZalroRo.Application.Data;

namespace ZalroRo.Tests.AppData
{
    public class IndirectDataSettingTests
    {
        [Fact]
        public void AValueMatchingALaterCandidateIsAcceptedWithoutAForbiddenInputEvent()
        {
            var item = new IndirectDataSettingDataSet.DataGridItem("deg", "1") { Candidate = "0|1|2" };
            var forbidden = new List<string>();
            item.InputForbiddenValue += (sender, e) => forbidden.Add(e.PropertyName);

            item.Value = "2";
            Assert.Equal("2", item.Value);
            Assert.Empty(forbidden);

            // A value matching no candidate is refused with one event.
            item.Value = "5";
            Assert.Equal("2", item.Value);
            Assert.Equal(new[] { "5" }, forbidden);
        }

        [Fact]
        public void TheRawValueIsTheValueDividedByItsPrecision()
        {
            var item = new IndirectDataSettingDataSet.DataGridItem("deg", "1")
            {
                Precision = "0.5", MinValue = "0", MaxValue = "100",
            };
            item.Value = "1.5";
            Assert.Equal("1.5", item.Value);

            // Run apart so that a calculation that never ends fails the test instead of stalling the run.
            Task<int> read = Task.Run(() => item.GetRawValue());
            Assert.True(read.Wait(10000));
            Assert.Equal(3, read.Result);
        }
    }
}
