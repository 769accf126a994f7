using OOXMLGenerator.Generator.Excel;

namespace OOXMLGenerator.Utils
{
    /// <summary>
    /// Helpers for spreadsheet column letters and the preset cell formats.
    /// </summary>
    class ExcelUtil
    {
        /// <summary>
        /// Splits columnNo - 1 into groups of 26: the group gives the first letter and the place
        /// in it the second. 3 gives "C", 27 gives "AA" and 28 gives "AB".
        /// </summary>
        internal static string GetColumnLetter(int columnNo)
        {
            string firstLetter = string.Empty;
            string secondLetter = string.Empty;

            int group = (columnNo - 1) / 26;
            int col = (columnNo - 1) % 26 + 1;

            // The first letter is capped at "I", and past group 9 position 22 the second letter is
            // held at "V", so results never go beyond "IV", column 256.
            if (group > 0 && group <= 9)
                firstLetter = ((char)(65 + group - 1)).ToString();
            else if (group > 9)
                firstLetter = "I";

            if (col == 0)
                secondLetter = "A";
            else if (group < 9 || ((group == 9) && (col < 23)))
                secondLetter = ((char)(65 + col - 1)).ToString();
            else
                secondLetter = "V";

            return (firstLetter + secondLetter).Trim();
        }

        /// <summary>
        /// Preset for the logo cell: 16 pt black right-aligned text in a row 49.5 pt high with the
        /// column 10.71 characters wide.
        /// </summary>
        internal static ExcelFormat FormatCompanyLogo()
        {
            return new ExcelFormat()
            {
                ApplyFont = true,
                Font = "Corbel",
                FontColor = "FF000000",
                FontSize = 16,
                ApplyAlignment = true,
                AlignmentWrapText = true,
                HorizAlignment = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Right,
                ApplyRowHeight = true,
                RowHeight = 49.50,
                ApplyColumnWidth = true,
                ColumnWidth = 10.71
            };
        }

        /// <summary>
        /// Preset for header attribute cells: bold blue text on a light cyan fill in a row 20.75 pt
        /// high. The column width is left unchanged.
        /// </summary>
        internal static ExcelFormat FormatHeaderAttributes()
        {
            return new ExcelFormat()
            {
                ApplyFont = true,
                Font = "Britannic Bold",
                FontColor = "FF0265CB",
                FontSize = 11,
                ApplyBackground = true,
                BackgroundColor = "FFCCFFFF",
                ApplyAlignment = true,
                AlignmentWrapText = true,
                HorizAlignment = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Right,
                ApplyRowHeight = true,
                RowHeight = 20.75
            };
        }
    }
}
