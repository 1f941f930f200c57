/*
 * Sets up NLog and hands out loggers that write exceptions to a log file. The static constructor
 * builds the NLog configuration once, before the first logger is handed out. After that, each
 * logger passes its exceptions to NLog, which appends them to LineGene.log in the program's base
 * directory. Only the Error and Fatal levels reach that file.
 */
using NLog.Config;
using NLog.Targets;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Qualero.LineGene.Commons.Log
{
    /// <summary>
    /// 日志:交给 NLog,错误连同时间、日志名和完整异常写入程序旁的 LineGene.log
    /// </summary>
    public static class LogManager
    {
        static LogManager()
        {
            LoggingConfiguration config = new LoggingConfiguration();
            FileTarget file = new FileTarget("file")
            {
                FileName = Path.Combine(AppContext.BaseDirectory, "LineGene.log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${exception:format=tostring}"
            };
            // Levels below Error match no rule, so they are written nowhere.
            config.AddRule(NLog.LogLevel.Error, NLog.LogLevel.Fatal, file);
            NLog.LogManager.Configuration = config;
        }

        //以调用者的类名命名日志
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ILogger GetCurrentClassLogger()
        {
            // NoInlining keeps this method as its own stack frame, so frame 1 is the caller.
            // Called from a method of WaitBoxTests, for example, the logger is named
            // Qualero.LineGene.Tests.WaitBoxTests.
            return new Logger(NLog.LogManager.GetLogger(new StackFrame(1).GetMethod().DeclaringType.FullName));
        }

        private class Logger : ILogger
        {
            private readonly NLog.Logger logger;

            public Logger(NLog.Logger logger)
            {
                this.logger = logger;
            }

            public void Error(Exception exception)
            {
                // The layout prints the exception's full ToString, which already holds the message
                // and stack trace.
                logger.Error(exception, exception.Message);
            }
        }
    }
}
