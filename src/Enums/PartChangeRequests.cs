/*
 * Names the change request members, with explicit values running from one to four.
 */
namespace OOXMLGenerator.Enums
{
    internal enum PartChangeRequests
    {
        date = 1,
        requested = 2,
        description = 3,
        state = 4
    }
}
