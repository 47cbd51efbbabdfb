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
                if (f.GetType().Name != "RegistrationForm") { messages.Add(f.GetType().Name + ":" + f.Text); if (!Ok(f)) f.Close(); return true; }
                if (!pressed)
                {
                    pressed = true;
                    for (int i = 0; i < 5; i++)
                        Find<TextBox>(f, "textBox" + (i + 1)).Text = code.Length > i * 5 ? code.Substring(i * 5, System.Math.Min(5, code.Length - i * 5)) : "";
                    // clicked as a user's click arrives, after this timer tick: Mono fires no tick of a timer within its own
                    // tick, so a message box that the click opens would not be answered
                    f.BeginInvoke((MethodInvoker)(() =>
                    {
                        Find<Button>(f, "RegisterButton").PerformClick();
                        warning = Find<Label>(f, "labelWarning").Text;
                        f.Close();
                    }));
                }
                return true;
            });
            return warning;
        }

        [Fact]
        public void UnRegisterComponent_then_About_shows_the_version_and_the_unlicensed_message()
        {
            string version = null, message = null;
            bool register = false;
            Host.Shared.Control.UnRegisterComponent();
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
        public void NewDrawing_now_and_then_shows_the_reminder_and_still_makes_the_drawing()
        {
            var host = Host.Shared;
            host.NewDrawing();
            var c = host.Control;
            var shown = new List<string>();
            for (int i = 0; i < 200 && shown.Count == 0; i++) // 1 in 9: missed 200 times in a row with odds of 6e-11
            {
                c.AddLine(new Vector3(0, 0, 0), new Vector3(10, 5, 0), 1);
                var before = c.DXF;
                Host.WithDialogs(() => c.NewDrawing(), f => { shown.Add(f.GetType().Name); return Host.PressOk(f); });
                Assert.NotSame(before, c.DXF);
                Assert.Empty(c.DXF.Entities);
            }
            Assert.Equal(new[] { "AboutBox" }, shown);
        }

        [Fact]
        public void RegisterComponent_with_a_well_formed_code_is_refused_as_a_connection_failure()
        {
            var messages = new List<string>();
            Assert.Equal("Internet connection failure", Register("ABCDE12345FGHIJ67890KLMNO", messages));
            Assert.Single(messages, m => m.EndsWith(":LorveLia Component")); // the message box, answered OK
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
