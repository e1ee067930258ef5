using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

// HusbHelp keeps its reports in the static Relist, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace M300Config.Tests
{
    /// <summary>
    /// A HusbHelp opened on the stand-in of stubs/, with what its events report in order.
    /// </summary>
    class Device : IDisposable
    {
        public readonly HusbHelp Husb = new HusbHelp();
        readonly BlockingCollection<string> events = new BlockingCollection<string>();

        public Device()
        {
            Husb.DataResponseType += msg => events.Add("type " + msg);
            Husb.DataResponse += msg => events.Add("response " + msg);
            Husb.BDataResponse += data => events.Add("info " + Encoding.UTF8.GetString(data));
            Husb.DataRecieved += data => events.Add("data " + HusbHelp.bytesToInt(data, 3, 4));
            Husb.TestMsg += (msg, waits) => events.Add("test " + msg + " " + waits);
            Assert.True(Husb.ck_device());
            Assert.True(Husb.OpenDevice());
        }

        public string Send(int cmdType, string cmd)
        {
            Husb.cmdType = cmdType;
            Husb.SendData(cmd);
            return Next();
        }

        public string Next()
        {
            string e;
            Assert.True(events.TryTake(out e, 5000), "no reply");
            return e;
        }

        public void Dispose()
        {
            Husb.CloseDevice();
            Husb.Dispose();
        }
    }

    public class HusbHelpTests
    {
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        [DllImport("libc")]
        static extern int unsetenv(string name);

        [Fact]
        public void Ck_device_finds_either_pair_and_nothing_when_none_is_plugged_in_and_a_found_device_closes_unopened()
        {
            try
            {
                setenv("M300_STUB_DEVICE", "vid_0483&pid_5710", 1);
                HusbHelp found = new HusbHelp();
                Assert.True(found.ck_device());
                found.CloseDevice();
                found.Dispose();
                setenv("M300_STUB_DEVICE", "vid_0011&pid_1100", 1);
                Assert.True(new HusbHelp().ck_device());
                setenv("M300_STUB_DEVICE", "", 1);
                HusbHelp husb = new HusbHelp();
                Assert.False(husb.ck_device());
                Assert.False(husb.OpenDevice());
            }
            finally
            {
                unsetenv("M300_STUB_DEVICE");
            }
        }

        [Fact]
        public void TYPE_reads_the_model()
        {
            using (Device dev = new Device())
            {
                Assert.Equal("type M300-TH_0", dev.Send(1, "TYPE"));
            }
        }

        [Fact]
        public void SER_echoes_the_number_and_ends_in_6()
        {
            using (Device dev = new Device())
            {
                Assert.Equal("response 6", dev.Send(2, "SER"));
            }
        }

        [Fact]
        public void SN_writes_a_serial_longer_than_one_report_that_INFO_reads_back_whole()
        {
            string serial = string.Concat(Enumerable.Range(0, 100).Select(i => (char)('A' + i % 26)));
            using (Device dev = new Device())
            {
                Assert.Equal("response 6", dev.Send(3, "SN=" + serial));
                Assert.Equal("info " + serial, dev.Send(4, "INFO"));
            }
        }

        [Fact]
        public void DATA_reports_the_count_of_handled_commands()
        {
            using (Device dev = new Device())
            {
                dev.Send(1, "TYPE");
                Assert.Equal("data 2", dev.Send(7, "DATA"));
            }
        }

        [Fact]
        public void Test_steps_report_their_messages_and_whether_they_wait()
        {
            using (Device dev = new Device())
            {
                Assert.Equal("test 进入测试模式成功 False", dev.Send(8, "TEST"));
                Assert.Equal("test 请按按键...  True", dev.Send(9, "KEY"));
                Assert.Equal("test  按键OK  False", dev.Next());
                Assert.Equal("test LCD测试OK  False", dev.Send(10, "LCD"));
                Assert.StartsWith("test 数据：", dev.Send(11, "PROBE"));
                Assert.Equal("test 探头测试完成  False", dev.Next());
                Assert.StartsWith("test 数据：", dev.Send(12, "BAT"));
                Assert.Equal("test  电池电量完成   False", dev.Next());
                Assert.EndsWith(" True", dev.Send(13, "MODEM"));
                Assert.Equal("test Modem测试完成  False", dev.Next());
            }
        }
    }
}
