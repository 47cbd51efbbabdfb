/*
 * Lists the public readable properties of an object set in myobject, one line each, in a label
 * when the form loads. The caller must assign myobject before the form is shown; if it is null,
 * only the heading appears. The small classes at the end are plain field holders for points,
 * images and line blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using LorveLia;
using LorveLia.Entities;
using LorveLia.Header;
using LorveLia.Tables;

namespace VelbeRa
{
    internal class PropertiesForm2 : Form
    {
        public string ObjectHandle;

        internal object myobject;

        private System.ComponentModel.IContainer components;
        private Label label1;

        //creates a list with the properties of the object
        private static List<string> ListPropertiesWithTypes(object obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));

            List<string> l = new List<string>();

            Type type = obj.GetType();
            // GetProperties returns the public instance and static properties in the order
            // reflection supplies.
            PropertyInfo[] props = type.GetProperties();

            foreach (PropertyInfo prop in props)
            {
                if (prop.CanRead) // Ensure we can read the property
                {
                    string propName = prop.Name;
                    string propType = prop.PropertyType.Name;
                    // Null values print as "null"; others use ToString through the interpolation,
                    // e.g. "Width (Single): 2.5".
                    object value = prop.GetValue(obj) ?? "null";

                    l.Add($"{propName} ({propType}): {value}");
                }
            }

            return l;
        }

        public PropertiesForm2()
        {
            InitializeComponent();
        }

        private void PropertiesForm2_Load(object sender, EventArgs e)
        {
            // Assigning rather than appending clears the designer placeholder before the list is
            // added.
            label1.Text = "Properties of the selected object:" + Environment.NewLine;

            try
            {
                if (myobject != null)
                {
                    List<string> myList = ListPropertiesWithTypes(myobject);

                    foreach (string prop in myList)
                    {
                        label1.Text += prop + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any reflection failure, such as an indexed property whose GetValue needs
                // arguments, lands here before any line is appended, so the label keeps only the
                // heading.
                MessageBox.Show("Error retrieving properties: " + ex.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(753, 409);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // PropertiesForm2
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(this.label1);
            this.Name = "PropertiesForm2";
            this.Text = "PropertiesForm2";
            this.Load += new EventHandler(this.PropertiesForm2_Load);
            this.ResumeLayout(false);
        }
    }
}


internal class _Point
{
    public Pen Pen;
    public PointF Position;
    public PointShape Shape;
}


internal class _Image
{
    public System.Drawing.Image Image;
    public PointF Position;
    public float Width;
    public float Height;
    public float Rotation;
    public short Transparency;
    /// <summary>
    /// Outer boundary as a list of vertices, with HollowBoundary holding one vertex list per inner
    /// loop.
    /// </summary>
    public List<Vector2> Boundary;
    public List<List<Vector2>> HollowBoundary;
}


internal class _nc1Block
{
    /// <summary>
    /// Initialized here so lines can be added without a null check.
    /// </summary>
    public List<string> blockLines = new List<string>();
    public string type;
    public short colorIndex;
}
