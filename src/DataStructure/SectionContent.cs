/*
 * Holds one titled section of part data: a header, a DataTable of rows and a PartContentType tag.
 * The base class can wrap an existing table or clone another section. DocSectionContent starts
 * from an empty typed documents table and appends rows through AddDOCItem, as the BOM and
 * ECO-history sections do.
 */
using System.Data;
using OOXMLGenerator.Enums;

namespace OOXMLGenerator.DataStructure
{
    public class SectionContent
    {
        public string Header { get; set; }
        public DataTable Content { get; set; }
        public PartContentType Type { get; set; }

        public SectionContent() { }

        public SectionContent(string header, DataTable content, PartContentType type)
        {
            Header = header;
            // Copy takes both schema and rows, and AcceptChanges then marks every copied row
            // Unchanged, so the section starts with no pending edits; a null content throws here.
            Content = content.Copy();
            Content.AcceptChanges();
            Type = type;
        }

        public SectionContent(SectionContent sectionContent)
        {
            Header = sectionContent.Header;
            Content = sectionContent.Content.Copy();
            Content.AcceptChanges();
            Type = sectionContent.Type;
        }
    }

    public class DocSectionContent : SectionContent
    {
        public DocSectionContent()
        {
            Header = Properties.Resources.Header_Documents;
            Type = PartContentType.Documents;
            Content = new PartDataSet.PartDocumentsDataTable();
        }

        public DocSectionContent(string header)
        {
            Header = header;
            Type = PartContentType.Documents;
            Content = new PartDataSet.PartDocumentsDataTable();
        }

        public void AddDOCItem(int? sequence, string name, string revision)
        {
            PartDataSet.PartDocumentsRow docItem = (Content as PartDataSet.PartDocumentsDataTable).NewPartDocumentsRow();
            // A null sequence leaves sort_order unassigned; the document name is stored in
            // related_id.
            if (sequence != null)
                docItem.sort_order = sequence.Value;
            docItem.related_id = name;
            docItem.major_rev = revision;
            (Content as PartDataSet.PartDocumentsDataTable).AddPartDocumentsRow(docItem);
        }
    }
}
