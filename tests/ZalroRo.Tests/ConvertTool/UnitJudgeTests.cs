/*
 * Checks UnitJudge.unitJudge against a small language table that holds the unit names and the P161
 * precision candidates. The table is set and the calls are made inside UiRunner.Run, and the
 * collected verdicts are compared only after the run returns.
 */
using System.Collections.Generic;
using ConvertTool_VPHtoVPV;
using Xunit;

namespace ZalroRo.Tests.ConvertTool
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, so this class never overlaps other
    /// tests that share the "CurrentDirectory" collection.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class UnitJudgeTests
    {
        [Fact]
        public void UnitAndPrecisionMustMatchAndTheMethodPicksTheSideToDrop()
        {
            var results = new List<int>();
            UiRunner.Run(messages =>
            {
                // FunctionCall.Language is shared static state, so setting it here replaces
                // whatever table an earlier test left in it.
                FunctionCall.Language = new Dictionary<string, string>
                {
                    { "settings.common_unit_setting_units", "pulse|mm|deg|inch|um|mdeg|User" },
                    { "parameter.A_DISC_candidate_P161.3", "1|0.1|0.01|0.001|0.0001|0.00001|0.000001|0.0000001" },
                };
                results.Add(UnitJudge.unitJudge("para", 1, 3, "1", "0.001"));  // same unit and precision
                results.Add(UnitJudge.unitJudge("para", 1, 3, "1", "0.01"));   // precision differs
                results.Add(UnitJudge.unitJudge("pro", 1, 3, "2", "0.001"));   // unit differs
                results.Add(UnitJudge.unitJudge("view", 1, 3, "2", "0.001"));  // other method: no verdict
                results.Add(UnitJudge.unitJudge("para", 0, 0, "x", "1"));      // unparsable unit reads as 0
            });
            // The verdicts are 0 when unit and precision match, 1 when only the precision differs
            // under "para", and 2 when the unit differs under "pro". A method name other than
            // those two gives 0, and so does a unit that does not parse.
            Assert.Equal(new[] { 0, 1, 2, 0, 0 }, results);
        }
    }
}
