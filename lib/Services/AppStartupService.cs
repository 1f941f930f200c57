/*
 * Captures the culture and UI culture once, then applies them to any thread that asks. This way
 * worker threads format and look up text as the startup thread does.
 */
using System.Globalization;

namespace Qualero.LineGene.Services
{
    /// <summary>
    /// 程序启动时固定程序的语言区域,供后台线程沿用
    /// </summary>
    public static class AppStartupService
    {
        private static CultureInfo culture;
        private static CultureInfo uiCulture;

        //由启动(App)在界面线程上调用一次
        public static void FixCulture()
        {
            culture = CultureInfo.CurrentCulture;
            uiCulture = CultureInfo.CurrentUICulture;
        }

        //使调用线程使用启动时固定的语言区域
        public static void SetCurrentThreadCulture()
        {
            // FixCulture must run first: before it, both fields are null, and these setters reject
            // null.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
        }
    }
}
