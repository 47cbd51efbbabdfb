using System;
using System.IO;
using System.Windows.Forms;
using LorveLia;

namespace LorveLiaViewer
{
    /// <summary>Shows the DXF file named on the command line in a LorveLiaControl.</summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LorveLiaViewer file.dxf");
                return 1;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var form = new Form { Text = "LorveLia Viewer - " + args[0], Width = 1024, Height = 768 };
            var viewer = new LorveLiaControl { Dock = DockStyle.Fill };
            form.Controls.Add(viewer);
            form.Shown += (s, e) =>
            {
                // ReadDXF wants a path with a folder part (a bare file name counts as not found).
                viewer.ReadDXF(Path.GetFullPath(args[0]));
                viewer.ZoomExtents();
            };
            Application.Run(form);
            return 0;
        }
    }
}
