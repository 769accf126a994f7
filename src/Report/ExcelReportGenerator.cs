/*
 * Builds a spreadsheet report for one part and returns it as a stream. FillDataStructure gathers
 * the part's attributes and its section tables through IOMUtil, or takes sections from the caller.
 * Generate then walks them with a running row counter and turns each header and section into
 * ExcelElement cells across columns A to I. The finished element list goes to
 * OOXmlExcelGenerator.CreatePackage. Each Header/Row builder takes the current row, appends to the
 * one shared element list and returns the next free row, so the builders must run in sequence and
 * a section's caption rows always come before its body rows. Any exception raised along the way is
 * caught in Generate and reported through errorString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Linq;

using Aras.IOM;

using OOXMLGenerator.Generator.Excel;
using OOXMLGenerator.DataStructure;
using static OOXMLGenerator.DataStructure.PartDataSet;
using OOXMLGenerator.Enums;
using OOXMLGenerator.Utils;
using OOXMLGenerator.Properties;

using Image = System.Drawing.Image; 
using HorizontalAlignmentValues = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues;

namespace OOXMLGenerator.Report
{
    /// <summary>
    /// ExcelReportGenerator
    /// </summary>
    public static class ExcelReportGenerator
    {
        /// <summary>
        /// Gets the report of a part in excel format
        /// </summary>
        /// <param name="innovator">Innovator instance.</param>
        /// <param name="id">Part identifier.</param>
        /// <param name="image">Client logo.</param>
        /// <param name="errorString">Stores the error returned. </param>
        /// <returns>True if there is no error, otherwise, false.</returns>
        public static bool Generate(Innovator innovator, string id, Image image, ref string errorString, out Stream stream, List<SectionContent> contentList, bool append)
        {
            // result stays true unless the catch block runs; it is the only success signal,
            // because stream is assigned on both paths.
            bool result = true;
            // The out parameter is assigned up front, so the caller always receives a stream. If
            // anything throws before CreatePackage returns, this empty MemoryStream is what comes
            // back.
            stream = new MemoryStream();

            try
            {
                // Data retrieval sits inside the try. IOM failures, and Enum.Parse errors on
                // column or attribute names outside the expected enums, therefore end as a false
                // result with the message in errorString instead of escaping to the caller.
                DataStructure.DataStructure data = FillDataStructure(innovator, id, contentList, append);
                data.Header.Logo = image;
                
                OOXmlExcelGenerator generator = new OOXmlExcelGenerator();
                // ft is the base style that every section title row uses as is. Each builder
                // derives its own formats from it: caption rows change only the background, and
                // body rows change the font colour and background.
                ExcelFormat ft = new ExcelFormat();
                ft.ApplyBackground = true;
                ft.BackgroundColor = "FFFF0000";
                ft.ApplyFont = true;
                ft.Font = "Corbel";
                ft.FontColor = "FFFFFFFF";
                ft.FontSize = 11;
                List<ExcelElement> elements = new List<ExcelElement>();

                // Rows are 1-based. The same counter is threaded through every builder, and each
                // builder returns the row where the next one should start.
                int row = 1;
                row = Header(row, ft, data.Header, elements);
                SectionContent sc;
                // Every section title is merged out to this column and every caption and body row
                // is padded to it, so all sections share the width of the header block. The
                // padding loops compare letters as strings, which follows column order for single
                // letters such as A to I.
                string lastColumnLetter = "I";
                // Sections render in the order FillDataStructure put them in data.Content. A
                // section whose Type matches no case writes no cells and leaves row unchanged.
                for (int i = 0; i < data.Content.Count; i++)
                {
                    sc = data.Content[i];
                    switch (sc.Type)
                    {
                        case PartContentType.BillOfMaterials:
                            // The header call returns row + 2 when the table has columns (title
                            // row plus caption row), or row unchanged when it has none. The row
                            // call then adds one spreadsheet row per data row, so a section with 3
                            // data rows starting at 11 hands 16 to the next section.
                            row = BOMHeader(row, lastColumnLetter, sc, ft, elements);
                            row = BOMRow(row, lastColumnLetter, sc, ft, elements);
                            break;
                        case PartContentType.Documents:
                            row = DocumentsHeader(row, lastColumnLetter, sc, ft, elements);
                            row = DocumentsRow(row, lastColumnLetter, sc, ft, elements);
                            break;
                        case PartContentType.ChangeRequests:
                            row = ChangeRequestsHeader(row, lastColumnLetter, sc, ft, elements);
                            row = ChangeRequestsRow(row, lastColumnLetter, sc, ft, elements);
                            break;
                        case PartContentType.ECOHistory:
                            row = ECOHistoryHeader(row, lastColumnLetter, sc, ft, elements);
                            row = ECOHistoryRow(row, lastColumnLetter, sc, ft, elements);
                            break;
                    }
                }

                // Reached only when every builder succeeded; it replaces the empty stream created
                // above.
                stream = generator.CreatePackage(elements);
            }
            catch (Exception ex)
            { 
                // Only ex.Message is passed back through errorString; the exception itself and its
                // stack trace are dropped here.
                result = false;
                errorString = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Header attributes are fetched for every PartAttributes name in all cases; the sections
        /// depend on the arguments. With no contentList, or with append set, three sections are
        /// fetched from Innovator and each caller section is slotted in after the fetched section
        /// of its type. Otherwise the caller's list is used as given and no section is fetched.
        /// </summary>
        private static DataStructure.DataStructure FillDataStructure(Innovator innovator, string id,List<SectionContent> contentList, bool append)
        {
            DataStructure.DataStructure data = new DataStructure.DataStructure();
            // The attribute names are the PartAttributes enum names. Header later parses the
            // returned keys back with Enum.Parse, so the keys must stay within that enum.
            List<string> attributes = Enum.GetNames(typeof(PartAttributes)).ToList<string>();
            data.Header.Attributes = IOMUtil.GetPartAttributes(innovator, attributes, id);

            // Example: append is true and the caller passes one ChangeRequests and one Documents
            // section. The result order is fetched BOM, fetched Documents, caller Documents,
            // caller ChangeRequests, fetched ECOHistory. With contentList null, GetByType yields
            // empty lists and only the three fetched sections appear.
            if (contentList == null || append)
            {
                SectionContent scBOM = new SectionContent(Properties.Resources.Header_BillOfMaterials, IOMUtil.GetBOM(innovator, id), PartContentType.BillOfMaterials);
                data.Content.Add(scBOM);
                // Caller BOM sections are inserted right after the fetched one, keeping their
                // relative order from contentList.
                Append(GetByType(PartContentType.BillOfMaterials, contentList), data.Content);

                SectionContent scDocuments = new SectionContent(Properties.Resources.Header_Documents, IOMUtil.GetDocuments(innovator, id), PartContentType.Documents);
                data.Content.Add(scDocuments);
                Append(GetByType(PartContentType.Documents, contentList), data.Content);
                // No ChangeRequests section is fetched from Innovator in this branch. Change
                // requests appear only if the caller supplies them, and they are placed between
                // the Documents and ECOHistory sections.
                Append(GetByType(PartContentType.ChangeRequests, contentList), data.Content);
                SectionContent scECOHistory = new SectionContent(Properties.Resources.Header_ECOHistory, IOMUtil.GetECOHistory(innovator, id), PartContentType.ECOHistory);
                data.Content.Add(scECOHistory);
                Append(GetByType(PartContentType.ECOHistory, contentList), data.Content);
            }
            else
            {
                if (contentList != null)
                {
                    // The caller's sections are taken in their own order, including any whose Type
                    // Generate's switch does not render.
                    for (int i = 0; i < contentList.Count; i++)
                        data.Content.Add(contentList[i]);
                }
            }
            return data;
        }

        /// <summary>
        /// Writes the logo row, then one row per attribute: label in A:B, value in C:F, and styled
        /// blanks in G:I. It returns the first row after the header. For example, starting at row 1
        /// with 9 attributes, the attributes fill rows 2–10 and the result is 11.
        /// </summary>
        private static int Header(int row, ExcelFormat ft, StructureHeader header, List<ExcelElement> elements)
        {
            ExcelFormat COMPANY_LOGO_FORMAT = ExcelUtil.FormatCompanyLogo();
            COMPANY_LOGO_FORMAT.MergeCells = true;
            COMPANY_LOGO_FORMAT.MergeCellReference = String.Format("A{0}:I{0}", row);
            elements.Add(new ExcelString(String.Format("A{0}", row), "Company\nLogo", COMPANY_LOGO_FORMAT));

            // This template is never placed on a cell directly. Each label, value and filler cell
            // gets its own ExcelFormat built from it, so merge range, font size and alignment can
            // be set per cell. The merge reference assigned here is overwritten inside the label
            // loop.
            ExcelFormat HEADER_ATTRIBUTES_FORMAT = ExcelUtil.FormatHeaderAttributes();
            HEADER_ATTRIBUTES_FORMAT.MergeCells = true;
            HEADER_ATTRIBUTES_FORMAT.MergeCellReference = String.Format("A{0}:B{0}", row + 1);
            // The position in this list fixes each label's row: names[i] is written at row + i +
            // 1, so the nine labels fill the nine rows after the logo row.
            List<string> names = new List<string>() { Resources.PartAttribute_PartNumber, Resources.PartAttribute_Name, Resources.PartAttribute_Revision,
                Resources.PartAttribute_ReleaseStatus, Resources.PartAttribute_State, Resources.PartAttribute_ReleaseDate, Resources.PartAttribute_Type, 
                Resources.PartAttribute_Unit, Resources.PartAttribute_Make_Buy };
            ExcelFormat attributesFormat;
            for (int i = 0, l = names.Count; i < l; i++)
            {
                attributesFormat = new ExcelFormat(HEADER_ATTRIBUTES_FORMAT);
                // CompareTo returning 0 means the label text equals that resource. The part number
                // and name labels get a taller row and a 16-point font to match their value cells.
                if (names[i].CompareTo(Resources.PartAttribute_PartNumber) == 0 || names[i].CompareTo(Resources.PartAttribute_Name) == 0)
                {
                    attributesFormat.RowHeight = 30.75;
                    attributesFormat.FontSize = 16;
                }
                attributesFormat.MergeCellReference = String.Format("A{0}:B{0}", row + i + 1);
                elements.Add(new ExcelString(String.Format("A{0}", row + i + 1), names[i], attributesFormat));
            }

            // Values are placed by position in Attributes.Keys, so the i-th key lands at row + i +
            // 1 beside names[i]. Labels and values line up only when the keys arrive in the same
            // order and number as the label list.
            if (header != null && header.Attributes != null)
            {
                List<String> keys = header.Attributes.Keys.ToList<string>();
                for (int i = 0, l = header.Attributes.Count; i < l; i++)
                {
                    attributesFormat = new ExcelFormat(HEADER_ATTRIBUTES_FORMAT);
                    attributesFormat.FontSize = 12;
                    attributesFormat.HorizAlignment = HorizontalAlignmentValues.Left;
                    attributesFormat.MergeCellReference = String.Format("C{0}:F{0}", row + i + 1);
                    // Keys are parsed case-insensitively. A key that is not a PartAttributes name
                    // throws here and turns the whole Generate call into a false result.
                    PartAttributes paType = (PartAttributes)Enum.Parse(typeof(PartAttributes), keys[i], true);
                    switch (paType)
                    {
                        case PartAttributes.item_number:
                            attributesFormat.FontSize = 16;
                            int number;
                            // The item number becomes a numeric cell only when its whole text
                            // parses as Int32: "1042" is written as the number 1042, while an
                            // empty value or "A-100" falls through and is written as text.
                            if (!String.IsNullOrEmpty(header.Attributes[paType.ToString()]) && Int32.TryParse(header.Attributes[paType.ToString()], out number))
                                elements.Add(new ExcelIntNumber(String.Format("C{0}", row + i + 1), number, attributesFormat));
                            else
                                elements.Add(new ExcelString(String.Format("C{0}", row + i + 1), header.Attributes[paType.ToString()], attributesFormat));
                            break;
                        case PartAttributes.name:
                            attributesFormat.FontSize = 16;
                            elements.Add(new ExcelString(String.Format("C{0}", row + i + 1), header.Attributes[paType.ToString()], attributesFormat));
                            break;
                        case PartAttributes.release_date:
                            DateTime dateValue;
                            // The release date becomes a date cell when DateTime.TryParse accepts
                            // the text under the current culture; otherwise the raw text is
                            // written as a string.
                            if (!String.IsNullOrEmpty(header.Attributes[paType.ToString()]) && DateTime.TryParse(header.Attributes[paType.ToString()], out dateValue))
                                elements.Add(new ExcelDateTime(String.Format("C{0}", row + i + 1), dateValue, 14, attributesFormat));
                            else
                                elements.Add(new ExcelString(String.Format("C{0}", row + i + 1), header.Attributes[paType.ToString()], attributesFormat));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format("C{0}", row + i + 1), header.Attributes[paType.ToString()], attributesFormat));
                            break;
                    }
                    ExcelFormat grayedFormat = new ExcelFormat(HEADER_ATTRIBUTES_FORMAT);
                    grayedFormat.MergeCells = false;
                    grayedFormat.MergeCellReference = String.Empty;
                    elements.Add(new ExcelString(String.Format("G{0}", row + i + 1), "", grayedFormat));
                    elements.Add(new ExcelString(String.Format("H{0}", row + i + 1), "", grayedFormat));
                    elements.Add(new ExcelString(String.Format("I{0}", row + i + 1), "", grayedFormat));
                }
                
                
            }
            
            // header.Logo is the image that Generate set from its parameter. ImageToString
            // converts it into the text form that ExcelImage takes, and an image element is added
            // only when that text is non-empty.
            string imageString = ImageUtil.ImageToString(header.Logo);
            if (imageString != "")
            {
                // The picture is anchored from column E of the logo row to column H of row row +
                // Count - 1. With row 1 and 9 attributes it spans E1 to H9, and the offsets shift
                // its corners within those anchor cells.
                ExcelImage image = new ExcelImage(String.Format("E{0}", row), String.Format("H{0}",row + header.Attributes.Count -1), imageString);
                image.Cell1ColumnOffset = "533400";
                image.Cell1RowOffset = "85725";
                image.Cell2ColumnOffset = "632450";
                image.Cell2RowOffset = "194300";
                elements.Add(image);
            }

            // The +1 counts the logo row, so the first section starts right after the last
            // attribute.
            return (row + header.Attributes.Count + 1);
        }

        /// <summary>
        /// Writes the section title merged from A to lastColumnLetter, then a caption row. In that
        /// row item_number spans two columns, name spans four and every other column one. k tracks
        /// the index of the last column used. The method returns row + 2, or row unchanged when the
        /// table has no columns, in which case no title is written either.
        /// </summary>
        private static int BOMHeader(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            DataTable dt = sc.Content;
            if (dt.Columns.Count > 0)
            {
                string columnLetter = "A";
                ExcelFormat MERGED_CELLS_FORMAT = new ExcelFormat(ft);
                MERGED_CELLS_FORMAT.MergeCells = true;
                MERGED_CELLS_FORMAT.MergeCellReference = String.Format(columnLetter + "{0}:" + lastColumnLetter + "{0}", row);
                elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), sc.Header, MERGED_CELLS_FORMAT));
                ExcelFormat HEADER_BOM_FORMAT = new ExcelFormat(ft);
                HEADER_BOM_FORMAT.BackgroundColor = "FF33CBCC";

                int k = 0;
                row++;

                PartBOM pb;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Caption order follows the DataTable's column order. A column name outside
                    // PartBOM makes Enum.Parse throw.
                    pb = (PartBOM)Enum.Parse(typeof(PartBOM), dt.Columns[j].ColumnName, true);
                    ExcelFormat hbf = new ExcelFormat(HEADER_BOM_FORMAT);
                    // k is bumped before each caption and then again by a span's extra width.
                    // Example with columns item_number, name, quantity: item_number takes indexes
                    // 1 to 2, name 3 to 6 and quantity 7, so k ends at 7.
                    k++;
                    switch (pb)
                    {
                        case PartBOM.item_number:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k++;
                            hbf.MergeCells = true;
                            hbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hbf));
                            break;
                        case PartBOM.name:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k += 3;
                            hbf.MergeCells = true;
                            hbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hbf));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(k) + "{0}", row), dt.Columns[j].Caption, HEADER_BOM_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(k);
                // While the last used letter sorts before lastColumnLetter, the loop advances one
                // column and writes an empty caption cell, ending once lastColumnLetter itself has
                // been written. In the example above it adds indexes 8 and 9. If the captions
                // already reach that column, nothing is added.
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    k++;
                    columnLetter = ExcelUtil.GetColumnLetter(k);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, HEADER_BOM_FORMAT));
                }
                row++;
            }
            return row;
        }
        /// <summary>
        /// Writes one spreadsheet row per BOM data row and returns row plus the number of data
        /// rows, so an empty table leaves row unchanged. sc.Content is cast to PartBOMDataTable, so
        /// a BillOfMaterials section carrying any other table type throws here.
        /// </summary>
        private static int BOMRow(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            ExcelFormat COMMON_BODY_FORMAT = new ExcelFormat(ft); 
            COMMON_BODY_FORMAT.FontColor = "FF0265CB";
            COMMON_BODY_FORMAT.BackgroundColor = "FFCCFFFF";

            string columnLetter;
            PartBOMDataTable table = (PartBOMDataTable)sc.Content;
            int j=0;
            foreach(PartBOMRow pr in table.Rows)
            {
                // j restarts for each data row. The spans here (item_number + 1, name + 3) mirror
                // BOMHeader so every value sits under its caption; changing one without the other
                // shifts the columns.
                j = 0;
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    j++;
                    ExcelFormat cbf = new ExcelFormat(COMMON_BODY_FORMAT);
                    switch ((PartBOM)Enum.Parse(typeof(PartBOM), table.Columns[i].ColumnName, true))
                    {
                        case PartBOM.item_number:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 1;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            cbf.ApplyAlignment = true;
                            cbf.HorizAlignment = HorizontalAlignmentValues.Left;
                            // For the merged text columns, pr[i].ToString() renders a DBNull field
                            // as empty text.
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pr[i].ToString(), cbf));
                            break;
                        case PartBOM.name:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 3;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            cbf.ApplyAlignment = true;
                            cbf.HorizAlignment = HorizontalAlignmentValues.Left;
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pr[i].ToString(), cbf));
                            break;
                        case PartBOM.sort_order:
                            // The typed sort_order and quantity properties are read only after
                            // their null checks, because typed DataRow accessors throw on null
                            // fields. A null value becomes an empty text cell instead of a number.
                            if (!pr.Issort_orderNull())
                                elements.Add(new ExcelIntNumber(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pr.sort_order, COMMON_BODY_FORMAT));
                            else
                                elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), "", COMMON_BODY_FORMAT));
                            break;
                        case PartBOM.quantity:
                            if (!pr.IsquantityNull())
                                elements.Add(new ExcelRealNumber(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pr.quantity, COMMON_BODY_FORMAT));
                            else
                                elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), "", COMMON_BODY_FORMAT));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pr[i].ToString(), COMMON_BODY_FORMAT));
                            break;
                    }
                }
                // The same padding as the caption row, using the body style, so every body row
                // also ends at lastColumnLetter.
                columnLetter = ExcelUtil.GetColumnLetter(j);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    j++;
                    columnLetter = ExcelUtil.GetColumnLetter(j);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, COMMON_BODY_FORMAT));
                }
                row++;
            }

            return row;
        }

        /// <summary>
        /// Same layout as BOMHeader for document sections, except that only related_id is widened,
        /// spanning six columns (k += 5). Example with columns sort_order and related_id: index 1,
        /// then 2 to 7, then padding fills 8 and 9. It returns row + 2, or row unchanged for a
        /// table with no columns.
        /// </summary>
        private static int DocumentsHeader(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            DataTable dt = sc.Content;
            if (dt.Columns.Count > 0)
            {
                string columnLetter = "A";
                ExcelFormat MERGED_CELLS_FORMAT = new ExcelFormat(ft);
                MERGED_CELLS_FORMAT.MergeCells = true;
                MERGED_CELLS_FORMAT.MergeCellReference = String.Format(columnLetter + "{0}:" + lastColumnLetter + "{0}", row);
                elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), sc.Header, MERGED_CELLS_FORMAT));
                ExcelFormat HEADER_FIELDS_FORMAT = new ExcelFormat(ft);
                HEADER_FIELDS_FORMAT.BackgroundColor = "FF33CBCC";

                int k = 0;
                row++;

                PartDocuments pd;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    pd = (PartDocuments)Enum.Parse(typeof(PartDocuments), dt.Columns[j].ColumnName, true);
                    ExcelFormat hff = new ExcelFormat(HEADER_FIELDS_FORMAT);
                    k++;
                    switch (pd)
                    {
                        case PartDocuments.related_id:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k += 5;
                            hff.MergeCells = true;
                            hff.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hff));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(k) + "{0}", row), dt.Columns[j].Caption, HEADER_FIELDS_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(k);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    k++;
                    columnLetter = ExcelUtil.GetColumnLetter(k);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, HEADER_FIELDS_FORMAT));
                }
                row++;
            }
            return row;
        }
        /// <summary>
        /// One row per document, using the same spans as DocumentsHeader: related_id is merged
        /// across six columns and sort_order is written as an integer when present. The cast
        /// requires sc.Content to be a PartDocumentsDataTable. The method returns row plus the
        /// number of data rows.
        /// </summary>
        private static int DocumentsRow(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {

            ExcelFormat COMMON_BODY_FORMAT = new ExcelFormat(ft);
            COMMON_BODY_FORMAT.FontColor = "FF0265CB";
            COMMON_BODY_FORMAT.BackgroundColor = "FFCCFFFF";

            string columnLetter;
            PartDocumentsDataTable pddt = (PartDocumentsDataTable)sc.Content;
            PartDocuments pd;
            int j = 0;
            foreach (PartDocumentsRow pdr in pddt.Rows)
            {
                j = 0;
                for (int i = 0; i < pddt.Columns.Count; i++)
                {
                    pd = (PartDocuments)Enum.Parse(typeof(PartDocuments), pddt.Columns[i].ColumnName, true);
                    ExcelFormat cbf = new ExcelFormat(COMMON_BODY_FORMAT);
                    j++;
                    switch (pd)
                    {
                        case PartDocuments.sort_order:
                            // The unmerged cells use the shared body format directly; the per-cell
                            // cbf is used only where a merge range has to be set.
                            if (!pdr.Issort_orderNull()) elements.Add(new ExcelIntNumber(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pdr.sort_order, COMMON_BODY_FORMAT));
                            else elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), String.Empty, COMMON_BODY_FORMAT));
                            break;
                        case PartDocuments.related_id:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 5;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pdr[i].ToString(), cbf));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pdr[i].ToString(), COMMON_BODY_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(j);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    j++;
                    columnLetter = ExcelUtil.GetColumnLetter(j);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, COMMON_BODY_FORMAT));
                }
                row++;
            }

            return row;
        }

        /// <summary>
        /// Caption row for change requests: requested spans two columns (k++), description four (k
        /// += 3) and the other columns one each. Like the other caption builders, it returns row +
        /// 2, or row unchanged when the table has no columns.
        /// </summary>
        private static int ChangeRequestsHeader(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            DataTable dt = sc.Content;
            if (dt.Columns.Count > 0)
            {
                string columnLetter = "A";
                ExcelFormat MERGED_CELLS_FORMAT = new ExcelFormat(ft);
                MERGED_CELLS_FORMAT.MergeCells = true;
                MERGED_CELLS_FORMAT.MergeCellReference = String.Format(columnLetter + "{0}:" + lastColumnLetter + "{0}", row);
                elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), sc.Header, MERGED_CELLS_FORMAT));
                ExcelFormat HEADER_FIELDS_FORMAT = new ExcelFormat(ft);
                HEADER_FIELDS_FORMAT.BackgroundColor = "FF33CBCC";

                int k = 0;
                row++;

                PartChangeRequests pcr;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    pcr = (PartChangeRequests)Enum.Parse(typeof(PartChangeRequests), dt.Columns[j].ColumnName, true);
                    ExcelFormat hff = new ExcelFormat(HEADER_FIELDS_FORMAT);
                    k++;
                    switch (pcr)
                    {
                        case PartChangeRequests.requested:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k++;
                            hff.MergeCells = true;
                            hff.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hff));
                            break;
                        case PartChangeRequests.description:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k += 3;
                            hff.MergeCells = true;
                            hff.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hff));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(k) + "{0}", row), dt.Columns[j].Caption, HEADER_FIELDS_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(k);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    k++;
                    columnLetter = ExcelUtil.GetColumnLetter(k);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, HEADER_FIELDS_FORMAT));
                }
                row++;
            }
            return row;
        }
        /// <summary>
        /// One row per change request, mirroring the caption spans. The cast requires a
        /// PartChangeRequestsDataTable; the method returns row plus the number of data rows.
        /// </summary>
        private static int ChangeRequestsRow(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            ExcelFormat COMMON_BODY_FORMAT = new ExcelFormat(ft);
            COMMON_BODY_FORMAT.FontColor = "FF0265CB";
            COMMON_BODY_FORMAT.BackgroundColor = "FFCCFFFF";

            string columnLetter;
            PartChangeRequestsDataTable pcrdt = (PartChangeRequestsDataTable)sc.Content;
            PartChangeRequests pcr;
            int j = 0;
            foreach (PartChangeRequestsRow pcrr in pcrdt.Rows)
            {
                j = 0;
                for (int i = 0; i < pcrdt.Columns.Count; i++)
                {
                    pcr = (PartChangeRequests)Enum.Parse(typeof(PartChangeRequests), pcrdt.Columns[i].ColumnName, true);
                    ExcelFormat cbf = new ExcelFormat(COMMON_BODY_FORMAT);
                    j++;
                    switch (pcr)
                    {
                        case PartChangeRequests.requested:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 1;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pcrr[i].ToString(), cbf));
                            break;
                        case PartChangeRequests.description:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 3;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pcrr[i].ToString(), cbf));
                            break;
                        // The date column stays one column wide, unlike requested and description.
                        // It is left-aligned and written as a date cell, or as empty text when the
                        // field is null.
                        case PartChangeRequests.date:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            cbf.ApplyAlignment = true;
                            cbf.HorizAlignment = HorizontalAlignmentValues.Left;
                            if (!pcrr.IsdateNull()) elements.Add(new ExcelDateTime(String.Format(columnLetter + "{0}", row), pcrr.date, 14, cbf));
                            else elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, cbf));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pcrr[i].ToString(), COMMON_BODY_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(j);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    j++;
                    columnLetter = ExcelUtil.GetColumnLetter(j);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, COMMON_BODY_FORMAT));
                }
                row++;
            }

            return row;
        }

        /// <summary>
        /// Caption row for ECO history: description spans five columns (k += 4), release_date two
        /// (k += 1) and the rest one each. It returns row + 2, or row unchanged when the table has
        /// no columns.
        /// </summary>
        private static int ECOHistoryHeader(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            DataTable dt = sc.Content;
            if (dt.Columns.Count > 0)
            {
                string columnLetter = "A";
                ExcelFormat MERGED_CELLS_FORMAT = new ExcelFormat(ft);
                MERGED_CELLS_FORMAT.MergeCells = true;
                MERGED_CELLS_FORMAT.MergeCellReference = String.Format(columnLetter + "{0}:" + lastColumnLetter + "{0}", row);
                elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), sc.Header, MERGED_CELLS_FORMAT));
                ExcelFormat HEADER_FIELDS_FORMAT = new ExcelFormat(ft);
                HEADER_FIELDS_FORMAT.BackgroundColor = "FF33CBCC";
                row++;

                int k = 0;

                PartECOHistory pech;
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    pech = (PartECOHistory)Enum.Parse(typeof(PartECOHistory), dt.Columns[j].ColumnName, true);
                    ExcelFormat hff = new ExcelFormat(HEADER_FIELDS_FORMAT);
                    k++;
                    switch (pech)
                    {
                        case PartECOHistory.description:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k += 4;
                            hff.MergeCells = true;
                            hff.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hff));
                            break;
                        case PartECOHistory.release_date:
                            columnLetter = ExcelUtil.GetColumnLetter(k);
                            k += 1;
                            hff.MergeCells = true;
                            hff.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(k) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), dt.Columns[j].Caption, hff));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(k) + "{0}", row), dt.Columns[j].Caption, HEADER_FIELDS_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(k);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    k++;
                    columnLetter = ExcelUtil.GetColumnLetter(k);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, HEADER_FIELDS_FORMAT));
                }
                row++;
            }
            return row;
        }
        /// <summary>
        /// One row per ECO history entry, mirroring the caption spans. release_date is merged
        /// across two left-aligned columns and written as a date cell or as empty text when null.
        /// The cast requires a PartECOHistoryDataTable.
        /// </summary>
        private static int ECOHistoryRow(int row, string lastColumnLetter, SectionContent sc, ExcelFormat ft, List<ExcelElement> elements)
        {
            ExcelFormat COMMON_BODY_FORMAT = new ExcelFormat(ft);
            COMMON_BODY_FORMAT.FontColor = "FF0265CB";
            COMMON_BODY_FORMAT.BackgroundColor = "FFCCFFFF";

            string columnLetter;
            PartECOHistoryDataTable pechdt = (PartECOHistoryDataTable)sc.Content;
            PartECOHistory pch;
            int j = 0;
            foreach (PartECOHistoryRow pechr in pechdt.Rows)
            {
                j = 0;
                for (int i = 0; i < pechdt.Columns.Count; i++)
                {
                    pch = (PartECOHistory)Enum.Parse(typeof(PartECOHistory), pechdt.Columns[i].ColumnName, true);
                    ExcelFormat cbf = new ExcelFormat(COMMON_BODY_FORMAT);
                    j++;
                    switch (pch)
                    {
                        case PartECOHistory.description:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 4;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), pechr[i].ToString(), cbf));
                            break;
                        case PartECOHistory.release_date:
                            columnLetter = ExcelUtil.GetColumnLetter(j);
                            j += 1;
                            cbf.MergeCells = true;
                            cbf.MergeCellReference = String.Format(columnLetter + "{0}:" + ExcelUtil.GetColumnLetter(j) + "{0}", row);
                            cbf.ApplyAlignment = true;
                            cbf.HorizAlignment = HorizontalAlignmentValues.Left;
                            if (!pechr.Isrelease_dateNull()) elements.Add(new ExcelDateTime(String.Format(columnLetter + "{0}", row), pechr.release_date, 14, cbf));
                            else elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, cbf));
                            break;
                        default:
                            elements.Add(new ExcelString(String.Format(ExcelUtil.GetColumnLetter(j) + "{0}", row), pechr[i].ToString(), COMMON_BODY_FORMAT));
                            break;
                    }
                }
                columnLetter = ExcelUtil.GetColumnLetter(j);
                while (columnLetter.CompareTo(lastColumnLetter) < 0)
                {
                    j++;
                    columnLetter = ExcelUtil.GetColumnLetter(j);
                    elements.Add(new ExcelString(String.Format(columnLetter + "{0}", row), String.Empty, COMMON_BODY_FORMAT));
                }
                row++;
            }
            return row;
        }
        
        /// <summary>
        /// Inserts the pair only when the key is absent, so for a repeated key the first value
        /// stays and later ones are ignored.
        /// </summary>
        private static void Add(Dictionary<string, int> dictionary, string key, int value)
        {
            try
            {
                if (!dictionary.ContainsKey(key))
                    dictionary.Add(key, value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Maps each column name of a section to the number of extra columns that field occupies
        /// beyond its first, chosen by section type: for BOM, name maps to 3, meaning four columns
        /// in total. Column names outside the section's enum make Enum.Parse throw, and an
        /// unhandled section type yields an empty map.
        /// </summary>
        private static Dictionary<string, int> GetColumnsLength(SectionContent sc)
        {
            Dictionary<string, int> columnsLength = new Dictionary<string, int>();
            DataTable dt = sc.Content;
            string columnName = String.Empty;
            switch (sc.Type)
            {
                case PartContentType.BillOfMaterials:
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        columnName = dt.Columns[i].ColumnName;
                        switch ((PartBOM)Enum.Parse(typeof(PartBOM), columnName, true))
                        {
                            case PartBOM.item_number:
                                Add(columnsLength, columnName, 1);
                                break;
                            case PartBOM.name:
                                Add(columnsLength, columnName, 3);
                                break;
                            default:
                                Add(columnsLength, columnName, 0);
                                break;
                        }
                    }
                    break;
                case PartContentType.Documents:
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        columnName = dt.Columns[i].ColumnName;
                        PartDocuments pd = (PartDocuments)Enum.Parse(typeof(PartDocuments), columnName, true);
                        switch (pd)
                        {
                            case PartDocuments.related_id:
                                Add(columnsLength, columnName, 5);
                                break;
                            default:
                                Add(columnsLength, columnName, 0);
                                break;
                        }
                    }
                    break;
                case PartContentType.ChangeRequests:
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        columnName = dt.Columns[i].ColumnName;
                        switch ((PartChangeRequests)Enum.Parse(typeof(PartChangeRequests), columnName, true))
                        {
                            case PartChangeRequests.requested:
                                Add(columnsLength, columnName, 2);
                                break;
                            case PartChangeRequests.description:
                                Add(columnsLength, columnName, 3);
                                break;
                            default:
                                Add(columnsLength, columnName, 0);
                                break;
                        }
                    }
                    break;
                case PartContentType.ECOHistory:
                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        columnName = dt.Columns[i].ColumnName;
                        switch ((PartECOHistory)Enum.Parse(typeof(PartECOHistory), columnName, true))
                        {
                            case PartECOHistory.description:
                                Add(columnsLength, columnName, 4);
                                break;
                            case PartECOHistory.release_date:
                                Add(columnsLength, columnName, 1);
                                break;
                            default:
                                Add(columnsLength, columnName, 0);
                                break;
                        }
                    }
                    break;
            }
            return columnsLength;
        }

        /// <summary>
        /// Returns a new list of the sections whose Type matches, in source order. A null source
        /// gives an empty list, which lets FillDataStructure call it even when contentList is null.
        /// </summary>
        private static List<SectionContent> GetByType(PartContentType type, List<SectionContent> sourceList)
        {
            List<SectionContent> list = new List<SectionContent>();
            if (sourceList != null)
            {
                for (int i = 0; i < sourceList.Count; i++)
                    if (sourceList[i].Type == type)
                        list.Add(sourceList[i]);
            }
            return list;
        }
        /// <summary>
        /// Adds the source sections to the end of destinationList in order; a null source adds
        /// nothing. FillDataStructure passes data.Content itself, so the sections land directly in
        /// the report's section list.
        /// </summary>
        private static void Append(List<SectionContent> sourceList, List<SectionContent> destinationList)
        {
            if (destinationList == null)
                destinationList = new List<SectionContent>();
            if (sourceList != null)
            {
                for (int i = 0; i < sourceList.Count; i++)
                    destinationList.Add(sourceList[i]);
            }
        }
        
    }
}
