/*
 * Builds a bill-of-materials section: a SectionContent whose Content is a typed PartBOM table and
 * whose Type is BillOfMaterials. Callers create it with the resource header or their own header,
 * then call AddBOMItem once per line, and rows are appended in call order.
 */
using OOXMLGenerator.Enums;
using OOXMLGenerator.Properties;

namespace OOXMLGenerator.DataStructure
{
    public class BOMSectionContent : SectionContent
    {
        public BOMSectionContent()
        {
            Header = Resources.Header_BillOfMaterials;
            Type = PartContentType.BillOfMaterials;
            Content = new PartDataSet.PartBOMDataTable();
        }

        public BOMSectionContent(string header)
        {
            Header = header;
            Type = PartContentType.BillOfMaterials;
            Content = new PartDataSet.PartBOMDataTable();
        }

        public void AddBOMItem(int? sequence, string partNumber, string name, string revision, double? quantity)
        {
            PartDataSet.PartBOMRow bomItem = (Content as PartDataSet.PartBOMDataTable).NewPartBOMRow();
            // A null sequence or quantity leaves that column unassigned in the new row instead of
            // writing a value.
            if (sequence != null)
                bomItem.sort_order = sequence.Value;
            bomItem.item_number = partNumber;
            bomItem.name = name;
            bomItem.major_rev = revision;
            if (quantity != null)
                bomItem.quantity = quantity.Value;
            (Content as PartDataSet.PartBOMDataTable).AddPartBOMRow(bomItem);
        }
    }
}
