/*
 * Pairs a cell reference with a boolean value; the optional format replaces the default one, which
 * applies neither font nor background.
 */
namespace OOXMLGenerator.Generator.Excel
{
    internal class ExcelBool : ExcelElement
    {
        public bool Boolean { get; set; }

        public ExcelBool(string cell, bool boolean)
        {
            Cell = cell;
            Boolean = boolean;
        }

        public ExcelBool(string cell, bool boolean, ExcelFormat format)
        {
            Cell = cell;
            Boolean = boolean;
            Format = format;
        }
    }
}
