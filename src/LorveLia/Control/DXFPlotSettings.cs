using System;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Edits the control's Plot* properties; OK stores them, Cancel leaves them unchanged.</summary>
    internal partial class DXFPlotSettings : Form
    {
        internal LorveLiaControl thisDXF;

        public DXFPlotSettings()
        {
            InitializeComponent();
            Fill(comboBoxMode, typeof(PlotModeType));
            Fill(comboBoxUnits, typeof(PlotUnitsType));
            Fill(comboBoxOrientation, typeof(PlotOrientationType));
            Fill(comboBoxRendering, typeof(PlotRenderingType));
        }

        private static void Fill(ComboBox box, Type enumType)
        {
            foreach (object v in Enum.GetValues(enumType)) box.Items.Add(v);
            // Preselecting the first member means SelectedItem is never null for the casts in
            // ButtonOk_Click. An enum with no members would make this assignment throw.
            box.SelectedIndex = 0;
        }

        /// <summary>
        /// Assigning a NumericUpDown value outside Minimum..Maximum throws, so the stored value is
        /// clamped first; a PlotScale of 0 shows as 0.001.
        /// </summary>
        private static void Set(NumericUpDown box, double value)
        {
            decimal v = (decimal)value;
            box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, v));
        }

        private void DXFPlotSettings_Load(object sender, EventArgs e)
        {
            // With no target control, OK is disabled, so the dialog can only be cancelled and
            // nothing is written.
            if (thisDXF == null)
            {
                ButtonOk.Enabled = false;
                return;
            }
            comboBoxMode.SelectedItem = thisDXF.PlotMode;
            comboBoxUnits.SelectedItem = thisDXF.PlotUnits;
            comboBoxOrientation.SelectedItem = thisDXF.PlotOrientation;
            comboBoxRendering.SelectedItem = thisDXF.PlotRendering;
            Set(numericScale, thisDXF.PlotScale);
            Set(numericPenWidth, thisDXF.PlotPenWidth);
            Set(numericAspectRatio, thisDXF.PlotAspectRatio);
            Set(numericMarginLeft, thisDXF.PlotMarginLeft);
            Set(numericMarginTop, thisDXF.PlotMarginTop);
            Set(numericMarginRight, thisDXF.PlotMarginRight);
            Set(numericMarginBottom, thisDXF.PlotMarginBottom);
            Set(numericOffsetX, thisDXF.PlotOffset.X);
            Set(numericOffsetY, thisDXF.PlotOffset.Y);
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if (thisDXF != null)
            {
                thisDXF.PlotMode = (PlotModeType)comboBoxMode.SelectedItem;
                thisDXF.PlotUnits = (PlotUnitsType)comboBoxUnits.SelectedItem;
                thisDXF.PlotOrientation = (PlotOrientationType)comboBoxOrientation.SelectedItem;
                thisDXF.PlotRendering = (PlotRenderingType)comboBoxRendering.SelectedItem;
                // The decimal editor values are narrowed to float here, while the offset below is
                // kept as double.
                thisDXF.PlotScale = (float)numericScale.Value;
                thisDXF.PlotPenWidth = (float)numericPenWidth.Value;
                thisDXF.PlotAspectRatio = (float)numericAspectRatio.Value;
                thisDXF.PlotMarginLeft = (float)numericMarginLeft.Value;
                thisDXF.PlotMarginTop = (float)numericMarginTop.Value;
                thisDXF.PlotMarginRight = (float)numericMarginRight.Value;
                thisDXF.PlotMarginBottom = (float)numericMarginBottom.Value;
                thisDXF.PlotOffset = new Vector2((double)numericOffsetX.Value, (double)numericOffsetY.Value);
            }
            // ButtonOk has no DialogResult of its own, so it is set here, after the values are
            // stored; this closes the modal dialog.
            DialogResult = DialogResult.OK;
        }
    }
}
