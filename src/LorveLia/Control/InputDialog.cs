using System;
using System.Globalization;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Asks for one line of text (or a number when ForceNumeric is set).</summary>
    internal partial class InputDialog : Form
    {
        /// <summary>When true only digits, one decimal separator and a leading minus sign can be typed.</summary>
        internal bool ForceNumeric = false;

        public InputDialog()
        {
            InitializeComponent();
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!ForceNumeric || char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar)) return;
            string sep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string text = textBox1.Text;
            if (e.KeyChar.ToString() == sep && !text.Contains(sep)) return;
            if (e.KeyChar == '-' && textBox1.SelectionStart == 0 && !text.Contains("-")) return;
            e.Handled = true;
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if (ForceNumeric && !double.TryParse(textBox1.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
            {
                textBox1.Focus();
                textBox1.SelectAll();
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
