using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using LabelPrinter;

namespace Example
{
    /// <summary>
    /// Opens a label template, saves its image as label.png and prints it on a network printer.
    /// Usage: Example label.lsf printer-ip
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example <label.lsf> <printer-ip>");
                return 2;
            }
            ZMPrinter printer = new ZMPrinter();
            ZMLabel label = new ZMLabel();
            List<LabelObject> objects = new List<LabelObject>();
            string error = new LSFUtility().OpenLabel(args[0], ref printer, ref label, ref objects);
            if (error != "")
            {
                Console.Error.WriteLine("OpenLabel: " + error);
                return 1;
            }

            PrintUtility print = new PrintUtility();
            using (Bitmap image = print.GetLabelImage(printer, label, objects, 1))
            {
                image.Save("label.png", ImageFormat.Png);
            }
            Console.WriteLine("label.png written");

            printer.printerinterface = PrinterStyle.NET;
            printer.printernetip = args[1];
            Console.WriteLine(print.PrintLabel(printer, label, objects, true, true));
            return 0;
        }
    }
}
