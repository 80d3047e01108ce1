/*
 * Wraps refine calculations that the native libroz.dll exports, called through P/Invoke. The
 * public wrappers check targetLevel against MaxLevel and fit the optional reagent and blessing
 * arrays to exactly targetLevel entries. They allocate the output buffer that the native call
 * fills and turn a failing native result into null. Booleans cross the boundary as single bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace LibRoz
{
    public static class Refine
    {
        /// <summary>
        /// Called from native code on every MaxLevel read; the value is not cached.
        /// </summary>
        [DllImport("libroz.dll", EntryPoint = "rozRefineMaxLevel")]
        static extern uint GetMaxLevel();

        public static uint MaxLevel
        {
            get { return GetMaxLevel(); }
        }

        /// <summary>
        /// Public direct binding; the enum and uint arguments pass by value with no checks on this
        /// side.
        /// </summary>
        [DllImport("libroz.dll", EntryPoint = "rozRefineProb")]
        public static extern double GetRefineProbability(EquipType type, RefineReagent reagent, uint level);

        /// <summary>
        /// The native side fills output and reports success as a one-byte bool.
        /// </summary>
        [DllImport("libroz.dll", EntryPoint = "rozRefineTargetProb")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool GetTargetProbability(EquipType type, uint targetLevel, uint attempts, RefineReagent[] reagents, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]bool[] blessings, double[] output, bool fullOutput);

        /// <summary>
        /// Returns null when targetLevel exceeds MaxLevel or when the native call reports failure.
        /// </summary>
        public static double[] GetTargetProbability(EquipType type, uint targetLevel, uint attempts = 0, RefineReagent[] reagents = null, bool[] blessings = null, bool fullOutput = false)
        {
            if (targetLevel > MaxLevel)
                return null;

            RefineReagent[] safeReagents = null;
            bool[] safeBlessings = null;

            if (reagents != null)
            {
                // Longer input is truncated and shorter input is padded with Normal, the zero
                // value; 3 reagents with targetLevel 5 leave the last two Normal. Blessings are
                // padded with false the same way.
                safeReagents = new RefineReagent[targetLevel];
                Array.Copy(reagents, safeReagents, Math.Min(reagents.Length, targetLevel));
            }
            if (blessings != null)
            {
                safeBlessings = new bool[targetLevel];
                Array.Copy(blessings, safeBlessings, Math.Min(blessings.Length, targetLevel));
            }

            uint outputLength;
            if (fullOutput)
            {
                // Full output is a square with side targetLevel + 2, so targetLevel 10 gives 144
                // entries; otherwise there is one entry per level.
                outputLength = (targetLevel + 2) * (targetLevel + 2);
            }
            else
            {
                outputLength = targetLevel;
            }

            double[] probabilities = new double[outputLength];
            if (!GetTargetProbability(type, targetLevel, attempts, safeReagents, safeBlessings, probabilities, fullOutput))
                return null;

            return probabilities;
        }

        [DllImport("libroz.dll", EntryPoint = "rozRefineTargetAverage")]
        static extern double GetTargetAverage(EquipType type, uint startLevel, uint targetLevel, RefineReagent[] reagents, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)]bool[] blessings, double[] output);

        /// <summary>
        /// Returns the native overall average together with the per-level array it filled, or null
        /// when targetLevel exceeds MaxLevel.
        /// </summary>
        public static System.Tuple<double, double[]> GetTargetAverage(EquipType type, uint startLevel, uint targetLevel, RefineReagent[] reagents = null, bool[] blessings = null)
        {
            if (targetLevel > MaxLevel)
                return null;

            RefineReagent[] safeReagents = null;
            bool[] safeBlessings = null;

            if (reagents != null)
            {
                // The same truncating, zero-padding copy as in GetTargetProbability.
                safeReagents = new RefineReagent[targetLevel];
                Array.Copy(reagents, safeReagents, Math.Min(reagents.Length, targetLevel));
            }
            if (blessings != null)
            {
                safeBlessings = new bool[targetLevel];
                Array.Copy(blessings, safeBlessings, Math.Min(blessings.Length, targetLevel));
            }

            var averages = new double[targetLevel];
            var average = GetTargetAverage(type, startLevel, targetLevel, safeReagents, safeBlessings, averages);
            // A native result of exactly zero is treated as failure.
            if (average == 0)
                return null;

            return new Tuple<double, double[]>(average, averages);
        }
    }
}
