using System;
using System.IO;
using System.Linq;
using Xunit;

namespace M300Config.Tests
{
    public class LogTestTxtTests
    {
        [Serializable]
        class Body
        {
            public CrossAppDomainDelegate Run;

            public void RunAndCarryFailure()
            {
                try
                {
                    Run();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }

        /// <summary>
        /// Runs body in an application domain laid out as the program's own, whose base folder ends
        /// with a separator as LogTestTxt's paths expect (the test runner's domain has none).
        /// </summary>
        internal static void InProgramDomain(CrossAppDomainDelegate body)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            AppDomain domain = AppDomain.CreateDomain("M300Config", null, setup);
            try
            {
                domain.DoCallBack(new Body { Run = body }.RunAndCarryFailure);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void Logtest_appends_the_line_to_the_monthly_file()
        {
            InProgramDomain(() =>
            {
                LogTestTxt.Logtest_Init();
                string line = "测试 " + Guid.NewGuid();
                LogTestTxt.Logtest(line);
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyy_MM") + ".txt");
                Assert.Equal(line, File.ReadAllLines(file).Last());
            });
        }
    }
}
