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
            // Once the window is up: INIT, then what a host sends when a drawing becomes current.
            MsgType[] arrInitMsgs = new MsgType[]
            {
                MsgType.ZW_CUI_MGD_INIT, MsgType.ZW_CUI_MGD_LAYER_VALUE_MSG, MsgType.ZW_CUI_MGD_TABLESTYLE_DEMANDLOAD_MSG,
                MsgType.ZW_CUI_MGD_MLEADERSTYLE_DEMANDLOAD_MSG, MsgType.ZW_CUI_MGD_UCS_CHANGED, MsgType.ZW_CUI_MGD_FEE_CHANGED
            };
            wnd.Loaded += (sender, e) =>
            {
                foreach (MsgType nId in arrInitMsgs)
                {
                    ZwWpfHelp.m_MsgCenter.SendMessage(null, null, nId, null, null);
                }
            };
            app.Run(wnd);
        }
    }
}
