/*
 * Names the part document members, with explicit values running from one to three.
 */
namespace OOXMLGenerator.Enums
{
    internal enum PartDocuments
    {
        sort_order = 1,
        related_id = 2,
        major_rev = 3
    }
}
