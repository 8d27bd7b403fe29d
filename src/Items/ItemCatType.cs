/*
 * Sorts cat items into standard, modifier and gacha kinds, stored as sbyte.
 */
namespace Arms.Items
{
    public enum ItemCatType : sbyte
    {
        standard = 0,
        modifier = 1,
        gacha = 2,
    }
}
