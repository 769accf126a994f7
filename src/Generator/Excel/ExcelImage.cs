/*
 * Places an image, held as a string of image data, between two cell anchors. Each of the four
 * anchor offsets starts as "0" and can be changed afterwards through its public field.
 */
namespace OOXMLGenerator.Generator.Excel
{
    internal class ExcelImage : ExcelElement
    {
        public string ImageData { get; set; }
        public string Cell2 { get; set; }
        public string Cell1ColumnOffset;
        public string Cell1RowOffset;
        public string Cell2ColumnOffset;
        public string Cell2RowOffset;

        public ExcelImage(string cell1, string cell2, string imagedata)
        {
            Cell = cell1;
            Cell2 = cell2;
            ImageData = imagedata;
            Cell1ColumnOffset = "0";
            Cell1RowOffset = "0";
            Cell2ColumnOffset = "0";
            Cell2RowOffset = "0";
        }
    }
}
