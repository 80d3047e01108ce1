/*
 * Equipment categories passed by value to the native refine functions.
 */
namespace LibRoz
{
    public enum EquipType
    {
        WeaponLv1,
        WeaponLv2,
        WeaponLv3,
        WeaponLv4,
        Armor,
    }
}
