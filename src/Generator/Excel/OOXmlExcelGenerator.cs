/*
 * Builds an in-memory .xlsx workbook from a list of cell elements and returns the stream holding
 * it. CreatePackage opens a package, calls CreateParts, finds the sheet named "Sheet1" and sends
 * each element, by its runtime type, to an insert method. Each insert method finds or creates the
 * target cell through InsertCellInWorksheet, writes the value and sets a style index from
 * InsertFormatItem. Fonts, fills, cell formats and shared strings are all reused by a linear
 * search, and the position reached in that search becomes the index written into the cell. The
 * worksheet is saved once after every element is placed, and package properties are set before the
 * document is disposed.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;

namespace OOXMLGenerator.Generator.Excel
{
    internal partial class OOXmlExcelGenerator
    {
        public Stream CreatePackage(List<ExcelElement> elements)
        {
            // The MemoryStream is created outside the using block so it survives disposal of the
            // document; the caller receives it open and owns it.
            Stream stream = new MemoryStream();
            Package package = Package.Open(stream, FileMode.Create, FileAccess.ReadWrite);
            using (SpreadsheetDocument spreadSheetDocument = SpreadsheetDocument.Create(package, SpreadsheetDocumentType.Workbook))
            {
                CreateParts(spreadSheetDocument);
                WorkbookPart wbPart = spreadSheetDocument.WorkbookPart;
                // Only a sheet named exactly "Sheet1" is filled; if none exists, every element is
                // ignored but package properties are still set.
                Sheet s = wbPart.Workbook.Descendants<Sheet>().Where(s1 => s1.Name == "Sheet1").FirstOrDefault();
                if (s != null)
                {
                    // Passed by ref to each InsertImage call so that call can advance it, letting
                    // successive images receive different values.
                    uint imageIndex = 1025;

                    var stylesheet = wbPart.WorkbookStylesPart.Stylesheet;
                    Worksheet ws = ((WorksheetPart)(wbPart.GetPartById(s.Id))).Worksheet;
                    // Elements are applied in list order; a later element with the same cell
                    // reference reuses the existing cell and overwrites its value and style.
                    // Elements of any other type are skipped.
                    foreach (ExcelElement e in elements)
                    {
                        if (e is ExcelIntNumber)
                        {
                            ExcelIntNumber es = e as ExcelIntNumber;
                            XLInsertNumberIntoCell(ws, stylesheet, es);
                        }
                        else if (e is ExcelRealNumber)
                        {
                            ExcelRealNumber es = e as ExcelRealNumber;
                            XLInsertNumberIntoCell(ws, stylesheet, es);
                        }
                        else if (e is ExcelString)
                        {
                            ExcelString es = e as ExcelString;
                            XLInsertStringIntoCell(wbPart, stylesheet, ws, es);
                        }
                        else if (e is ExcelBool)
                        {
                            ExcelBool es = e as ExcelBool;
                            XLInsertBooleanIntoCell(ws, stylesheet, es);
                        }
                        else if (e is ExcelDateTime)
                        {
                            ExcelDateTime es = e as ExcelDateTime;
                            XLInsertDateTimeIntoCell(ws, stylesheet, es);
                        }
                        else if (e is ExcelImage)
                        {
                            ExcelImage image = e as ExcelImage;
                            // Each image gets "Dummy" plus a new GUID as its name, so names differ
                            // between images.
                            InsertImage(((WorksheetPart)(wbPart.GetPartById(s.Id))),
                                e.Cell, image.Cell2,
                                image.Cell1ColumnOffset, image.Cell1RowOffset,
                                image.Cell2ColumnOffset, image.Cell2RowOffset, image.ImageData, ref imageIndex,
                                "Dummy" + System.Guid.NewGuid().ToString(), "dummy");
                        }
                    }

                    // The worksheet is saved a single time after all cells, rows, columns and
                    // merges have been changed in memory.
                    ws.Save();
                }
                SetPackageProperties(spreadSheetDocument);
            }
            return stream;
        }
        private void XLInsertBooleanIntoCell(Worksheet ws, Stylesheet stylesheet, ExcelBool es)
        {
            var cell = InsertCellInWorksheet(ws, es);
            // Boolean cells store "1" or "0" with the Boolean data type rather than the words true
            // and false.
            cell.CellValue = new CellValue(es.Boolean ? "1" : "0");
            cell.DataType = new EnumValue<CellValues>(CellValues.Boolean);
            cell.StyleIndex = InsertFormatItem(ws, stylesheet, es.Format, false, 0);
        }
        private void XLInsertDateTimeIntoCell(Worksheet ws, Stylesheet stylesheet, ExcelDateTime es)
        {
            var cell = InsertCellInWorksheet(ws, es);
            // Dates are stored as OLE Automation serial numbers with no DataType, so they are
            // plain numbers; 2.5 is noon on 1 January 1900. They only look like dates through the
            // number format id passed with applyNumberFormat set to true. Invariant culture keeps
            // the decimal point a '.'.
            cell.CellValue = new CellValue(es.Date.ToOADate().ToString(CultureInfo.InvariantCulture));
            cell.StyleIndex = InsertFormatItem(ws, stylesheet, es.Format, true, es.NumberFormatId);
        }
        private void XLInsertNumberIntoCell(Worksheet ws, Stylesheet stylesheet, ExcelIntNumber es)
        {
            var cell = InsertCellInWorksheet(ws, es);
            cell.CellValue = new CellValue(es.Number.ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            cell.StyleIndex = InsertFormatItem(ws, stylesheet, es.Format, false, 0);
        }

        private void XLInsertNumberIntoCell(Worksheet ws, Stylesheet stylesheet, ExcelRealNumber es)
        {
            var cell = InsertCellInWorksheet(ws, es);
            // Invariant culture makes 1.5 come out as "1.5" in every locale, never "1,5", which
            // the file format would not read as a number.
            cell.CellValue = new CellValue(es.Number.ToString(CultureInfo.InvariantCulture));
            cell.DataType = new EnumValue<CellValues>(CellValues.Number);
            cell.StyleIndex = InsertFormatItem(ws, stylesheet, es.Format, false, 0);
        }

        private void XLInsertStringIntoCell(WorkbookPart wbPart, Stylesheet stylesheet, Worksheet ws, ExcelString es)
        {
            var cell = InsertCellInWorksheet(ws, es);
            // The cell holds the zero-based index into the shared string table, not the text
            // itself.
            int sharedStringItemIndex = InsertSharedStringItem(wbPart, es.Text);
            cell.CellValue = new CellValue(sharedStringItemIndex.ToString());
            cell.DataType = new EnumValue<CellValues>(CellValues.SharedString);
            cell.StyleIndex = InsertFormatItem(ws, stylesheet, es.Format, false, 0);
        }

        /// <summary>
        /// Reports whether an existing cell format has the same horizontal alignment setting as the
        /// requested format. If the request applies alignment, the existing format must have
        /// ApplyAlignment set and the same horizontal value. Otherwise it must not apply alignment,
        /// and it must either have no Alignment element or the same horizontal value.
        /// </summary>
        private bool AlignmentSame(ExcelFormat format, CellFormat f)
        {
            bool same = false;
            if (format.ApplyAlignment)
            {
                same = f.ApplyAlignment != null && f.ApplyAlignment.Value;
                same = same && format.HorizAlignment == (HorizontalAlignmentValues)f.Alignment.Horizontal;
            }
            else
            {
                same = (f.ApplyAlignment == null || !f.ApplyAlignment.Value);
                same = same && (f.Alignment == null || (HorizontalAlignmentValues)f.Alignment.Horizontal == format.HorizAlignment);
            }
            return same;
        }

        /// <summary>
        /// Returns the index into the stylesheet's cell formats that becomes the cell's StyleIndex.
        /// The loop counts every format it passes. On a match the count is that format's index;
        /// with no match it ends equal to the number of formats, which is exactly the index of the
        /// format appended below. For example, with 3 formats and no match it returns 3. Merging is
        /// done here as a side effect, whether or not a style is applied.
        /// </summary>
        private UInt32 InsertFormatItem(Worksheet ws, Stylesheet stylesheet, ExcelFormat format, bool applyNumberFormat, uint numberFormatId)
        {
            // When no font, fill, alignment or number format is applied, the cell keeps style
            // index 0, the default format.
            uint cellformatPosition = 0;

            if (format.ApplyFont || format.ApplyBackground || format.ApplyAlignment || applyNumberFormat)
            {
                bool found = false;

                // When font or fill is not applied, id 0 is used, meaning the first entry in the
                // stylesheet's font or fill list.
                uint fontId = format.ApplyFont ? InsertFontItem(stylesheet, format.Font, format.FontColor, format.FontSize, format.FontBold) : 0;
                uint fillId = format.ApplyBackground ? InsertFillItem(stylesheet, format.BackgroundColor) : 0;

                foreach (CellFormat f in stylesheet.CellFormats)
                {
                    // A null ApplyNumberFormat, ApplyFill or ApplyFont on an existing format is
                    // treated as matching any requested value; font, fill and number format ids
                    // must be equal.
                    if (f.FontId.Value == fontId && f.FillId.Value == fillId &&
                        (f.ApplyNumberFormat == null || f.ApplyNumberFormat.Value == applyNumberFormat) &&
                        f.NumberFormatId.Value == numberFormatId &&
                        (f.ApplyFill == null || f.ApplyFill == format.ApplyBackground) &&
                        (f.ApplyFont == null || f.ApplyFont == format.ApplyFont) &&
                        AlignmentSame(format, f))
                    {
                        found = true;
                        break;
                    }

                    cellformatPosition++;
                }

                if (!found)
                {
                    CellFormat cellformatNew = new CellFormat
                    {
                        NumberFormatId = numberFormatId,
                        FontId = fontId,
                        FillId = fillId,
                        BorderId = 0,
                        FormatId = 0,
                        ApplyNumberFormat = applyNumberFormat,
                        ApplyFont = format.ApplyFont,
                        ApplyFill = format.ApplyBackground,
                        ApplyAlignment = format.ApplyAlignment
                    };

                    if (format.ApplyAlignment)
                    {
                        Alignment a = new Alignment() { Horizontal = format.HorizAlignment, WrapText = format.AlignmentWrapText };
                        cellformatNew.Append(a);
                    }
                    stylesheet.CellFormats.Append(cellformatNew);
                    // Count is kept equal to the number of child formats by hand, because
                    // appending does not update the count attribute.
                    stylesheet.CellFormats.Count++;
                }
            }

            // A merge entry is added for each element that asks for one, using its
            // MergeCellReference.
            if (format.MergeCells)
            {
                MergeCellsInWorkSheet(ws, format.MergeCellReference);
            }

            return cellformatPosition;
        }

        private UInt32 InsertFontItem(Stylesheet stylesheet, string name, string color, double size, bool bold)
        {
            uint fontPosition = 0;
            bool found = false;

            // Same find-or-append scheme as the cell formats: the returned position is the index
            // of the matching font or of the one appended.
            foreach (Font f in stylesheet.Fonts)
            {
                // A non-bold request matches only fonts with no Bold element; a bold request needs
                // a Bold element whose Val is true. Name, RGB color and size must all be equal.
                if (
                    f.FontName.Val.Value == name && f.Color.Rgb.Value == color && f.FontSize.Val.Value == size &&
                    (!bold && f.Bold == null || (bold && f.Bold != null && f.Bold.Val == bold))
                   )
                {
                    found = true;
                    break;
                }
                fontPosition++;
            }

            if (!found)
            {
                Font fontNew = new Font();

                FontSize fnsize = new FontSize() { Val = size };
                Color c1 = new Color() { Rgb = color };
                FontName fname = new FontName() { Val = name };

                // Children are appended as size, color and name, in that order.
                fontNew.Append(fnsize);
                fontNew.Append(c1);
                fontNew.Append(fname);
                if (bold)
                    fontNew.Append(new Bold() { Val = true });
                stylesheet.Fonts.Append(fontNew);
                stylesheet.Fonts.Count++;
            }

            return fontPosition;
        }

        private UInt32 InsertFillItem(Stylesheet stylesheet, string backcolor)
        {
            uint fillPosition = 0;
            bool found = false;

            foreach (Fill f in stylesheet.Fills)
            {
                // Fills without a BackgroundColor (for example pattern-only fills) are never
                // matched, but they still advance the position so the index stays correct.
                if (f.PatternFill.BackgroundColor != null && f.PatternFill.BackgroundColor.Rgb.Value == backcolor)
                {
                    found = true;
                    break;
                }
                fillPosition++;
            }

            if (!found)
            {
                Fill fillnew = new Fill();

                // Foreground and background are both set to the requested color; the search above
                // compares only the background.
                PatternFill pf = new PatternFill() { PatternType = PatternValues.Solid };
                ForegroundColor fc = new ForegroundColor() { Rgb = backcolor };
                BackgroundColor bc = new BackgroundColor() { Rgb = backcolor };
                pf.Append(fc);
                pf.Append(bc);
                fillnew.Append(pf);
                stylesheet.Fills.Append(fillnew);
                stylesheet.Fills.Count++;
            }

            return fillPosition;
        }


        /// <summary>
        /// Looks up a string in the shared string table and returns its zero-based index, appending
        /// it when absent. Creates the table part and the table itself if the workbook has neither.
        /// Matching compares InnerText, so a rich-text item whose runs join to the same text is
        /// reused.
        /// </summary>
        private int InsertSharedStringItem(WorkbookPart wbPart, string value)
        {
            int stringCounter = 0;
            bool found = false;
            var part = wbPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
            if (part == null)
            {
                part = wbPart.AddNewPart<SharedStringTablePart>();
            }

            var table = part.SharedStringTable;
            if (table == null)
            {
                table = new SharedStringTable();
                part.SharedStringTable = table;
            }
            foreach (SharedStringItem item in table.Elements<SharedStringItem>())
            {
                if (item.InnerText == value)
                {
                    found = true;
                    break;
                }
                stringCounter++;
            }

            if (!found)
            {
                table.AppendChild(new SharedStringItem(new DocumentFormat.OpenXml.Spreadsheet.Text(value)));
                // The table is saved right after each append, separately from the worksheet save
                // in CreatePackage.
                table.Save();
            }

            return stringCounter;
        }

        /// <summary>
        /// Converts column letters to a 1-based number in base 26 with no zero digit,
        /// case-insensitive. Each letter maps to its code minus 64, so 'A' is 1. For "AB": A gives
        /// 1, then 1*26 + 2 = 28; "Z" is 26 and "AA" is 27.
        /// </summary>
        private uint ColumnIndex(string str)
        {
            uint sum = 0;
            char[] chars = str.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                uint num = (uint)char.ToUpper(chars[i]) - 64;
                sum = sum * 26 + num;
            }
            return sum;
        }

        private Cell InsertCellInWorksheet(Worksheet ws, ExcelElement es)
        {
            // Splits a reference such as "B12" into its letters and digits; with no unnamed
            // groups, col is $1 ("B") and row is $2 ("12").
            Regex rx = new Regex(@"^(?<col>\D+)(?<row>\d+)");
            Match m = rx.Match(es.Cell);
            uint rowNumber = uint.Parse(m.Result("$2"));
            string columnReference = m.Result("$1");

            if (es.Format.ApplyColumnWidth)
            {
                // Relies on the worksheet already having a Columns element.
                Columns cols = ws.GetFirstChild<Columns>();
                SetColumnWidth(cols, ColumnIndex(columnReference), es.Format.ColumnWidth);

                // For a merged range the same width goes on every column up to the end column of
                // the range's second half. For "B2:D2", B is set above and this loop sets columns
                // 3 and 4.
                if (es.Format.MergeCells)
                {
                    var colrefs = es.Format.MergeCellReference.Split(new char[] { ':' });
                    var m1 = rx.Match(colrefs[1]);
                    uint endcol = ColumnIndex(m1.Result("$1"));
                    for (uint i = ColumnIndex(columnReference) + 1; i <= endcol; i++)
                        SetColumnWidth(cols, i, es.Format.ColumnWidth);
                }
            }

            SheetData sheetData = ws.GetFirstChild<SheetData>();
            string cellReference = columnReference + rowNumber;

            Cell cell = null;
            Row row = sheetData.Elements<Row>().Where(r => r.RowIndex == rowNumber).FirstOrDefault();

            // If the worksheet does not contain a row with the specified row index, insert one.
            if (row == null)
            {
                // A new row is appended after the existing rows.
                row = new Row();
                row.RowIndex = rowNumber;
                sheetData.Append(row);
            }

            if (es.Format.ApplyRowHeight)
            {
                row.Height = es.Format.RowHeight;
                // CustomHeight must be set alongside Height for the height to take effect in place
                // of the default.
                row.CustomHeight = true;
            }

            // If there is not a cell with the specified column name, insert one.  
            Cell cell1 = row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).FirstOrDefault();
            if (cell1 != null)
            {
                cell = cell1;
            }
            else
            {
                // Cells must be in sequential order according to CellReference. Determine where to insert the new cell.
                Cell refCell = null;
                // Finds the first cell whose column number is greater than the new one. For a row
                // holding A1 and C1, inserting B1 selects C1. If none is larger, refCell stays
                // null and InsertBefore adds the cell at the end.
                foreach (Cell cell2 in row.Elements<Cell>())
                {
                    // Column numbers are compared, not text, so "AA1" sorts after "Z1".
                    if (ColumnIndex(rx.Match(cell2.CellReference.Value).Result("$1")) > ColumnIndex(columnReference))
                    {
                        refCell = cell2;
                        break;
                    }
                }

                Cell newCell = new Cell();
                newCell.CellReference = cellReference;

                cell = newCell;
                row.InsertBefore(newCell, refCell);
            }

            return cell;
        }

        /// <summary>
        /// Sets a custom width on the Column entry whose Min equals the index, or appends a new
        /// one-column entry (Min = Max = index). An entry covering several columns is found only
        /// through its first column.
        /// </summary>
        private void SetColumnWidth(Columns cols, uint colindex, double width)
        {
            Column x = null;
            foreach (Column c in cols)
            {
                if (c.Min == colindex)
                {
                    x = c;
                    break;
                }
            }
            if (x == null)
            {
                x = new Column();
                x.Min = colindex;
                x.Max = colindex;
                cols.Append(x);
            }
            x.CustomWidth = true;
            x.Width = width;
        }

        /// <summary>
        /// Adds one MergeCell with the given range, such as "B2:D2", and keeps the Count attribute
        /// in step. Relies on the worksheet already having a MergeCells element.
        /// </summary>
        private void MergeCellsInWorkSheet(Worksheet ws, string reference)
        {
            MergeCells mc = ws.GetFirstChild<MergeCells>();
            MergeCell newmc = new MergeCell() { Reference = reference };
            mc.Append(newmc);
            mc.Count++;
        }
    }
}
