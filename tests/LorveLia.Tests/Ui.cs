using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorveLia;

namespace LorveLia.Tests
{
    /// <summary>Hosts a LorveLiaControl on a shown form, as a host program does, and answers dialogs as a user would.
    /// The control keeps the first instance in a static (myDXF) that raises its events, so the tests share one host.</summary>
    internal sealed class Host
    {
        private static Host shared;
        public static Host Shared => shared ?? (shared = new Host());

        public readonly Form Form;
        public readonly LorveLiaControl Control;

        private Host(int width = 400, int height = 300)
        {
            Form = new Form { ClientSize = new Size(width, height), ShowInTaskbar = false };
            Control = new LorveLiaControl { Dock = DockStyle.Fill };
            Form.Controls.Add(Control);
            Form.Show();
            Application.DoEvents();
        }

        /// <summary>Runs an action; each modal dialog that it opens is handed to answer (default: the licence reminder's OK).</summary>
        public static T WithDialogs<T>(Func<T> action, Func<Form, bool> answer = null)
        {
            answer = answer ?? PressOk;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.Modal && f.Visible) answer(f);
            };
            timer.Start();
            try { return action(); }
            finally { timer.Stop(); timer.Dispose(); }
        }

        public static void WithDialogs(Action action, Func<Form, bool> answer = null) =>
            WithDialogs(() => { action(); return 0; }, answer);

        /// <summary>Presses the button whose DialogResult is OK, as a user closes the licence reminder.</summary>
        public static bool PressOk(Form f) => Press(f, DialogResult.OK);

        public static bool Press(Form f, DialogResult result)
        {
            var button = All(f).OfType<Button>().FirstOrDefault(b => b.DialogResult == result && b.Visible);
            if (button == null) return false;
            button.PerformClick();
            return true;
        }

        public static System.Collections.Generic.IEnumerable<Control> All(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        public bool Read(string file) => WithDialogs(() => Control.ReadDXF(file));

        public void NewDrawing() => WithDialogs(() => Control.NewDrawing());

        public Bitmap Snapshot()
        {
            Control.Invalidate();
            Application.DoEvents();
            var bmp = new Bitmap(Control.Width, Control.Height);
            Control.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
            return bmp;
        }
    }

    internal static class Files
    {
        public static string Temp(string ext) => Path.Combine(Path.GetTempPath(), "lorvelia-" + Guid.NewGuid().ToString("N") + ext);

        public static string Data(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);

        /// <summary>Writes a text DXF from group code / value pairs.</summary>
        public static string Dxf(params object[] pairs)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                sb.Append(Convert.ToString(pairs[i], System.Globalization.CultureInfo.InvariantCulture)).Append("\r\n")
                  .Append(Convert.ToString(pairs[i + 1], System.Globalization.CultureInfo.InvariantCulture)).Append("\r\n");
            string file = Temp(".dxf");
            File.WriteAllText(file, sb.ToString());
            return file;
        }
    }
}
