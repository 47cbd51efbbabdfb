using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LorveLia.Tables;

namespace LorveLia
{
    /// <summary>
    /// Lists the dimension styles the caller put in lorveLiaControl1.DXF, lets the user edit the selected one,
    /// previews it on a sample dimension and sets the current style (currentDimStyle).
    /// </summary>
    internal partial class DimStyleSelector : Form
    {
        /// <summary>Names of the blocks that can be used as arrowheads.</summary>
        internal List<string> blocks = new List<string>();
        /// <summary>Name of the current dimension style (DIMSTYLE); in on show, out on OK.</summary>
        internal string currentDimStyle = "";

        private Entities.EntityObject preview;
        private const string DefaultArrow = "(default)";

        public DimStyleSelector()
        {
            InitializeComponent();
        }

        private DimensionStyle SelectedStyle
        {
            get
            {
                string name = ComboBox1.Text;
                return string.IsNullOrEmpty(name) ? null : lorveLiaControl1.DXF?.DimensionStyles[name];
            }
        }

        private void DimStyleSelector_Load(object sender, EventArgs e)
        {
            comboBoxArrow.Items.Clear();
            comboBoxArrow.Items.Add(DefaultArrow);
            if (blocks != null)
                foreach (string b in blocks) comboBoxArrow.Items.Add(b);
            labelCurrent.Text = "Current style: " + currentDimStyle;
            int i = ComboBox1.FindStringExact(currentDimStyle ?? "");
            if (i < 0 && ComboBox1.Items.Count > 0) i = 0;
            if (i >= 0) ComboBox1.SelectedIndex = i;
        }

        private void ComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            DimensionStyle style = SelectedStyle;
            propertyGrid1.SelectedObject = style;
            string arrow = style?.DimArrow1?.Name;
            int i = arrow == null ? 0 : comboBoxArrow.FindStringExact(arrow);
            comboBoxArrow.SelectedIndexChanged -= comboBoxArrow_SelectedIndexChanged;
            comboBoxArrow.SelectedIndex = comboBoxArrow.Items.Count == 0 ? -1 : Math.Max(0, i);
            comboBoxArrow.SelectedIndexChanged += comboBoxArrow_SelectedIndexChanged;
            DrawPreview();
        }

        private void comboBoxArrow_SelectedIndexChanged(object sender, EventArgs e)
        {
            DimensionStyle style = SelectedStyle;
            if (style == null || comboBoxArrow.SelectedIndex < 0) return;
            Blocks.Block block = comboBoxArrow.SelectedIndex == 0 ? null : lorveLiaControl1.DXF.Blocks[comboBoxArrow.Text];
            style.DimArrow1 = block;
            style.DimArrow2 = block;
            propertyGrid1.Refresh();
            DrawPreview();
        }

        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            DrawPreview();
        }

        /// <summary>Draws a sample linear dimension with the selected style.</summary>
        private void DrawPreview()
        {
            try
            {
                if (preview != null) lorveLiaControl1.DXF.RemoveEntity(preview);
                preview = null;
                if (SelectedStyle == null) return;
                preview = lorveLiaControl1.AddLinearDimension(new Vector3(0, 0, 0), new Vector3(100, 0, 0), 20, 0, SelectedStyle.Name);
                lorveLiaControl1.ZoomExtents();
                lorveLiaControl1.Refresh();
            }
            catch
            {
                // The preview is a convenience; a style the drawing code cannot render leaves it empty.
            }
        }

        private void buttonSetCurrent_Click(object sender, EventArgs e)
        {
            if (SelectedStyle == null) return;
            currentDimStyle = SelectedStyle.Name;
            labelCurrent.Text = "Current style: " + currentDimStyle;
        }
    }
}
