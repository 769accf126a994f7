/*
 * Builds the parts of a minimal spreadsheet package and embeds pictures in its worksheet.
 * CreateParts creates a workbook with one sheet, fills the worksheet through
 * GenerateWorksheetPart1Content, and adds a default stylesheet; SetPackageProperties stamps the
 * core properties. InsertImage finds or creates the worksheet's drawings part,
 * GenerateDrawingsPart1Content appends a two-cell anchored picture that refers to a relationship
 * id, and GenerateImagePart1Content fills an image part under that id with bytes decoded from
 * base64. The picid counter is passed by reference, so it is shared across pictures. CreateParts
 * must run before InsertImage, because InsertImage appends to the worksheet tree that CreateParts
 * builds.
 */
namespace OOXMLGenerator.Generator.Excel
{
    using System;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Drawing;
    using DocumentFormat.OpenXml.Drawing.Spreadsheet;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using System.IO;
    using System.Text.RegularExpressions;
    internal partial class OOXmlExcelGenerator
    {
        /// <summary>
        /// Builds an empty worksheet with no rows: its dimension covers only A1, its single view is
        /// the selected tab on workbook view 0, and its page margins and header or footer distances
        /// are in inches.
        /// </summary>
        private void GenerateWorksheetPart1Content(WorksheetPart worksheetPart1)
        {
            Worksheet worksheet1 = new Worksheet();
            worksheet1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            SheetDimension sheetDimension1 = new SheetDimension();
            sheetDimension1.Reference = "A1";
            SheetViews sheetViews1 = new SheetViews();
            SheetView sheetView1 = new SheetView();
            sheetView1.TabSelected = true;
            sheetView1.WorkbookViewId = 0;
            sheetViews1.Append(sheetView1);
            MergeCells mergeCells1 = new MergeCells();
            mergeCells1.Count = 0;
            Columns columns1 = new Columns();
            SheetFormatProperties sheetFormatProperties1 = new SheetFormatProperties();
            sheetFormatProperties1.DefaultRowHeight = 12.75;
            SheetData sheetData1 = new SheetData();
            PhoneticProperties phoneticProperties1 = new PhoneticProperties();
            phoneticProperties1.FontId = 0;
            phoneticProperties1.Type = PhoneticValues.NoConversion;
            PageMargins pageMargins1 = new PageMargins();
            pageMargins1.Left = 0.75;
            pageMargins1.Right = 0.75;
            pageMargins1.Top = 1;
            pageMargins1.Bottom = 1;
            pageMargins1.Header = 0.5;
            pageMargins1.Footer = 0.5;
            HeaderFooter headerFooter1 = new HeaderFooter();
            headerFooter1.AlignWithMargins = false;
            // The children are appended in the sequence the SpreadsheetML worksheet schema
            // prescribes, so a new element must be inserted at its schema position rather than
            // simply appended at the end.
            worksheet1.Append(sheetDimension1);
            worksheet1.Append(sheetViews1);
            worksheet1.Append(sheetFormatProperties1);
            worksheet1.Append(columns1);
            worksheet1.Append(sheetData1);
            worksheet1.Append(mergeCells1);
            worksheet1.Append(phoneticProperties1);
            worksheet1.Append(pageMargins1);
            worksheet1.Append(headerFooter1);
            // Assigning Worksheet binds the tree to the part. InsertImage later appends a Drawing
            // to this same tree, and it lands after HeaderFooter, which is where the schema places
            // it.
            worksheetPart1.Worksheet = worksheet1;
        }

