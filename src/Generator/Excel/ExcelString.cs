/*
 * Pairs a cell reference with text; the optional format replaces the default one, which applies
 * neither font nor background.
 */
namespace OOXMLGenerator.Generator.Excel
{
    internal class ExcelString : ExcelElement
    {
        public string Text { get; set; }

        public ExcelString(string cell, string text)
        {
            Cell = cell;
            Text = text;
        }

        public ExcelString(string cell, string text, ExcelFormat format)
        {
            Cell = cell;
            Text = text;
            Format = format;
        }
    }
}
