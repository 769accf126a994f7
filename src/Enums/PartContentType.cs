/*
 * Public enum naming four kinds of part content, with values numbered from one.
 */
namespace OOXMLGenerator.Enums
{
    public enum PartContentType
    {
        BillOfMaterials = 1,
        Documents = 2,
        ChangeRequests = 3,
        ECOHistory = 4
    }
}
