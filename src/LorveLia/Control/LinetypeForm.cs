using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Picks one name from a list (linetype, lineweight or transparency of a layer).</summary>
    internal partial class LinetypeForm : Form
    {
        public LinetypeForm()
        {
            InitializeComponent();
        }
    }
}
