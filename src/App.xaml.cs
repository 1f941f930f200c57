/*
 * Captures the starting culture before base startup runs the rest of the application's start.
 */
using Qualero.LineGene.Services;
using System.Windows;

namespace Qualero.LineGene.View
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            //固定程序的语言区域,供等待框的后台线程沿用
            AppStartupService.FixCulture();
            base.OnStartup(e);
        }
    }
}
