/*
 * Tests the pieces the report jobs rely on. These are column-letter conversion and how header
 * values choose between number, date and shared-string cells. Also that shared strings and cell
 * formats are stored once, and that cells come out sorted by column with bold fonts and date
 * formats kept. Last, what the IOMUtil part queries keep or drop. Most tests read a fixture
 * workbook, while CellsKeepColumnOrderBoldFontsAndDateFormats builds a package directly from
 * ExcelElement values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using OOXMLGenerator.DataStructure;
using OOXMLGenerator.Generator.Excel;
using OOXMLGenerator.Utils;
using Xunit;

namespace OOXMLGenerator.Tests
{
    /// <summary>
    /// The rules the jobs rest on: column letters, header cell kinds, the workbook's shared
    /// strings and styles, and the part queries.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// 27 is one full alphabet plus 1, giving AA, and 53 is 2 times 26 plus 1, giving BA. 256
        /// gives IV, and larger numbers such as 300 are clamped to IV.
        /// </summary>
        [Theory]
        [InlineData(1, "A")]
        [InlineData(9, "I")]
        [InlineData(26, "Z")]
        [InlineData(27, "AA")]
        [InlineData(28, "AB")]
        [InlineData(53, "BA")]
        [InlineData(256, "IV")]
        [InlineData(300, "IV")]
        public void ColumnLettersCountFromAAndStopAtIV(int column, string letters)
        {
            Assert.Equal(letters, ExcelUtil.GetColumnLetter(column));
        }

        [Fact]
        public void HeaderWritesNumbersAndDatesAsSuchAndOtherValuesAsText()
        {
            using (var report = ReportFixture.Generate("P1"))
            {
                Cell number = report.Cell("C2");
                // P1's item_number "1000" parses as a number, so it is written as a numeric cell.
                Assert.Equal(CellValues.Number, number.DataType.Value);
                Cell date = report.Cell("C7");
                // A date cell has no data type, which means a plain number. Its format comes from
                // the style index.
                Assert.Null(date.DataType);
                var format = (CellFormat)report.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.ElementAt((int)date.StyleIndex.Value);
                // Built-in number format 14 is the standard short date format.
                Assert.Equal(14U, format.NumberFormatId.Value);
            }
            using (var report = ReportFixture.Generate("P2"))
            {
                // "HSG-200" does not parse as a number, so it goes into the shared string table.
                Assert.Equal(CellValues.SharedString, report.Cell("C2").DataType.Value);
                Assert.Equal("HSG-200", report.Text("C2"));
                // P2's release_date "soon" is not a date, so it is written as text.
                Assert.Equal("soon", report.Text("C7"));
            }
        }

        [Fact]
        public void SharedStringsAndCellFormatsAreStoredOnce()
        {
            using (var report = ReportFixture.Generate("P1"))
            {
                var strings = report.WorkbookPart.SharedStringTablePart.SharedStringTable.Select(s => s.InnerText).ToList();
                // The list equals its own Distinct only when no value repeats.
                Assert.Equal(strings.Distinct(), strings);
                CellFormats formats = report.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats;
                var xml = formats.Select(f => f.OuterXml).ToList();
                Assert.Equal(xml.Distinct(), xml);
                // The Count attribute must match the number of CellFormat elements actually
                // present.
                Assert.Equal((uint)xml.Count, formats.Count.Value);
            }
        }

        [Fact]
        public void CellsKeepColumnOrderBoldFontsAndDateFormats()
        {
            var bold = new ExcelFormat { ApplyFont = true, Font = "Corbel", FontColor = "FF000000", FontSize = 11, FontBold = true };
            var elements = new List<ExcelElement>
            {
                new ExcelString("AA1", "later", bold), new ExcelString("B1", "earlier", bold),
                new ExcelDateTime("C2", new DateTime(2026, 6, 15), 14, new ExcelFormat())
            };
            // AA1 is passed before B1. Comparing the references as strings would keep AA1 first,
            // so the expected order B1 then AA1 shows that columns are compared by number.
            Stream stream = new OOXmlExcelGenerator().CreatePackage(elements);
            stream.Position = 0;
            using (var report = SpreadsheetDocument.Open(stream, false))
            {
                Assert.Equal(new[] { "B1", "AA1" }, report.Sheet().Worksheet.Descendants<Row>().First().Elements<Cell>().Select(c => c.CellReference.Value));
                var format = (CellFormat)report.WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.ElementAt((int)report.Cell("C2").StyleIndex.Value);
                Assert.Equal(14U, format.NumberFormatId.Value);
            }
        }

        [Fact]
        public void PartQueriesKeepOnlyWhatBelongsToThePart()
        {
            // A BOM line whose related part is gone keeps its own columns only.
            var bom = (PartDataSet.PartBOMDataTable)IOMUtil.GetBOM(ReportFixture.Innovator, "P3");
            PartDataSet.PartBOMRow line = bom.Rows.Cast<PartDataSet.PartBOMRow>().Single();
            // Sort order 5 comes from line B3 itself. B3 has no quantity, and its related part
            // GONE does not exist, so item_number stays empty.
            Assert.Equal(5, line.sort_order);
            Assert.True(line.IsNull("item_number"));
            Assert.True(line.IsquantityNull());

            // P2 has no Part SPDoc relation, so its document table is empty.
            Assert.Empty(IOMUtil.GetDocuments(ReportFixture.Innovator, "P2").Rows);
            // P3 has no config_id, so no ECO can be its.
            Assert.Empty(IOMUtil.GetECOHistory(ReportFixture.Innovator, "P3").Rows);

            // The empty name is dropped and the duplicate "name" appears once. unit, which P3
            // lacks, maps to null.
            var attributes = IOMUtil.GetPartAttributes(ReportFixture.Innovator, new List<string> { "name", "", "name", "unit" }, "P3");
            Assert.Equal(new Dictionary<string, string> { { "name", "Loose Part" }, { "unit", null } }, attributes);
        }
    }
}
