/*
 * Reagent kinds for each level; Normal is zero, so padded arrays default to it.
 */
namespace LibRoz
{
    public enum RefineReagent
    {
        Normal = 0,
        Enriched = 1,
        HighDensity = 2,
    }
}
