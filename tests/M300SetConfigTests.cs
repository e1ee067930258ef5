using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace M300Config.Tests
{
    public class M300SetConfigTests
    {
        [Fact]
        public void Main_window_sends_TYPE_shows_the_model_and_is_found_again()
        {
            LogTestTxtTests.InProgramDomain(SendTypeThroughTheWindow);
        }

        static void SendTypeThroughTheWindow()
        {
            Application.EnableVisualStyles();
            M300SetConfig form = new M300SetConfig();
            form.Show();
            try
            {
                Func<string, Control> find = name => form.Controls.Find(name, true)[0];
                ListBox messages = (ListBox)find("lstMsg");
                TextBox cmd = (TextBox)find("txtCmd");

                ((Button)find("btnSend")).PerformClick();
                Assert.Contains("设备未打开", messages.Items.Cast<string>().Last());

                ((Button)find("btnOpen")).PerformClick();
                cmd.Text = "SN=A0009";
                ((Button)find("btnUp")).PerformClick();
                Assert.Equal("SN=A0010", cmd.Text);

                cmd.Text = "TYPE";
                ((ComboBox)find("cmbSort")).SelectedIndex = 0;
                ((Button)find("btnSend")).PerformClick();
                DateTime until = DateTime.Now.AddSeconds(5);
                while (!messages.Items.Cast<string>().Any(m => m.Contains("型号：M300-TH_0")) && DateTime.Now < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.Contains(messages.Items.Cast<string>(), m => m.Contains("型号：M300-TH_0"));

                Assert.Same(form, Program.FindOrCreateFrom(typeof(M300SetConfig)));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
