// Example caller of the OOXMLGenerator library: it makes the report of one part through the
// Aras.IOM stand-in in stubs/ and saves the workbook as an .xlsx file.
using System;
using System.Drawing;
using System.IO;
using Aras.IOM;
using OOXMLGenerator.Report;

namespace PartReport
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: PartReport.exe DATA.xml PART_ID LOGO_IMAGE OUTPUT.xlsx");
                return 2;
            }

            var innovator = new Innovator(args[0]);
            string error = string.Empty;
            using (Image logo = Image.FromFile(args[2]))
            {
                if (!ExcelReportGenerator.Generate(innovator, args[1], logo, ref error, out Stream stream, null, false))
                {
                    Console.Error.WriteLine(error);
                    return 1;
                }
                stream.Position = 0;
                using (FileStream file = File.Create(args[3]))
                    stream.CopyTo(file);
            }
            Console.WriteLine("Wrote " + args[3]);
            return 0;
        }
    }
}
