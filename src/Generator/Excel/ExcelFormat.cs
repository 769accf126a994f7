/*
 * Describes how one cell is to be styled. Each group of style values (font, background, alignment,
 * merging, row height, column width) is paired with a flag that says whether that group applies.
 * The default constructor clears every flag, and the copy constructor copies each property, so a
 * caller can take a preset and change fields without touching the source.
 */
using DocumentFormat.OpenXml.Spreadsheet;

namespace OOXMLGenerator.Generator.Excel
{
    internal class ExcelFormat
    {
        public bool ApplyFont { get; set; }
        public string Font { get; set; }
        public double FontSize { get; set; }
        public string FontColor { get; set; }
        public bool FontBold { get; set; }
        public bool ApplyBackground { get; set; }
        public string BackgroundColor { get; set; } // RGB in hex with Alpha
        public bool ApplyAlignment { get; set; }
        public HorizontalAlignmentValues HorizAlignment { get; set; }
        public bool AlignmentWrapText { get; set; }
        public bool MergeCells { get; set; }
        public string MergeCellReference { get; set; }
        // Height is set in points. i.e. 15 = 15 pt
        public bool ApplyRowHeight { get; set; }
        public double RowHeight { get; set; }
        // Width is set in characters. i.e. 15 = 15 character width
        public bool ApplyColumnWidth { get; set; }
        public double ColumnWidth { get; set; }


        /// <summary>
        /// With every flag false, a new format applies nothing until a caller turns a group on;
        /// FontBold also starts false.
        /// </summary>
        public ExcelFormat()
        {
            ApplyFont = false;
            ApplyBackground = false;
            ApplyAlignment = false;
            MergeCells = false;
            ApplyRowHeight = false;
            ApplyColumnWidth = false;
            FontBold = false;
        }

        /// <summary>
        /// String properties are shared with the source, but strings are immutable, so later
        /// changes to the copy never reach the source.
        /// </summary>
        public ExcelFormat(ExcelFormat copy)
        {
            ApplyFont = copy.ApplyFont;
            Font = copy.Font;
            FontSize = copy.FontSize;
            FontColor = copy.FontColor;
            FontBold = copy.FontBold;
            ApplyBackground = copy.ApplyBackground;
            BackgroundColor = copy.BackgroundColor;
            ApplyAlignment = copy.ApplyAlignment;
            HorizAlignment = copy.HorizAlignment;
            AlignmentWrapText = copy.AlignmentWrapText;
            MergeCells = copy.MergeCells;
            MergeCellReference = copy.MergeCellReference;
            ApplyRowHeight = copy.ApplyRowHeight;
            RowHeight = copy.RowHeight;
            ApplyColumnWidth = copy.ApplyColumnWidth;
            ColumnWidth = copy.ColumnWidth;
        }
    }
}
