using System;
using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Shows the properties of an object, or of the drawing object with the given handle, in a PropertyGrid.</summary>
    internal partial class PropertiesForm : Form
    {
        /// <summary>Object to show; when null the object is looked up by ObjectHandle.</summary>
        internal object myobject;
        /// <summary>Handle of a drawing object of the control's document.</summary>
        internal string ObjectHandle = "";

        public PropertiesForm()
        {
            InitializeComponent();
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            object shown = myobject;
            if (shown == null && !string.IsNullOrWhiteSpace(ObjectHandle))
                shown = LorveLiaControl.myDXF?.DXF?.GetObjectByHandle(ObjectHandle.Trim());
            propertyGrid1.SelectedObject = shown;
            labelInfo.Text = shown == null
                ? (string.IsNullOrWhiteSpace(ObjectHandle) ? "No object." : "No object with handle " + ObjectHandle.Trim() + ".")
                : shown.GetType().Name + (shown is DxfObject d && d.Handle != null ? "  (handle " + d.Handle + ")" : "");
        }
    }
}
