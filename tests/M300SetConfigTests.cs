using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

        [Fact]
        public void Main_logs_an_error_raised_on_the_window_thread()
        {
            LogTestTxtTests.InProgramDomain(RaiseAnErrorWhileMainRuns);
        }

        static void RaiseAnErrorWhileMainRuns()
        {
            string marker = "窗口线程错误 " + Guid.NewGuid();
            int ticks = 0;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                if (++ticks == 1)
                {
                    Form failing = new Form();
                    failing.Load += (s, a) => { throw new InvalidOperationException(marker); };
                    failing.Show();
                }
                else
                {
                    timer.Stop();
                    Application.Exit();
                }
            };
            timer.Start();
            typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyy_MM") + ".txt");
            Assert.Contains(marker, File.ReadAllText(file));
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

                Assert.Same(form, Program.FindOrCreateForm(typeof(M300SetConfig)));
            }
            finally
            {
                form.Close();
            }
        }
    }
}
