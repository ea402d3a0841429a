using System.Collections.Generic;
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
    }
}
