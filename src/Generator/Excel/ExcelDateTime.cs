namespace OOXMLGenerator.Generator.Excel
{
    using System;

    /// <summary>
    /// A date/time cell value, shown with the number format selected by NumberFormatId.
    /// </summary>
    internal class ExcelDateTime : ExcelElement
    {
        // Date and time
        private DateTime date;

        // NumberFormatID
        private uint numberFormatId;

        /// <summary>
        /// Initializes the ExcelDateTime with its cell, date and number format
        /// </summary>
        /// <param name="cell">Cell reference of this element in the excel sheet</param>
        /// <param name="date">Date and time</param>
        /// <param name="numberFormatId">Number format Id</param>
        public ExcelDateTime(string cell, DateTime date, uint numberFormatId)
        {
            this.Cell = cell;
            this.Date = date;
            this.NumberFormatId = numberFormatId;
        }

        /// <summary>
        /// Initializes the ExcelDateTime with its cell, date, number format and formatting
        /// </summary>
        /// <param name="cell">Cell reference of this element in the excel sheet</param>
        /// <param name="date">Date and time</param>
        /// <param name="numberFormatId">Number format Id</param>
        /// <param name="format">Formatting of this cell</param>
        public ExcelDateTime(string cell, DateTime date, uint numberFormatId, ExcelFormat format)
        {
            this.Cell = cell;
            this.Date = date;
            // Format is set before NumberFormatId here; the two are independent properties, so the
            // order does not matter.
            this.Format = format;
            this.NumberFormatId = numberFormatId;
        }

        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        public uint NumberFormatId
        {
            get { return numberFormatId; }
            set { numberFormatId = value; }
        }
    }
}
