/*
 * Builds one Innovator over the AML in Data, written to a temporary file on first use and then
 * shared by every test. Generate runs the report generator for a part id, asserts that it
 * succeeded, and opens the resulting package read-only. The extension methods read that workbook
 * back: they find its single worksheet, look up cells by reference, resolve their text, count rows
 * and collect section titles. Every helper assumes the workbook has exactly one worksheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aras.IOM;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OOXMLGenerator.DataStructure;
using OOXMLGenerator.Report;
using Xunit;

namespace OOXMLGenerator.Tests
{
    /// <summary>
    /// Joins the library as a caller does: the stand-in Innovator over a small AML file, then
    /// Generate, then the produced workbook read back.
    /// </summary>
    internal static class ReportFixture
    {
        // P1 is revision B of part 1000; P0 is its revision A, which shares config_id C1000.
        // E1 made P1 from P0; E2 touched the housing P2 only.
        public const string Data = @"<AML>
  <Item type='Part' id='P0'><item_number>1000</item_number><major_rev>A</major_rev><config_id>C1000</config_id></Item>
  <Item type='Part' id='P1'><keyed_name>1000</keyed_name><item_number>1000</item_number><name>Pump Assembly</name>
    <major_rev>B</major_rev><release_status>Released</release_status><state>Released</state>
    <release_date>2026-06-15T00:00:00</release_date><classification>Assembly</classification><unit>EA</unit>
    <make_buy>Make</make_buy><config_id>C1000</config_id></Item>
  <Item type='Part' id='P2'><keyed_name>HSG-200</keyed_name><item_number>HSG-200</item_number><name>Pump Housing</name>
    <major_rev>A</major_rev><release_status>Released</release_status><state>Released</state>
    <release_date>soon</release_date><classification>Component</classification><unit>EA</unit>
    <make_buy>Buy</make_buy><config_id>C200</config_id></Item>
  <Item type='Part' id='P3'><item_number>3000</item_number><name>Loose Part</name></Item>
  <Item type='Part BOM' id='B1'><source_id>P1</source_id><related_id>P2</related_id><sort_order>10</sort_order><quantity>2.5</quantity></Item>
  <Item type='Part BOM' id='B0'><source_id>P0</source_id><related_id>P3</related_id><sort_order>10</sort_order><quantity>1</quantity></Item>
  <Item type='Part BOM' id='B3'><source_id>P3</source_id><related_id>GONE</related_id><sort_order>5</sort_order></Item>
  <Item type='SPDoc' id='D1'><keyed_name>DOC-1 Drawing</keyed_name></Item>
  <Item type='Part SPDoc' id='S1'><source_id>P1</source_id><related_id>D1</related_id><sort_order>1</sort_order><major_rev>C</major_rev></Item>
  <Item type='Simple ECO' id='E1'><description>Stronger screws</description><state>Released</state><release_date>2026-06-15T12:00:00</release_date></Item>
  <Item type='Simple ECO' id='E2'><description>New casting</description><state>In Review</state></Item>
  <Item type='Affected Item' id='A1'><affected_id>P0</affected_id><new_item_id>P1</new_item_id></Item>
  <Item type='Affected Item' id='A2'><affected_id>P2</affected_id><new_item_id>P2</new_item_id></Item>
  <Item type='Simple ECO Affected Item' id='R1'><source_id>E1</source_id><related_id>A1</related_id></Item>
  <Item type='Simple ECO Affected Item' id='R2'><source_id>E2</source_id><related_id>A2</related_id></Item>
</AML>";

        /// <summary>
        /// Lazy writes the file and builds the Innovator only once, on first access. Its default
        /// thread-safe mode means tests running in parallel share that single instance.
        /// </summary>
        private static readonly Lazy<Innovator> innovator = new Lazy<Innovator>(() =>
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Data);
            return new Innovator(file);
        });

        public static Innovator Innovator
        {
            get { return innovator.Value; }
        }

        /// <summary>
        /// On failure, the generator's error text becomes the assertion message.
        /// </summary>
        public static SpreadsheetDocument Generate(string id, System.Drawing.Image logo = null, List<SectionContent> sections = null, bool append = false)
        {
            string error = null;
            Assert.True(ExcelReportGenerator.Generate(Innovator, id, logo, ref error, out Stream stream, sections, append), error);
            // The stream is rewound so that opening starts from the package's first byte, whatever
            // position Generate left it at. Passing false opens the package read-only.
            stream.Position = 0;
            return SpreadsheetDocument.Open(stream, false);
        }

        public static WorksheetPart Sheet(this SpreadsheetDocument document)
        {
            // Single throws when the workbook has zero or several worksheets, which makes that
            // assumption an assertion for every helper below.
            return document.WorkbookPart.WorksheetParts.Single();
        }

        public static Cell Cell(this SpreadsheetDocument document, string reference)
        {
            // The lookup returns null when no cell with that reference was written. Text then
            // turns that null into a null result.
            return document.Sheet().Worksheet.Descendants<Cell>().FirstOrDefault(c => c.CellReference == reference);
        }

        /// <summary>
        /// The cell's shown text: a shared string resolved, else the stored value; null when the
        /// cell is absent.
        /// </summary>
        public static string Text(this SpreadsheetDocument document, string reference)
        {
            Cell cell = document.Cell(reference);
            if (cell == null)
                return null;
            // A shared-string cell stores an index into the shared string table, which is parsed
            // and resolved to its text. Other cells, such as numbers and date serials like
            // "46188.5", return their stored value as written.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
                return document.WorkbookPart.SharedStringTablePart.SharedStringTable.ElementAt(int.Parse(cell.CellValue.Text)).InnerText;
            return cell.CellValue.Text;
        }

        public static int RowCount(this SpreadsheetDocument document)
        {
            // Counts Row elements, so the result is the number of rows actually written. It is not
            // the highest row number.
            return document.Sheet().Worksheet.Descendants<Row>().Count();
        }

        /// <summary>
        /// Section titles: the column A cells merged across A to I below the part header.
        /// </summary>
        public static List<string> SectionTitles(this SpreadsheetDocument document)
        {
            return document.Sheet().Worksheet.Descendants<MergeCell>()
                .Select(m => m.Reference.Value.Split(':'))
                .Where(r => r[0].StartsWith("A") && r[1].StartsWith("I") && r[0] != "A1")
                .Select(r => document.Text(r[0])).ToList();
        }
    }
}
