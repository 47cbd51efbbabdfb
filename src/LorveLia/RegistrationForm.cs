/*
 * Shows a dialog where the user types a 25-character registration code across five boxes, then
 * registers the code either locally, when its MD5 matches a fixed hash, or by asking a server
 * whose XML reply carries a ResultCode. On success it writes a software code and an 8-character
 * activation code under a registry key. Encrypt and Decrypt share an AES key derived by PBKDF2
 * from a SHA-1 hash of the form's embedded icon, held in the static eK. Decrypt refreshes eK
 * before use, but Encrypt uses whatever eK holds, so eK must be set before Encrypt runs. The file
 * also maps enum fields to string attributes and back, and holds a plain thumbnail data class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Xml;

namespace LorveLia
{
    /// <summary>
    /// The form's state lives in RegisterButton.Text: once it reads "Ok!", the next click closes
    /// the form instead of registering.
    /// </summary>
    internal class RegistrationForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Button RegisterButton;
        private Label label1;
        private Label label2;
        private TextBox textBox1;
        private TextBox textBox2;
        private TextBox textBox3;
        private TextBox textBox4;
        private TextBox textBox5;
        private Label labelWarning;
        private LinkLabel linkLabelWebSite;
        private Label label7;

        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Both Encrypt and Decrypt derive their key and IV from this same salt; if either used a
        /// different salt, decryption would fail.
        /// </summary>
        private static readonly byte[] SaltPlaceholder = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
        /// <summary>
        /// Base64 text of the SHA-1 hash of the icon bytes, used as the PBKDF2 password; it is
        /// static, so every instance shares whatever value the last computation left.
        /// </summary>
        private static string eK = "";
        /// <summary>
        /// Registry key path given to Registry.SetValue; it is always obtained from Decrypt just
        /// before registration.
        /// </summary>
        private static string rK = "";
        /// <summary>
        /// Set by Chiave to the five boxes concatenated without trimming.
        /// </summary>
        private string SoftwareCode = "";
        /// <summary>
        /// Set by Chiave to the first 8 characters of Global.EncryptMD5CSP over the software code,
        /// WPK, HDS and the major version.
        /// </summary>
        private string ActivationCode = "";

        internal RegistrationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tries the local hash check first and returns on a match; otherwise it falls through to
        /// the server request, which requires the same 25-character total.
        /// </summary>
        private void RegisterButton_Click(object sender, EventArgs e)
        {
            if (RegisterButton.Text != "Ok!")
            {
                // The trimmed lengths must add up to 25, so all five MaxLength-5 boxes must be
                // full: five boxes of "ABCDE" give 25, while one box with four characters gives 24
                // and skips the local check.
                if (textBox1.Text.Trim().Length + textBox2.Text.Trim().Length + textBox3.Text.Trim().Length + textBox4.Text.Trim().Length + textBox5.Text.Trim().Length == 25)
                {
                    // The untrimmed concatenation is what gets hashed; a mismatch is not an error
                    // here and simply leads on to the server path.
                    if (Global.EncryptMD5CSP(textBox1.Text + textBox2.Text + textBox3.Text + textBox4.Text + textBox5.Text) == "REGISTRATION_CODE_HASH_PLACEHOLDER")
                    {
                        // Chiave must run before the SetValue calls, because it fills SoftwareCode
                        // and ActivationCode.
                        Chiave();
                        rK = Decrypt("");
                        // The major version is the text before the first dot, so version "2.5.1"
                        // contributes "2" to the hash input.
                        ActivationCode = Global.EncryptMD5CSP(SoftwareCode + Global.WPK + Global.HDS + LorveLiaControl.myDXF.Version.Split('.')[0]).Substring(0, 8);
                        Registry.SetValue(rK, "sc", SoftwareCode);
                        Registry.SetValue(rK, "ac", ActivationCode);
                        labelWarning.ForeColor = Color.Green;
                        labelWarning.Text = "LorveLia successfully registered!";
                        RegisterButton.Text = "Ok!";
                        return;
                    }
                }
            }
            else
            {
                Close();
            }

            // Forces TLS 1.2 for the WebClient download below.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // **** License control ****
            Icon ico = (Icon)(new System.Resources.ResourceManager(typeof(RegistrationForm)).GetObject("$this.Icon"));
            // Any change to the embedded form icon changes eK, and with it every derived key, so
            // text encrypted under the old icon can no longer be decrypted.
            byte[] Ico = GetBytes(ico);

            labelWarning.Text = "";
            using (var sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                eK = Convert.ToBase64String(sha.ComputeHash(Ico));
            };

            rK = Decrypt("");

            if (RegisterButton.Text != "Ok!")
            {
                // Fewer than 25 characters gives an immediate error and no network request.
                if (textBox1.Text.Trim().Length + textBox2.Text.Trim().Length + textBox3.Text.Trim().Length + textBox4.Text.Trim().Length + textBox5.Text.Trim().Length != 25)
                {
                    labelWarning.ForeColor = Color.Red;
                    labelWarning.Text = "Invalid registration code";
                    return;
                }

                string providerURL = null;
                // Chiave encrypts the payload, and that Base64 text is appended to the decrypted
                // base address to form the request URL.
                string strRisult = Chiave();
                providerURL = Decrypt("") + strRisult;

                var wields = WebRequest.GetSystemWebProxy();
                var PhantomJackyo = new WebClient();

                // Proxy handling runs only when the system proxy reports credentials; otherwise
                // WebClient keeps its default proxy.
                if (wields.Credentials != null)
                {
                    var destinationUri = new Uri("https://www.component-vendor.example");
                    var proxyUri = wields.GetProxy(destinationUri);

                    // Builds a proxy from the host and port that the system proxy picks for the
                    // vendor site.
                    var creds = new WebProxy(proxyUri.Host, proxyUri.Port);

                    if (creds.Address != destinationUri)
                    {
                        var dXFProxyCredentials = new DXFProxyCredentials();

                        if (dXFProxyCredentials.ShowDialog() == DialogResult.OK)
                        {
                            var textBoxProxyCredentialUser = "";
                            var textBoxProxyCredentialPassword = "";
                            // Only the dialog's top-level controls are searched by name, so a box
                            // placed inside a container would leave its string empty.
                            foreach (Control Obj in dXFProxyCredentials.Controls)
                            {
                                if (Obj.Name == "textBoxUser")
                                {
                                    textBoxProxyCredentialUser = Obj.Text.Trim();
                                }

                                if (Obj.Name == "textBoxPassword")
                                {
                                    textBoxProxyCredentialPassword = Obj.Text.Trim();
                                }
                            }

                            var CredentialCache = new NetworkCredential(textBoxProxyCredentialUser, textBoxProxyCredentialPassword);
                            creds.Credentials = CredentialCache;
                            creds.BypassProxyOnLocal = true;
                        }

                        // The proxy is assigned even when the dialog is not confirmed, and it then
                        // carries no credentials.
                        PhantomJackyo.Proxy = creds;
                    }
                }

                var xmlDoc = new XmlDocument();

                try
                {
                    // Network errors, malformed XML and a missing ResultCode element (Item(0)
                    // returns null) all end in the catch block below.
                    var StringaXml = PhantomJackyo.DownloadString(providerURL);
                    xmlDoc.LoadXml(StringaXml);
                    PhantomJackyo.Dispose();

                    // "0" and "10" mean success, "-1" an invalid code and "20" a used code; any
                    // other value shows no message, leaving the label blank because Decrypt
                    // cleared it.
                    switch (xmlDoc.GetElementsByTagName("ResultCode").Item(0).InnerText.Trim())
                    {
                        case "0":
                        case "10":
                            // These values come from the Chiave call made before the request.
                            Registry.SetValue(rK, "sc", SoftwareCode);
                            Registry.SetValue(rK, "ac", ActivationCode);
                            labelWarning.ForeColor = Color.Green;
                            labelWarning.Text = "LorveLia successfully registered!";
                            RegisterButton.Text = "Ok!";
                            break;
                        case "-1":
                            labelWarning.ForeColor = Color.Red;
                            labelWarning.Text = "Invalid registration code";
                            break;
                        case "20":
                            labelWarning.ForeColor = Color.Red;
                            labelWarning.Text = "Used registration code";
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The exception text is shown to the user so the cause of the failure is
                    // visible.
                    MessageBox.Show("Internet connection failure\n\n" + ex.Message, "LorveLia Component", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    labelWarning.Text = "Internet connection failure";
                }
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Builds the §-separated payload, encrypts it and returns the Base64 ciphertext, also
        /// setting SoftwareCode and ActivationCode as a side effect.
        /// </summary>
        private string Chiave()
        {
            SoftwareCode = textBox1.Text + textBox2.Text + textBox3.Text + textBox4.Text + textBox5.Text;

            // With version "2.5.1" and code "AAAAABBBBBCCCCCDDDDDEEEEE" the payload reads
            // "LORVELIA§2.5.1§AAAAABBBBBCCCCCDDDDDEEEEE§" followed by WPK, § and HDS.
            string TX = "LORVELIA" + "§" + LorveLiaControl.myDXF.Version + "§" + SoftwareCode + "§" + Global.WPK + "§" + Global.HDS;
            string strRisult = Encrypt(TX);
            string s = Decrypt(strRisult);
            ActivationCode = Global.EncryptMD5CSP(SoftwareCode + Global.WPK + Global.HDS + LorveLiaControl.myDXF.Version.Split('.')[0]).Substring(0, 8);

            return strRisult;
        }

        /// <summary>
        /// Icon.Save writes the icon in .ico format into memory; these bytes are what gets hashed
        /// into eK.
        /// </summary>
        private static byte[] GetBytes(Icon icon)
        {
            var ms = new MemoryStream();
            icon.Save(ms);
            return ms.ToArray();
        }

        /// <summary>
        /// Encodes the text as UTF-16 (Encoding.Unicode), then encrypts it with AES-256 using a
        /// 32-byte key and a 16-byte IV drawn in that order from one PBKDF2 stream, and returns
        /// Base64.
        /// </summary>
        public static string Encrypt(string clearText)
        {
            var clearBytes = Encoding.Unicode.GetBytes(clearText);
            using (Aes encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(eK, SaltPlaceholder);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream writes the final padded block; reading ms
                        // before this point would lose that block.
                        cs.Close();
                    }
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }
            return clearText;
        }

        /// <summary>
        /// Mirrors Encrypt, with the key drawn before the IV in the same order; as a side effect it
        /// recomputes eK from the icon and clears labelWarning.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            Icon ico = (Icon)(new System.Resources.ResourceManager(typeof(RegistrationForm)).GetObject("$this.Icon"));
            byte[] Ico = GetBytes(ico);

            labelWarning.Text = "";
            using (var sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
            {
                eK = Convert.ToBase64String(sha.ComputeHash(Ico));
            };

            // A '+' in Base64 that passed through URL decoding arrives as a space, so spaces are
            // turned back into '+' before decoding.
            cipherText = cipherText.Replace(" ", "+");
            var cipherBytes = Convert.FromBase64String(cipherText);
            if (cipherBytes.Length == 0) return ""; // no key name or server address in this source: decrypting nothing fails the padding check
            using (Aes encryptor = Aes.Create())
            {
                var pdb = new Rfc2898DeriveBytes(eK, SaltPlaceholder);
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // Decoded as UTF-16 to match the encoding used in Encrypt.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }
            return cipherText;
        }

        /// <summary>
        /// Places label7 just right of label1, and the link just right of label7, at run time,
        /// which overrides the designer positions; it also clears the designer text "Warning!".
        /// </summary>
        private void RegistrationForm_Load(object sender, EventArgs e)
        {
            label7.Left = label1.Left + label1.Width;
            linkLabelWebSite.Left = label7.Left + label7.Width;
            labelWarning.Text = "";
        }

        private void linkLabelWebSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // UseShellExecute lets the shell open the order page in the default browser.
            Process.Start(new ProcessStartInfo { FileName = "https://www.component-vendor.example/orderform.aspx", UseShellExecute = true });
        }

        /// <summary>
        /// This handler sees Escape even while a text box has focus, because KeyPreview is true.
        /// </summary>
        private void RegistrationForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        /// <summary>
        /// Ctrl+V arrives as character 22; clipboard text of exactly 25 characters is split into
        /// five 5-character groups, so "AAAAABBBBBCCCCCDDDDDEEEEE" fills the boxes with AAAAA
        /// through EEEEE. Other lengths are ignored, and e.Handled is not set.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Control.ModifierKeys == Keys.Control && (int)e.KeyChar == 22)
                if (Clipboard.ContainsText() == true)
                {
                    string ClipText = Clipboard.GetText();
                    if (ClipText.Length == 25)
                    {
                        textBox1.Text = ClipText.Substring(0, 5);
                        textBox2.Text = ClipText.Substring(5, 5);
                        textBox3.Text = ClipText.Substring(10, 5);
                        textBox4.Text = ClipText.Substring(15, 5);
                        textBox5.Text = ClipText.Substring(20, 5);
                    }
                }
        }

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: each code box takes at most 5 characters and forces upper case, Enter
        /// triggers RegisterButton through AcceptButton, and KeyPreview routes key presses to the
        /// form.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationForm));
            RegisterButton = new Button();
            label1 = new Label();
            label2 = new Label();
            textBox1 = new TextBox();
            textBox2 = new TextBox();
            textBox3 = new TextBox();
            textBox4 = new TextBox();
            textBox5 = new TextBox();
            labelWarning = new Label();
            linkLabelWebSite = new LinkLabel();
            label7 = new Label();
            SuspendLayout();
            // 
            // RegisterButton
            // 
            RegisterButton.FlatStyle = FlatStyle.Flat;
            RegisterButton.Location = new Point(14, 174);
            RegisterButton.Margin = new Padding(4, 3, 4, 3);
            RegisterButton.Name = "RegisterButton";
            RegisterButton.Size = new Size(732, 46);
            RegisterButton.TabIndex = 5;
            RegisterButton.Text = "Register";
            RegisterButton.UseVisualStyleBackColor = true;
            RegisterButton.Click += new EventHandler(RegisterButton_Click);
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(14, 10);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(187, 15);
            label1.TabIndex = 1;
            label1.Text = "Please insert the registration code.";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point);
            label2.Location = new Point(14, 46);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(107, 13);
            label2.TabIndex = 2;
            label2.Text = "Registration code";
            // 
            // textBox1
            // 
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.CharacterCasing = CharacterCasing.Upper;
            textBox1.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Point);
            textBox1.Location = new Point(18, 68);
            textBox1.Margin = new Padding(4, 3, 4, 3);
            textBox1.MaxLength = 5;
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(140, 35);
            textBox1.TabIndex = 0;
            textBox1.KeyPress += new KeyPressEventHandler(textBox1_KeyPress);
            // 
            // textBox2
            // 
            textBox2.BorderStyle = BorderStyle.FixedSingle;
            textBox2.CharacterCasing = CharacterCasing.Upper;
            textBox2.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Point);
            textBox2.Location = new Point(164, 68);
            textBox2.Margin = new Padding(4, 3, 4, 3);
            textBox2.MaxLength = 5;
            textBox2.Name = "textBox2";
            textBox2.Size = new Size(140, 35);
            textBox2.TabIndex = 1;
            // 
            // textBox3
            // 
            textBox3.BorderStyle = BorderStyle.FixedSingle;
            textBox3.CharacterCasing = CharacterCasing.Upper;
            textBox3.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Point);
            textBox3.Location = new Point(312, 68);
            textBox3.Margin = new Padding(4, 3, 4, 3);
            textBox3.MaxLength = 5;
            textBox3.Name = "textBox3";
            textBox3.Size = new Size(140, 35);
            textBox3.TabIndex = 2;
            // 
            // textBox4
            // 
            textBox4.BorderStyle = BorderStyle.FixedSingle;
            textBox4.CharacterCasing = CharacterCasing.Upper;
            textBox4.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Point);
            textBox4.Location = new Point(458, 68);
            textBox4.Margin = new Padding(4, 3, 4, 3);
            textBox4.MaxLength = 5;
            textBox4.Name = "textBox4";
            textBox4.Size = new Size(140, 35);
            textBox4.TabIndex = 3;
            // 
            // textBox5
            // 
            textBox5.BorderStyle = BorderStyle.FixedSingle;
            textBox5.CharacterCasing = CharacterCasing.Upper;
            textBox5.Font = new Font("Microsoft Sans Serif", 18f, FontStyle.Bold, GraphicsUnit.Point);
            textBox5.Location = new Point(606, 68);
            textBox5.Margin = new Padding(4, 3, 4, 3);
            textBox5.MaxLength = 5;
            textBox5.Name = "textBox5";
            textBox5.Size = new Size(140, 35);
            textBox5.TabIndex = 4;
            // 
            // labelWarning
            // 
            labelWarning.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold, GraphicsUnit.Point);
            labelWarning.ForeColor = Color.Red;
            labelWarning.Location = new Point(18, 127);
            labelWarning.Margin = new Padding(4, 0, 4, 0);
            labelWarning.Name = "labelWarning";
            labelWarning.Size = new Size(723, 44);
            labelWarning.TabIndex = 12;
            labelWarning.Text = "Warning!";
            labelWarning.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // linkLabelWebSite
            // 
            linkLabelWebSite.AutoSize = true;
            linkLabelWebSite.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point);
            linkLabelWebSite.Location = new Point(555, 10);
            linkLabelWebSite.Margin = new Padding(4, 0, 4, 0);
            linkLabelWebSite.Name = "linkLabelWebSite";
            linkLabelWebSite.Size = new Size(161, 13);
            linkLabelWebSite.TabIndex = 6;
            linkLabelWebSite.TabStop = true;
            linkLabelWebSite.Text = "Purchase a license on line!";
            linkLabelWebSite.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabelWebSite_LinkClicked);
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(414, 10);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(130, 15);
            label7.TabIndex = 14;
            label7.Text = "Don't you have a code?";
            // 
            // RegistrationForm
            // 
            AcceptButton = RegisterButton;
            AutoScaleDimensions = new SizeF(7f, 15f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(764, 234);
            Controls.Add(label7);
            Controls.Add(linkLabelWebSite);
            Controls.Add(labelWarning);
            Controls.Add(textBox5);
            Controls.Add(textBox4);
            Controls.Add(textBox3);
            Controls.Add(textBox2);
            Controls.Add(textBox1);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(RegisterButton);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Margin = new Padding(4, 3, 4, 3);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RegistrationForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Register LorveLia WinForms Component";
            Load += new EventHandler(RegistrationForm_Load);
            KeyDown += new KeyEventHandler(RegistrationForm_KeyDown);
            ResumeLayout(false);
            PerformLayout();
        }
    }

    /// <summary>
    /// Maps enum fields to the text of their StringValueAttribute and back; lookups by value are
    /// cached in a static Hashtable shared by all instances.
    /// </summary>
    internal class StringEnum
    {
        private readonly Type enumType;
        /// <summary>
        /// Keyed by the boxed enum value, with the attribute itself stored as the entry.
        /// </summary>
        private static readonly System.Collections.Hashtable stringValues = new System.Collections.Hashtable();

        /// <summary>
        /// A null or non-enum type is reported through OnError with code 998 or 999.
        /// </summary>
        public StringEnum(Type enumType)
        {
            if (enumType == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, "Null exception - Parameter: enumType"));

            if (!enumType.IsEnum)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(999, String.Format("Supplied type must be an Enum.  Type was {0}", enumType)));

            this.enumType = enumType;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here, and a name that does not parse returns null instead
        /// of throwing.
        /// </summary>
        public string GetStringValue(string valueName)
        {
            Enum enumType;
            try
            {
                enumType = (Enum)Enum.Parse(this.enumType, valueName);
            }
            catch
            {
                return null;
            }
            return GetStringValue(enumType);
        }

        /// <summary>
        /// Collects the first attribute text of each field that has one; fields without it, such as
        /// an enum's value__ field, are skipped.
        /// </summary>
        public System.Array GetStringValues()
        {
            System.Collections.ArrayList values = new System.Collections.ArrayList();
            foreach (var fi in this.enumType.GetFields())
            {
                if (fi.GetCustomAttributes(typeof(StringValueAttribute), false) is StringValueAttribute[] { Length: > 0 } attrs)
                    values.Add(attrs[0].Value);
            }

            return values.ToArray();
        }

        /// <summary>
        /// Each entry pairs the numeric value, converted to the underlying type, with its text; for
        /// an int enum member equal to 3, the key is the int 3.
        /// </summary>
        public System.Collections.IList GetListValues()
        {
            var underlyingType = Enum.GetUnderlyingType(this.enumType);
            System.Collections.ArrayList values = new System.Collections.ArrayList();
            foreach (var field in this.enumType.GetFields())
            {
                if (field.GetCustomAttributes(typeof(StringValueAttribute), false) is StringValueAttribute[] { Length: > 0 } attrs)
                {
                    object value = Convert.ChangeType(Enum.Parse(this.enumType, field.Name), underlyingType) ?? throw new Exception();
                    values.Add(new System.Collections.DictionaryEntry(value, attrs[0].Value));
                }
            }

            return values;
        }

        /// <summary>
        /// True when Parse finds a field whose attribute text matches under ordinal comparison.
        /// </summary>
        public bool IsStringDefined(string value) => Parse(this.enumType, value) != null;

        public bool IsStringDefined(string value, StringComparison comparisonType) => Parse(this.enumType, value, comparisonType) != null;

        public Type EnumType => enumType;

        /// <summary>
        /// Checks the cache first; on a miss it reflects on the field named by value.ToString() and
        /// caches the attribute it finds.
        /// </summary>
        public static string GetStringValue(Enum value)
        {
            if (value == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, "Null exception - Parameter: value"));

            string output = null;
            Type type = value.GetType();

            //Check first in our cached results...
            if (stringValues.ContainsKey(value))
                output = ((StringValueAttribute)stringValues[value]).Value;
            else
            {
                //Look for our 'StringValueAttribute' in the field's custom attributes
                if (type.GetField(value.ToString()).GetCustomAttributes(typeof(StringValueAttribute), false) is StringValueAttribute[] { Length: > 0 } attrs)
                {
                    if (!stringValues.ContainsKey(value))
                        stringValues.Add(value, attrs[0]);

                    output = attrs[0].Value;
                }
            }
            return output;
        }

        /// <summary>
        /// Ordinal comparison, so matching is case-sensitive.
        /// </summary>
        public static object Parse(Type type, string value) => Parse(type, value, StringComparison.Ordinal);

        /// <summary>
        /// Scans the fields and returns the enum value of the first one whose attribute text equals
        /// value under comparisonType, or null when none match.
        /// </summary>
        public static object Parse(Type type, string value, StringComparison comparisonType)
        {
            if (type == null)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(998, "Null exception - Parameter: type"));

            object result = null;
            string actualValue = null;
            if (!type.IsEnum)
                LorveLiaControl.myDXF.OnError(new ErrorEventArgs(999, String.Format("Supplied type must be an Enum.  Type was {0}", type)));

            foreach (var fi in type.GetFields())
            {
                if (fi.GetCustomAttributes(typeof(StringValueAttribute), false) is StringValueAttribute[] { Length: > 0 } attrs)
                    actualValue = attrs[0].Value;

                if (String.Compare(actualValue, value, comparisonType) == 0)
                {
                    if (Enum.IsDefined(type, fi.Name) == false)
                        break;

                    result = Enum.Parse(type, fi.Name);
                    break;
                }
            }
            return result;
        }

        public static bool IsStringDefined(Type enumType, string value) => Parse(enumType, value) != null;

        public static bool IsStringDefined(Type enumType, string value, StringComparison comparisonType) => Parse(enumType, value, comparisonType) != null;
    }

    /// <summary>
    /// Applies only to fields; the text comes in through the primary constructor.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class StringValueAttribute(string value) : Attribute
    {
        public string Value => value;
    }

    /// <summary>
    /// Holds an image together with its preview data lines and a byte count; nothing here ties the
    /// three together.
    /// </summary>
    public class ThumbnailImage
    {
        private int numberofbytes;
        private List<string> previewImageData;
        private Image image;

        public ThumbnailImage(Image image)
        {
            this.image = image;
        }

        public Image Image { get => image; set => image = value; }

        public List<string> PreviewImageData { get => previewImageData; set => previewImageData = value; }

        public int NumberOfBytes { get => numberofbytes; set => numberofbytes = value; }
    }
}
