/*
 * Each test produces a workbook through the fixture's Generate and checks cells by reference. The
 * layout it relies on is part header rows 2 to 10, then three rows for each section: a title row,
 * a caption row and the first data row. With the three queried sections, titles therefore land on
 * rows 11, 14 and 17, and data on rows 13, 16 and 19. Two tests also check what the generator does
 * with a logo, with caller-built sections, and with failing input.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using OOXMLGenerator.DataStructure;
using OOXMLGenerator.Enums;
using OOXMLGenerator.Report;
using Xunit;

namespace OOXMLGenerator.Tests
{
    /// <summary>
    /// One test a job of the library, through ExcelReportGenerator.Generate.
    /// </summary>
    public class ReportJobTests
    {
        [Fact]
        public void PartReportShowsHeaderBomDocumentsAndTheEcosOfThisPart()
        {
            using (var report = ReportFixture.Generate("P1"))
            {
                Assert.Equal("Part Number", report.Text("A2"));
                Assert.Equal("1000", report.Text("C2"));
                Assert.Equal("Pump Assembly", report.Text("C3"));
                // make_buy sits on row 10, the last header row, which is why the first section
                // title is on row 11.
                Assert.Equal("Make", report.Text("C10"));

                Assert.Equal(new[] { "Bill of Materials", "Documents", "ECO History" }, report.SectionTitles());
                // Bill of Materials: title on row 11, captions on 12, one line from the related part.
                Assert.Equal(new[] { "Sequence", "Part Number", "Name", "Revision", "Quantity" },
                    new[] { "A12", "B12", "D12", "H12", "I12" }.Select(report.Text));
                // The quantity 2.5 comes from BOM line B1, while the part number, name and
                // revision come from its related part P2. B0 belongs to P0, so it is not listed.
                Assert.Equal(new[] { "10", "HSG-200", "Pump Housing", "A", "2.5" },
                    new[] { "A13", "B13", "D13", "H13", "I13" }.Select(report.Text));
                // The sequence and the revision C come from the Part SPDoc relation S1, not from
                // document D1. D1 supplies only the name, through its keyed_name.
                Assert.Equal(new[] { "1", "DOC-1 Drawing", "C" }, new[] { "A16", "B16", "H16" }.Select(report.Text));
                // Only E1 made a revision of this part; it shows the new revision, B.
                Assert.Equal(new[] { "B", "Stronger screws", "Released" }, new[] { "A19", "B19", "G19" }.Select(report.Text));
                // The release date is written as a spreadsheet serial day number, and the .5 is
                // E1's noon time of day.
                Assert.Equal("46188.5", report.Text("H19"));
                // Nineteen rows: ten header rows, then three rows for each of the three sections.
                Assert.Equal(19, report.RowCount());
            }
            // A comma-decimal culture changes neither the quantity read nor the values written.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so any culture-dependent parsing or
            // formatting would give "2,5" instead of "2.5".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var report = ReportFixture.Generate("P1"))
                    Assert.Equal(new[] { "2.5", "46188.5" }, new[] { "I13", "H19" }.Select(report.Text));
            }
            finally
            {
                // Restoring the culture in finally keeps later tests on this thread unaffected,
                // even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void CallerSectionsFollowTheQueriedSectionOfTheirType()
        {
            // The caller's sections are given in an order unlike the report's, to show that
            // placement follows their type, not their list position.
            var sections = new List<SectionContent>
            {
                new ECOHSectionContent("Caller ECOs"), new CRSectionContent("Caller CRs"), new BOMSectionContent("Caller BOM")
            };
            using (var report = ReportFixture.Generate("P1", sections: sections, append: true))
            {
                // Caller CRs lands between Documents and ECO History, even though P1 has no
                // queried change-request section.
                Assert.Equal(new[] { "Bill of Materials", "Caller BOM", "Documents", "Caller CRs", "ECO History", "Caller ECOs" },
                    report.SectionTitles());
            }
        }

        [Fact]
        public void CallerSectionsAloneReplaceTheQueriedOnes()
        {
            // DocSectionContent's default heading is "Documents", as the title check below
            // expects.
            var documents = new DocSectionContent();
            documents.AddDOCItem(3, "Manual", "D");
            // Without append, the caller's sections replace the queried ones, but the part header
            // is still read from P1.
            using (var report = ReportFixture.Generate("P1", sections: new List<SectionContent> { documents }))
            {
                Assert.Equal("Pump Assembly", report.Text("C3"));
                Assert.Equal(new[] { "Documents" }, report.SectionTitles());
                Assert.Equal(new[] { "3", "Manual", "D" }, new[] { "A13", "B13", "H13" }.Select(report.Text));
                // The only section starts at row 11, so its single line is row 13 and the sheet
                // ends there.
                Assert.Equal(13, report.RowCount());
            }
        }

        [Fact]
        public void LogoIsPlacedAsAPictureOnlyWhenGiven()
        {
            // A 4 by 4 PNG is built in memory. The png stream stays open because Image.FromStream
            // reads from it.
            var png = new MemoryStream();
            using (var bitmap = new Bitmap(4, 4))
                bitmap.Save(png, ImageFormat.Png);
            using (Image logo = Image.FromStream(png))
            using (var report = ReportFixture.Generate("P1", logo))
            {
                DrawingsPart drawing = report.Sheet().DrawingsPart;
                Assert.Single(drawing.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture>());
                // Anchored from E1 to H9; markers count columns and rows from zero.
                var anchor = drawing.WorksheetDrawing.Descendants<DocumentFormat.OpenXml.Drawing.Spreadsheet.TwoCellAnchor>().Single();
                // E1 is column 4 and row 0 counted from zero, and H9 is column 7 and row 8.
                Assert.Equal(new[] { "4", "0", "7", "8" }, new[] { anchor.FromMarker.ColumnId.Text, anchor.FromMarker.RowId.Text,
                    anchor.ToMarker.ColumnId.Text, anchor.ToMarker.RowId.Text });
                // The image part must hold exactly the bytes of the PNG that was passed in.
                Assert.Equal(png.ToArray(), ReadAll(drawing.ImageParts.Single().GetStream()));
            }
            using (var report = ReportFixture.Generate("P1"))
                Assert.Null(report.Sheet().DrawingsPart);
        }

        [Fact]
        public void SectionsBuiltInCodeTakeDefaultOrGivenHeadingsAndLeaveMissingValuesEmpty()
        {
            var bom = new BOMSectionContent();
            // Passing null for sort_order and quantity leaves those cells empty.
            bom.AddBOMItem(null, "X-1", "Bolt", "A", null);
            // The copy constructor takes the rows that exist at this moment, so the Nut line added
            // next stays out of the copy.
            var copied = new SectionContent(bom);
            bom.AddBOMItem(2, "X-2", "Nut", "A", 4);
            var requests = new CRSectionContent("Open requests");
            requests.AddCRItem(null, "QA", "Check torque", "New");
            var ecos = new ECOHSectionContent();
            ecos.AddECOHItem("C", "Next", "Draft", null);
            var sections = new List<SectionContent> { copied, requests, ecos };
            using (var report = ReportFixture.Generate("P1", sections: sections))
            {
                Assert.Equal(new[] { "Bill of Materials", "Open requests", "ECO History" }, report.SectionTitles());
                // The copy holds only the row added before it was made.
                Assert.Equal(new[] { "", "X-1", "Bolt", "" }, new[] { "A13", "B13", "D13", "I13" }.Select(report.Text));
                Assert.Equal(new[] { "", "QA", "Check torque" }, new[] { "A16", "B16", "D16" }.Select(report.Text));
                // A null release date leaves H19 empty.
                Assert.Equal(new[] { "C", "Draft", "" }, new[] { "A19", "G19", "H19" }.Select(report.Text));
                Assert.Equal(19, report.RowCount());
            }
        }

        [Fact]
        public void FailuresAreReportedNotThrown()
        {
            string error = null;
            // A null Innovator makes Generate return false with error text, rather than throw.
            Assert.False(ExcelReportGenerator.Generate(null, "P1", null, ref error, out Stream stream, null, false));
            Assert.False(string.IsNullOrEmpty(error));

            error = null;
            // A plain DataTable is not one of the typed PartDataSet tables. Generate must report
            // this through the error text instead of crashing.
            var untyped = new DataTable();
            untyped.Columns.Add("item_number");
            var sections = new List<SectionContent> { new SectionContent("Loose", untyped, PartContentType.BillOfMaterials) };
            Assert.False(ExcelReportGenerator.Generate(ReportFixture.Innovator, "P1", null, ref error, out stream, sections, false));
            Assert.False(string.IsNullOrEmpty(error));
        }

        private static byte[] ReadAll(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            return bytes.ToArray();
        }
    }
}
