/*
 * Starts the application: it turns on visual styles, sends UI-thread and other unhandled
 * exceptions to LogTestTxt.Logtest as text, and runs M300SetConfig as the main form.
 * FindOrCreateForm gives single-instance windows. It looks through the shared formList for a form
 * of the requested type and brings it forward, or else creates and shows a new one. The method
 * only reads formList.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
namespace M300Config
{
    static class Program
    {
        internal static Form FindOrCreateForm(Type type)
        {
            Form obj = null;
            foreach (Form item in formList)
            {
                // The match is on the exact runtime type, so a subclass of the requested type is
                // not reused.
                if (item.GetType() == type)
                {
                    obj = item;
                    obj.Activate();
                    break;
                }
            }
            if (obj == null)
            {
                object obj1 = Activator.CreateInstance(type);
                // If the type is not a Form, the new object is discarded and null is returned.
                if (obj1 is Form)
                {
                    obj = obj1 as Form;
                    obj.Show();
                }
            }
            return obj;
        }
        /// <summary>
        /// When several open forms share a type, list order decides which one FindOrCreateForm
        /// reuses.
        /// </summary>
        public static List<Form> formList = new List<Form>();  //窗口成员集，
        static Thread th = null;
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // These handlers are attached before Application.Run, so exceptions raised while the
            // main form runs are written to the log.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // 添加未处理异常事件
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.Run(new M300SetConfig());
        }
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            string error = e.Exception.ToString();
            LogTestTxt.Logtest(error);
        }
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception error = e.ExceptionObject as Exception;
            // The full ToString text, stack trace included, goes to the log.
            LogTestTxt.Logtest(error.ToString());
        }
    }
}
