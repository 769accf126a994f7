/*
 * Base for spreadsheet cell items: each holds a cell reference and a format that starts as a new
 * ExcelFormat with font and background turned off.
 */
namespace OOXMLGenerator.Generator.Excel
{
    internal abstract class ExcelElement
    {
        private ExcelFormat _format = new ExcelFormat();

        public ExcelElement()
        {
            _format.ApplyFont = false;
            _format.ApplyBackground = false;
        }

        public string Cell { get; set; }

        public ExcelFormat Format
        {
            get { return _format; }
            set { _format = value; }
        }
    }
}
