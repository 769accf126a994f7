/*
 * Names the part attributes; with no explicit values, item_number is zero and each later member is
 * one higher.
 */
namespace OOXMLGenerator.Enums
{
    internal enum PartAttributes
    {
        item_number,
        name,
        major_rev,
        release_status,
        state,
        release_date,
        classification,
        unit,
        make_buy
    }
}
