using System;
using System.Text;
using System.Windows.Forms;

namespace M300Config
{
    /// <summary>
    /// 主窗口：打开设备，选择回复类型，输入命令并发送，回复显示在消息列表中并写入日志。
    /// </summary>
    public partial class M300SetConfig : Form
    {
        /// <summary>
        /// 回复类型列表各项对应的 cmdType
        /// </summary>
        private static readonly int[] sorts = { 1, 2, 3, 4, 7, 8, 9, 10, 11, 12, 13 };
        private HusbHelp husb = new HusbHelp();

        public M300SetConfig()
        {
            InitializeComponent();
            cmbSort.SelectedIndex = 0;
            husb.DataResponseType += new HusbHelp.DataResponseTypeEventHandler(husb_DataResponseType);
            husb.DataResponse += new HusbHelp.DataResponseEventHandler(husb_DataResponse);
            husb.BDataResponse += new HusbHelp.BDataResponseEventHandler(husb_BDataResponse);
            husb.DataRecieved += new HusbHelp.DataRecievedEventHandler(husb_DataRecieved);
            husb.TestMsg += new HusbHelp.TestEventHandler(husb_TestMsg);
        }

        private void M300SetConfig_Load(object sender, EventArgs e)
        {
            Program.formList.Add(this);
            LogTestTxt.Logtest_Init();
        }

        private void M300SetConfig_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.formList.Remove(this);
            husb.CloseDevice();
            husb.Dispose();
        }

        /// <summary>
        /// 显示一行消息并写入日志；读线程上的调用交给窗口线程。
        /// </summary>
        private void ShowMsg(string msg)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowMsg), msg);
                return;
            }
            msg = DateTime.Now.ToString("HH:mm:ss ") + msg;
            lstMsg.Items.Add(msg);
            lstMsg.TopIndex = lstMsg.Items.Count - 1;
            LogTestTxt.Logtest(msg);
        }

        private void husb_DataResponseType(string Msg)
        {
            ShowMsg("型号：" + Msg);
        }

        private void husb_DataResponse(string Msg)
        {
            ShowMsg("应答：" + Msg);
        }

        private void husb_BDataResponse(byte[] data)
        {
            ShowMsg("信息：" + Encoding.UTF8.GetString(data));
        }

        private void husb_DataRecieved(byte[] data)
        {
            ShowMsg("数据：" + HusbHelp.ByteToHexString(data));
        }

        private void husb_TestMsg(string Msg, bool state)
        {
            ShowMsg(Msg + (state ? "（等待中）" : ""));
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (husb.ck_device())
            {
                lblState.Text = husb.OpenDevice() ? "设备已连接" : "设备打开失败";
            }
            else
            {
                lblState.Text = "未找到设备";
            }
            ShowMsg(lblState.Text);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            husb.CloseDevice();
            husb.Dispose();
            lblState.Text = "设备未连接";
            ShowMsg("设备已关闭");
        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            txtCmd.Text = StringOperation.StringIncreaseOne(txtCmd.Text);
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            txtCmd.Text = StringOperation.StringReducingOne(txtCmd.Text);
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            if (!husb.IsOpen)
            {
                ShowMsg("设备未打开，请先打开设备");
                return;
            }
            SendModel model = new SendModel();
            model.Cmdbyte = HusbHelp.StringToByte(txtCmd.Text);
            model.Sort = sorts[cmbSort.SelectedIndex];
            husb.cmdType = model.Sort;
            ShowMsg("发送：" + txtCmd.Text);
            try
            {
                husb.SendData(model.Cmdbyte);
            }
            catch (Exception ex)
            {
                ShowMsg(ex.Message);
            }
        }
    }
}
