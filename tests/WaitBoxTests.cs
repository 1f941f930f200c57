/*
 * Checks the two things a worker thread relies on. One is the culture fixed at startup, which a
 * worker applies to itself. The other is error logging, which must write the logger name and the
 * whole exception to the log file.
 */
using Qualero.LineGene.Commons.Log;
using Qualero.LineGene.Services;
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Qualero.LineGene.Tests
{
    public class WaitBoxTests
    {
        [Fact]
        public void JobOnWorkerThreadRunsInTheCultureFixedAtStart()
        {
            CultureInfo original = CultureInfo.CurrentCulture, originalUI = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            AppStartupService.FixCulture();
            // The test thread's own culture is restored, so only the stored values still hold
            // fr-FR.
            CultureInfo.CurrentCulture = original;
            CultureInfo.CurrentUICulture = originalUI;

            string culture = null, uiCulture = null;
            Thread worker = new Thread(() =>
            {
                // The worker starts in a different culture, so the result shows that
                // SetCurrentThreadCulture replaced it.
                CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                // WaitBoxWindow's DoWork, before the job.
                AppStartupService.SetCurrentThreadCulture();
                culture = CultureInfo.CurrentCulture.Name;
                uiCulture = CultureInfo.CurrentUICulture.Name;
            });
            worker.Start();
            worker.Join();
            Assert.Equal("fr-FR", culture);
            Assert.Equal("fr-FR", uiCulture);
        }

        [Fact]
        public void JobErrorIsLoggedWithLoggerNameAndWholeException()
        {
            string marker = Guid.NewGuid().ToString();
            ILogger logger = LogManager.GetCurrentClassLogger();
            try
            {
                throw new InvalidOperationException(marker);
            }
            catch (Exception err)
            {
                logger.Error(err);
            }
            // Flushing makes sure NLog has finished writing before the file is read.
            NLog.LogManager.Flush();
            string log = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "LineGene.log"));
            // In the layout, the logger name is followed by the exception's ToString, which begins
            // with the type name, a colon and the message. The GUID makes this line unique among
            // earlier runs that appended to the same file.
            Assert.Contains(typeof(WaitBoxTests).FullName + " System.InvalidOperationException: " + marker, log);
            // The stack trace inside the logged exception names the method that threw.
            Assert.Contains(nameof(JobErrorIsLoggedWithLoggerNameAndWholeException), log);
        }
    }
}
