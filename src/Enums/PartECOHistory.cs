/*
 * Names the ECO history members, with explicit values running from one to four.
 */
namespace OOXMLGenerator.Enums
{
    internal enum PartECOHistory
    {
        major_rev = 1,
        description = 2,
        state = 3,
        release_date = 4
    }
}
