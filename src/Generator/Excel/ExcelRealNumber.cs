namespace OOXMLGenerator.Generator.Excel
{
    /// <summary>
    /// A numeric cell value. Cell and Format are inherited from ExcelElement.
    /// </summary>
    internal class ExcelRealNumber : ExcelElement
    {
        // Numeric value of the cell
        double number;

        /// <summary>
        /// Initializes the ExcelRealNumber with its cell and value
        /// </summary>
        /// <param name="cell">Cell reference of this element in the excel sheet</param>
        /// <param name="number">Numeric value of this element</param>
        public ExcelRealNumber(string cell, double number)
        {
            this.Cell = cell;
            this.Number = number;
        }

        /// <summary>
        /// Initializes the ExcelRealNumber with its cell, value and formatting
        /// </summary>
        /// <param name="cell">Cell reference of this element in the excel sheet</param>
        /// <param name="number">Numeric value of this element</param>
        /// <param name="format">Formatting of this cell</param>
        public ExcelRealNumber(string cell, double number, ExcelFormat format)
        {
            this.Cell = cell;
            this.Number = number;
            this.Format = format;
        }

        public double Number
     {
            get { return number; }
            set { number = value; }
        }
    }
}
