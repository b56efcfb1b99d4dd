using System;
using System.Windows;
using ZwRibbonBase;
using ZwRibbonControls;

namespace ZwRibbonExample
{
    /// <summary>
    /// Does the host's part: shows the ribbon in a window and tells it once the window is up.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application app = new Application();
            Window wnd = new Window();
            wnd.Title = "ZwRibbon";
            wnd.Width = 1000;
            wnd.Height = 300;
            wnd.Content = new CuiRibbon();
            ZwWpfHelp.m_RibbonHasDoc = true;
            wnd.Loaded += (sender, e) => ZwWpfHelp.m_MsgCenter.SendMessage(null, null, MsgType.ZW_CUI_MGD_INIT, null, null);
            app.Run(wnd);
        }
    }
}
