/*
 * Names the bill of materials members, with explicit values running from one to five.
 */
namespace OOXMLGenerator.Enums
{
    internal enum PartBOM
    {
        sort_order = 1,
        item_number = 2,
        name = 3,
        major_rev = 4,
        quantity = 5
    }
}
