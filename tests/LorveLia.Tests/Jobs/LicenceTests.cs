using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LorveLia.Tests.Jobs
{
    public class LicenceTests
    {
        internal static T Find<T>(Form f, string name) where T : Control => Host.All(f).OfType<T>().First(c => c.Name == name);

        /// <summary>Presses OK on a message box (its buttons may carry no DialogResult under Mono).</summary>
        internal static bool Ok(Form f) => Host.PressOk(f) || Click(f, "OK");

        internal static bool Click(Form f, string text)
        {
            var b = Host.All(f).OfType<Button>().FirstOrDefault(x => x.Visible && x.Text.Trim('&') == text);
            b?.PerformClick();
            return b != null;
        }

        /// <summary>Registers with the given code; returns the registration form's last warning and the captions of the message boxes it opened.</summary>
        static string Register(string code, List<string> messages)
        {
            string warning = null;
            bool pressed = false;
            Host.WithDialogs(() => Host.Shared.Control.RegisterComponent(), f =>
            {
                System.IO.File.AppendAllText("/tmp/jlic/msgs.txt", "form " + f.GetType().FullName + " " + f.Text + "\n");
                if (f.GetType().Name != "RegistrationForm") { messages.Add(f.GetType().Name + ":" + f.Text); if (!Ok(f)) f.Close(); return true; }
                if (!pressed)
                {
                    pressed = true;
                    for (int i = 0; i < 5; i++)
                        Find<TextBox>(f, "textBox" + (i + 1)).Text = code.Length > i * 5 ? code.Substring(i * 5, System.Math.Min(5, code.Length - i * 5)) : "";
                    Find<Button>(f, "RegisterButton").PerformClick();
                    warning = Find<Label>(f, "labelWarning").Text;
                    f.Close();
                }
                return true;
            });
            return warning;
        }

        [Fact]
        public void About_shows_the_version_and_the_unlicensed_message()
        {
            string version = null, message = null;
            bool register = false;
            Host.WithDialogs(() => Host.Shared.Control.About(), f =>
            {
                version = Find<Label>(f, "labelVersion").Text;
                message = Find<Label>(f, "labelMessage").Text;
                register = Find<Button>(f, "buttonRegister").Visible;
                return Host.PressOk(f);
            });
            Assert.Equal("Version: " + Host.Shared.Control.Version, version);
            Assert.False(string.IsNullOrEmpty(Host.Shared.Control.Version));
            Assert.StartsWith("This is an unlicensed version", message);
            Assert.True(register);
        }

        [Fact]
        public void RegisterComponent_with_a_well_formed_code_is_refused_as_a_connection_failure()
        {
            var messages = new List<string>();
            Assert.Equal("Internet connection failure", Register("ABCDE12345FGHIJ67890KLMNO", messages));
            System.IO.File.AppendAllText("/tmp/jlic/msgs.txt", string.Join("|", messages) + "\n");
        }

        [Fact]
        public void RegisterComponent_says_a_code_of_the_wrong_length_is_invalid()
        {
            var messages = new List<string>();
            Assert.Equal("Invalid registration code", Register("ABCDE12345", messages));
            Assert.Empty(messages);
        }
    }
}
