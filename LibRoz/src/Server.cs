/*
 * Game servers; Rank sends the numeric value as gameServerNum.
 */
namespace LibRoz
{
    public enum Server
    {
        Mjolnir = 0,
        Brynhild = 1,
    }
}