        private void CreateParts(SpreadsheetDocument document)
        {
            // One workbook holding the sheet "Sheet1", whose id points at the worksheet part that
            // GenerateWorksheetPart1Content fills, and a styles part with the defaults at index 0
            // that the Insert*Item methods scan and extend.
            WorkbookPart workbookPart1 = document.AddWorkbookPart();
            Workbook workbook1 = new Workbook();
            workbook1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            Sheets sheets1 = new Sheets();
            // The sheet's Id must equal the relationship id passed to AddNewPart below. These ids
            // are scoped to the workbook part, so they don't clash with the rId1 that a worksheet
            // uses for its own drawing.
            sheets1.Append(new Sheet() { Name = "Sheet1", SheetId = 1U, Id = "rId1" });
            workbook1.Append(sheets1);
            workbookPart1.Workbook = workbook1;

            WorksheetPart worksheetPart1 = workbookPart1.AddNewPart<WorksheetPart>("rId1");
            GenerateWorksheetPart1Content(worksheetPart1);

            WorkbookStylesPart workbookStylesPart1 = workbookPart1.AddNewPart<WorkbookStylesPart>("rId2");
            Stylesheet stylesheet1 = new Stylesheet();
            // Every list carries its Count, since the Insert*Item methods raise it by hand.
            DocumentFormat.OpenXml.Spreadsheet.Fonts fonts1 = new DocumentFormat.OpenXml.Spreadsheet.Fonts() { Count = 1U };
            DocumentFormat.OpenXml.Spreadsheet.Font font1 = new DocumentFormat.OpenXml.Spreadsheet.Font();
            // The default font is 10-point Arial in opaque black, with the colour given as ARGB.
            // It sits at index 0, and both default formats point to it.
            font1.Append(new FontSize() { Val = 10D });
            font1.Append(new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = "FF000000" });
            font1.Append(new FontName() { Val = "Arial" });
            fonts1.Append(font1);
            // SpreadsheetML reserves the first two fills, None and Gray125, so any fill added
            // later starts at index 2.
            Fills fills1 = new Fills() { Count = 2U };
            fills1.Append(new DocumentFormat.OpenXml.Spreadsheet.Fill(new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.None }));
            fills1.Append(new DocumentFormat.OpenXml.Spreadsheet.Fill(new DocumentFormat.OpenXml.Spreadsheet.PatternFill() { PatternType = PatternValues.Gray125 }));
            Borders borders1 = new Borders() { Count = 1U };
            borders1.Append(new Border(new DocumentFormat.OpenXml.Spreadsheet.LeftBorder(), new DocumentFormat.OpenXml.Spreadsheet.RightBorder(), new DocumentFormat.OpenXml.Spreadsheet.TopBorder(), new DocumentFormat.OpenXml.Spreadsheet.BottomBorder(), new DiagonalBorder()));
            CellStyleFormats cellStyleFormats1 = new CellStyleFormats() { Count = 1U };
            cellStyleFormats1.Append(new CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U });
            CellFormats cellFormats1 = new CellFormats() { Count = 1U };
            // The cell format at index 0 points through FormatId to cell style format 0, which the
            // Normal style also uses, so cells with no style index fall back to these defaults.
            cellFormats1.Append(new CellFormat() { NumberFormatId = 0U, FontId = 0U, FillId = 0U, BorderId = 0U, FormatId = 0U });
            CellStyles cellStyles1 = new CellStyles() { Count = 1U };
            cellStyles1.Append(new CellStyle() { Name = "Normal", FormatId = 0U, BuiltinId = 0U });
            // The lists are appended in schema order: fonts, fills, borders, cellStyleXfs,
            // cellXfs, cellStyles.
            stylesheet1.Append(fonts1, fills1, borders1, cellStyleFormats1, cellFormats1, cellStyles1);
            workbookStylesPart1.Stylesheet = stylesheet1;
        }

        private void SetPackageProperties(OpenXmlPackage document)
        {
            document.PackageProperties.Creator = "";
            document.PackageProperties.Created = DateTime.Now;
            // Modified copies Created, so a new package shows the same local time for both.
            // Creator and LastModifiedBy are set to empty strings.
            document.PackageProperties.Modified = document.PackageProperties.Created;
            document.PackageProperties.LastModifiedBy = "";
        }



        /// <summary>
        /// Places a picture, given as base64 text, between cell1 and cell2. The pairs cell1c/cell1r
        /// and cell2c/cell2r are the column and row offsets inside those cells, passed through as
        /// text in EMUs. The worksheet's first drawings part is reused, so only the first picture
        /// creates the Drawing element and the WorksheetDrawing root; later pictures add anchors to
        /// that same drawing.
        /// </summary>
        private void InsertImage(WorksheetPart worksheetPart, string cell1, string cell2, string cell1c, string cell1r, string cell2c, string cell2r, string imageData, ref uint picid, string name, string description)
        {
            DrawingsPart drawingsPart = null;
            foreach (var part in worksheetPart.GetPartsOfType<DrawingsPart>())
            {
                if (part != null)
                {
                    drawingsPart = part;
                    break;
                }

            }
            if (drawingsPart == null)
            {
                // The Drawing's Id is a relationship id of the worksheet part, and it matches the
                // AddNewPart call below. This step needs worksheetPart.Worksheet to exist already,
                // which CreateParts ensures.
                Drawing drawing = new Drawing()

                {
                    Id = "rId1",
                };
                worksheetPart.Worksheet.Append(drawing);
                drawingsPart = worksheetPart.AddNewPart<DrawingsPart>("rId1");

                WorksheetDrawing worksheetDrawing1 = new WorksheetDrawing();
                worksheetDrawing1.AddNamespaceDeclaration("xdr", "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
                worksheetDrawing1.AddNamespaceDeclaration("a", "http://schemas.openxmlformats.org/drawingml/2006/main");
                drawingsPart.WorksheetDrawing = worksheetDrawing1;
            }
            // Generate a random string id
            string id = "G" + Guid.NewGuid().ToString();
            // The G prefix keeps the id starting with a letter, since relationship ids must be
            // valid XML IDs and a GUID can begin with a digit. The Blip refers to this id before
            // the image part exists; the ImagePart added next under the same id then resolves it.
            GenerateDrawingsPart1Content(drawingsPart, cell1, cell2, cell1c, cell1r, cell2c, cell2r, id, ref picid, name, description);
            var imagePart = drawingsPart.AddNewPart<ImagePart>("image/jpeg", id);
            GenerateImagePart1Content(imagePart, imageData);
        }
       
        /// <summary>
        /// The function will convert the ColumnLetter format to number
        /// </summary>
        /// <param name="columnLetter">AS</param>
        /// <returns>45</returns>
        private string ConvertColumnLetterToNumber(string columnLetter)
        {
            int value = 0;
            int length = 0;
            length = columnLetter.Length;
            char[] arrChars = columnLetter.ToCharArray();
            for (int i = 0; i < length; i++)
            {
                // Reads the letters as a base-26 number with A=1 to Z=26, taking each character
                // code minus 64, so only uppercase A–Z give meaningful values. For AS: A gives
                // 0*26+1=1, then S (83) gives 1*26+19=45. An empty string returns "0".
                value = (value * 26) + Convert.ToInt32(arrChars[i]) - 64;
            }
            return value.ToString();
        }


        /// <summary>
        /// Appends one TwoCellAnchor to the drawing. EditAs OneCell makes the picture move with its
        /// top-left cell without being resized when cells change size. The from and to markers hold
        /// zero-based column and row indexes together with the offsets inside those cells.
        /// </summary>
        private void GenerateDrawingsPart1Content(DrawingsPart drawingsPart1, string cell1, string cell2, string cell1c, string cell1r, string cell2c, string cell2r, string id, ref uint picid, string name, string description)
        {
            WorksheetDrawing worksheetDrawing1 = drawingsPart1.WorksheetDrawing;

            TwoCellAnchor twoCellAnchor = new TwoCellAnchor() { EditAs = EditAsValues.OneCell };
            // Split the Column and row
            Regex regex = new Regex(@"^(?<col>\D+)(?<row>\d+)");
            // Group 1 takes the leading non-digits and group 2 the digits after them, so B5 splits
            // into col B and row 5. Anything after the digits is ignored, because the pattern has
            // no end anchor.
            Match match = regex.Match(cell1);
            // Anchor markers count from zero, so row 5 is marker row 4 and column A is marker
            // column 0.
            string row = (int.Parse(match.Result("$2")) - 1).ToString();
            string col = match.Result("$1");

            match = regex.Match(cell2);
            string row2 = (int.Parse(match.Result("$2")) - 1).ToString();
            string col2 = match.Result("$1");

            DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker fromMarker1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.FromMarker();
            ColumnId columnId1 = new ColumnId();
            // The column letters become a 1-based number, and one is subtracted for the zero-based
            // marker: B is 2, giving marker column 1.
            columnId1.Text = (int.Parse(ConvertColumnLetterToNumber(col)) - 1).ToString();
            ColumnOffset columnOffset1 = new ColumnOffset();
            columnOffset1.Text = cell1c;
            RowId rowId1 = new RowId();
            rowId1.Text = row;
            RowOffset rowOffset1 = new RowOffset();
            rowOffset1.Text = cell1r;
            fromMarker1.Append(columnId1);
            fromMarker1.Append(columnOffset1);
            fromMarker1.Append(rowId1);
            fromMarker1.Append(rowOffset1);

            DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker toMarker1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ToMarker();
            ColumnId columnId2 = new ColumnId();
            columnId2.Text = (int.Parse(ConvertColumnLetterToNumber(col2)) - 1).ToString();
            ColumnOffset columnOffset2 = new ColumnOffset();
            columnOffset2.Text = cell2c;
            RowId rowId2 = new RowId();
            rowId2.Text = row2;
            RowOffset rowOffset2 = new RowOffset();
            rowOffset2.Text = cell2r;
            toMarker1.Append(columnId2);
            toMarker1.Append(columnOffset2);
            toMarker1.Append(rowId2);
            toMarker1.Append(rowOffset2);

            DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture picture1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.Picture();

            DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties nonVisualPictureProperties1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureProperties();
            // The id is the counter's value before the increment, so callers that pass one shared
            // counter to every InsertImage call give each picture its own id.
            DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties nonVisualDrawingProperties1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualDrawingProperties() { Id = picid, Name = name, Description = description };
            picid++; // Unsigned Int

            DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties nonVisualPictureDrawingProperties1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.NonVisualPictureDrawingProperties();
            // These locks keep the picture's aspect ratio fixed when it is resized in the sheet.
            DocumentFormat.OpenXml.Drawing.PictureLocks pictureLocks1 = new DocumentFormat.OpenXml.Drawing.PictureLocks() { NoChangeAspect = true, NoChangeArrowheads = true };
            nonVisualPictureDrawingProperties1.Append(pictureLocks1);

            nonVisualPictureProperties1.Append(nonVisualDrawingProperties1);
            nonVisualPictureProperties1.Append(nonVisualPictureDrawingProperties1);

            DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill blipFill1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.BlipFill();
            // Embed holds the relationship id made in InsertImage, and it links this picture to
            // the image part added under that id.
            Blip blip1 = new Blip() { Embed = id, CompressionState = BlipCompressionValues.Print };
            blip1.AddNamespaceDeclaration("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            SourceRectangle sourceRectangle1 = new SourceRectangle();
            // A Stretch with an empty FillRectangle scales the whole image to fill the picture's
            // frame.
            Stretch stretch1 = new Stretch();
            FillRectangle fillRectangle1 = new FillRectangle();
            stretch1.Append(fillRectangle1);

            blipFill1.Append(blip1);
            blipFill1.Append(sourceRectangle1);
            blipFill1.Append(stretch1);

            DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties shapeProperties1 = new DocumentFormat.OpenXml.Drawing.Spreadsheet.ShapeProperties() { BlackWhiteMode = BlackWhiteModeValues.Auto };

            DocumentFormat.OpenXml.Drawing.Transform2D transform2D = new DocumentFormat.OpenXml.Drawing.Transform2D();
            DocumentFormat.OpenXml.Drawing.Offset offset1 = new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L };
            // The offset and extents are fixed EMU values that don't depend on the markers; the
            // anchor markers are what set where the picture sits in the sheet.
            DocumentFormat.OpenXml.Drawing.Extents extents1 = new DocumentFormat.OpenXml.Drawing.Extents() { Cx = 7620000L, Cy = 10163175L };

            transform2D.Append(offset1);
            transform2D.Append(extents1);

            PresetGeometry presetGeometry1 = new PresetGeometry() { Preset = ShapeTypeValues.Rectangle };
            AdjustValueList adjustValueList1 = new AdjustValueList();

            presetGeometry1.Append(adjustValueList1);
            NoFill noFill1 = new NoFill();

            shapeProperties1.Append(transform2D);
            shapeProperties1.Append(presetGeometry1);
            shapeProperties1.Append(noFill1);

            picture1.Append(nonVisualPictureProperties1);
            picture1.Append(blipFill1);
            picture1.Append(shapeProperties1);

            // ClientData is appended last, after the markers and the picture, which follows the
            // anchor's schema order.
            ClientData clientData1 = new ClientData();

            twoCellAnchor.Append(fromMarker1);
            twoCellAnchor.Append(toMarker1);
            twoCellAnchor.Append(picture1);
            twoCellAnchor.Append(clientData1);

            worksheetDrawing1.Append(twoCellAnchor);
        }

        private void GenerateImagePart1Content(ImagePart imagePart1, string imageData)
        {
            // The whole base64 string is decoded in memory at once. Convert.FromBase64String
            // throws FormatException on malformed input, before any bytes reach the part.
            System.IO.Stream data = GetBinaryDataStream(imageData);
            // FeedData copies the stream into the part, so the stream can be closed once it
            // returns.
            imagePart1.FeedData(data);
            data.Close();
        }



        private Stream GetBinaryDataStream(string base64String)
        {
            return new MemoryStream(Convert.FromBase64String(base64String));
        }

    }
}
