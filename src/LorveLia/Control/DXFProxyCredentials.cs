using System.Windows.Forms;

namespace LorveLia
{
    /// <summary>Asks for the proxy user name and password; RegistrationForm reads textBoxUser and textBoxPassword by name.</summary>
    internal partial class DXFProxyCredentials : Form
    {
        public DXFProxyCredentials()
        {
            InitializeComponent();
        }
    }
}
