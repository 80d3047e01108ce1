using System.Linq;
using Xunit;

namespace LibRoz.Tests
{
    /// <summary>
    /// Refine calls the stand-in native library (stubs/libroz), built beside the tests. Armor
    /// succeeds for sure up to +4, then with 0.6 at +4.
    /// </summary>
    public sealed class RefineTests
    {
        const int precision = 9;

        [Fact]
        public void MaxLevel()
        {
            Assert.Equal(10u, Refine.MaxLevel);
        }

        [Fact]
        public void RefineProbabilityAtARiskyLevelForEachOre()
        {
            Assert.Equal(0.6, Refine.GetRefineProbability(EquipType.Armor, RefineReagent.Normal, 4), precision);
            Assert.Equal(1 - 0.4 * 0.4, Refine.GetRefineProbability(EquipType.Armor, RefineReagent.Enriched, 4), precision);
            Assert.Equal(0.6, Refine.GetRefineProbability(EquipType.Armor, RefineReagent.HighDensity, 4), precision);
            Assert.Equal(0.19, Refine.GetRefineProbability(EquipType.WeaponLv1, RefineReagent.Normal, 9), precision);
        }

        [Fact]
        public void TargetProbability()
        {
            // From any level below +5, only the attempt at +4 can fail.
            AssertAll(new[] { 0.6, 0.6, 0.6, 0.6, 0.6 }, Refine.GetTargetProbability(EquipType.Armor, 5));

            var blessed = new[] { false, false, false, false, true };
            AssertAll(new[] { 1.0, 1, 1, 1, 1 }, Refine.GetTargetProbability(EquipType.Armor, 5, blessings: blessed));
        }

        [Fact]
        public void TargetProbabilityWithAnAttemptLimit()
        {
            // Five attempts from +0 leave one blessed try at +4; from +3, four; from +4, five.
            var blessed = new[] { false, false, false, false, true };
            AssertAll(new[] { 0.6, 1 - 0.4 * 0.4, 1 - 0.4 * 0.4 * 0.4, 1 - 0.4 * 0.4 * 0.4 * 0.4, 1 - 0.4 * 0.4 * 0.4 * 0.4 * 0.4 },
                Refine.GetTargetProbability(EquipType.Armor, 5, 5, blessings: blessed));
        }

        [Fact]
        public void TargetProbabilityFullOutput()
        {
            var full = Refine.GetTargetProbability(EquipType.Armor, 5, fullOutput: true);
            var shortOutput = Refine.GetTargetProbability(EquipType.Armor, 5);

            // States +0 to +5 and broken, row by row from each state.
            Assert.Equal(7 * 7, full.Length);
            for (var from = 0; from < 7; ++from)
            {
                Assert.Equal(1, full.Skip(from * 7).Take(7).Sum(), precision);
            }
            AssertAll(shortOutput, Enumerable.Range(0, 5).Select(from => full[from * 7 + 5]).ToArray());
            Assert.Equal(0.4, full[0 * 7 + 6], precision);
            Assert.Equal(1, full[6 * 7 + 6], precision);
        }

        [Fact]
        public void TargetAverage()
        {
            // From +2, each item takes one attempt at +2, +3 and +4 and lasts with 0.6, so each
            // level sees 1 / 0.6 attempts on average.
            var average = Refine.GetTargetAverage(EquipType.Armor, 2, 5);

            Assert.Equal(5, average.Item1, precision);
            AssertAll(new[] { 0, 0, 1 / 0.6, 1 / 0.6, 1 / 0.6 }, average.Item2);
        }

        [Fact]
        public void ReagentsAndBlessingsArePaddedOrCutToTheTarget()
        {
            // A shorter array leaves the attempt at +4 with Normal ore and no blessing.
            AssertAll(new[] { 0.6, 0.6, 0.6, 0.6, 0.6 },
                Refine.GetTargetProbability(EquipType.Armor, 5, 0, new[] { RefineReagent.Enriched }, new[] { true }));

            var reagents = Enumerable.Repeat(RefineReagent.Enriched, 11).ToArray();
            Assert.Equal(0.84, Refine.GetTargetProbability(EquipType.Armor, 5, 0, reagents)[0], precision);
            var blessings = Enumerable.Repeat(true, 11).ToArray();
            AssertAll(new[] { 1.0, 1, 1, 1, 1 }, Refine.GetTargetProbability(EquipType.Armor, 5, 0, null, blessings));
        }

        [Fact]
        public void OutOfRangeLevelsGiveNull()
        {
            Assert.Null(Refine.GetTargetProbability(EquipType.Armor, 11));
            Assert.Null(Refine.GetTargetProbability(EquipType.Armor, 0));
            Assert.Null(Refine.GetTargetAverage(EquipType.Armor, 0, 11));
            Assert.Null(Refine.GetTargetAverage(EquipType.Armor, 5, 5));
        }

        static void AssertAll(double[] expected, double[] actual)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (var i = 0; i < expected.Length; ++i)
            {
                Assert.Equal(expected[i], actual[i], precision);
            }
        }
    }
}
