/*
 * Appends lines to a monthly text log in a log folder under the application directory.
 * Logtest_Init picks the file name from the current year and month and creates the folder and
 * file, and Logtest writes each line and re-runs Logtest_Init once the file passes 20 MiB. Errors
 * are shown in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
namespace M300Config
{
    class LogTestTxt
    {


        /// <summary>
        /// Used until Logtest_Init replaces it with the monthly name.
        /// </summary>
        private static string path = AppDomain.CurrentDomain.BaseDirectory + "\\log\\log.txt";
        private static string logPath = AppDomain.CurrentDomain.BaseDirectory + "log";
        public static void Logtest_Init()
        {
            // The "yyyy_MM" name gives one file per month.
            path = AppDomain.CurrentDomain.BaseDirectory + "\\log\\" + DateTime.Now.ToString("yyyy_MM") + ".txt";
            logPath = AppDomain.CurrentDomain.BaseDirectory + "log";
            try
            {
                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);
                if (!File.Exists(path))
                {
                    FileStream f = File.Create(path);
                    f.Close();
                    f.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        public static void Logtest(string logstring)
        {
            try
            {

                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    sw.WriteLine(logstring);
                }
                long length = 0;
                using (FileStream fs = File.OpenRead(path))
                {
                    length = fs.Length;
                }
                // 20971520 is 20 × 1024 × 1024. Logtest_Init only recomputes the monthly name, so
                // within the same month writing continues in the same file.
                if (length > 20971520)
                {
                    LogTestTxt.Logtest_Init();
                }
            }
            catch (Exception ex)
            {

              MessageBox.Show(ex.Message);
            }


        }


    }
    
}
