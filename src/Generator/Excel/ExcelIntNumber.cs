/*
 * Holds an integer for one spreadsheet cell, with an optional format; Cell and Format are
 * inherited from ExcelElement.
 */
namespace OOXMLGenerator.Generator.Excel
{
    class ExcelIntNumber : ExcelElement
    {
        private int number;

        /// <summary>
        /// Leaves Format at whatever default ExcelElement gives it.
        /// </summary>
        public ExcelIntNumber(string cell, int number)
        {
            this.Cell = cell;
            this.Number = number;
        }

        public ExcelIntNumber(string cell, int number, ExcelFormat format)
        {
            this.Cell = cell;
            this.Number = number;
            this.Format = format;
        }

        public int Number { get => number; set => number = value; }
    }
}
