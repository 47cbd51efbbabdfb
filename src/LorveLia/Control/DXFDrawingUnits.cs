using System;
using System.Windows.Forms;
using LorveLia.Units;

namespace LorveLia
{
    /// <summary>Shows and sets the drawing's length and angle unit formats and precisions (LUNITS/LUPREC, AUNITS/AUPREC).</summary>
    internal partial class DXFDrawingUnits : Form
    {
        internal DxfDocument thisDXF;

        // Order of the caller's type lists: "Architectural", "Decimal", "Engineering", "Fractional", "Scientific", "Windows desktop".
        private static readonly LinearUnitType[] LengthTypes =
        {
            LinearUnitType.Architectural, LinearUnitType.Decimal, LinearUnitType.Engineering,
            LinearUnitType.Fractional, LinearUnitType.Scientific, LinearUnitType.WindowsDesktop
        };
        // "Decimal degrees", "Degrees/Minutes/Seconds", "Gradians", "Radians", "Surveyor's units".
        private static readonly AngleUnitType[] AngleTypes =
        {
            AngleUnitType.DecimalDegrees, AngleUnitType.DegreesMinutesSeconds, AngleUnitType.Gradians,
            AngleUnitType.Radians, AngleUnitType.SurveyorUnits
        };

        public DXFDrawingUnits()
        {
            InitializeComponent();
            // Indexes 0 to 8 show "0", "0.0" up to eight zeros; the index itself is the stored
            // precision.
            for (int i = 0; i <= 8; i++)
            {
                string p = i == 0 ? "0" : "0." + new string('0', i);
                comboBoxLengthPrecision.Items.Add(p);
                comboBoxAnglePrecision.Items.Add(p);
            }
        }

        private void DXFDrawingUnits_Load(object sender, EventArgs e)
        {
            if (thisDXF == null)
            {
                // Without a document the dialog can only be cancelled.
                groupBoxLength.Enabled = groupBoxAngle.Enabled = ButtonOk.Enabled = false;
                return;
            }
            var vars = thisDXF.DrawingVariables;
            // A value missing from the array gives -1, which Select ignores, leaving the box
            // unselected.
            Select(comboBoxLengthType, Array.IndexOf(LengthTypes, vars.LUnits));
            Select(comboBoxAngleType, Array.IndexOf(AngleTypes, vars.AUnits));
            Select(comboBoxLengthPrecision, vars.LUprec);
            Select(comboBoxAnglePrecision, vars.AUprec);
        }

        private static void Select(ComboBox box, int index)
        {
            if (index >= 0 && index < box.Items.Count) box.SelectedIndex = index;
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            if (thisDXF != null)
            {
                var vars = thisDXF.DrawingVariables;
                int i = comboBoxLengthType.SelectedIndex;
                if (i >= 0 && i < LengthTypes.Length) vars.LUnits = LengthTypes[i];
                i = comboBoxAngleType.SelectedIndex;
                if (i >= 0 && i < AngleTypes.Length) vars.AUnits = AngleTypes[i];
                // The precision is saved as the index, so index 3 ("0.000") stores 3.
                if (comboBoxLengthPrecision.SelectedIndex >= 0) vars.LUprec = (short)comboBoxLengthPrecision.SelectedIndex;
                if (comboBoxAnglePrecision.SelectedIndex >= 0) vars.AUprec = (short)comboBoxAnglePrecision.SelectedIndex;
            }
            // OK is returned even when there is no document to change.
            DialogResult = DialogResult.OK;
        }
    }
}
