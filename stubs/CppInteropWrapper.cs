// Stand-in for the CAD host's interop layer, not the host: one drawing kept in memory, started with
// a few layers and styles in a paper-space layout, changed by the Set*/Modify*/open calls; commands
// and ribbon messages sent to the host are written to the console, undo and redo move the histories,
// and the ribbon's system messages act on the main window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using EvnoTec.ZaldeLix.ApplicationServices;
using ZwRibbonBase;

namespace CppInteropWrapper
{
    internal class ZwStyleTable
    {
        public Dictionary<object, string> m_Styles = new Dictionary<object, string>();
        public object m_CurId;

        public ZwStyleTable(object id, string szName)
        {
            m_Styles[id] = szName;
            m_CurId = id;
        }

        public string GetCurName(Dictionary<object, string> styles)
        {
            string szName;
            return styles.TryGetValue(m_CurId, out szName) ? szName : null;
        }

        public void SetCur(string szName, string szCommand)
        {
            foreach (KeyValuePair<object, string> style in m_Styles)
            {
                if (style.Value == szName)
                {
                    m_CurId = style.Key;
                    ZwDrawing.Record(szCommand);
                    return;
                }
            }
        }
    }

    internal static class ZwDrawing
    {
        public static List<LayerInfo> m_Layers = new List<LayerInfo>
        {
            new LayerInfo { LayerName = "0", bOn = true, LayerColor = Colors.White },
            new LayerInfo { LayerName = "Walls", bOn = true, LayerColor = Colors.Red },
            new LayerInfo { LayerName = "Dimensions", bOn = true, LayerColor = Colors.Cyan }
        };
        public static string m_szCurLayer = "0";
        public static string m_szTextSize = "2.5";
        public static ZwStyleTable m_TableStyles = new ZwStyleTable(1, "Standard") { m_Styles = { { 3, "Schedule" } } };
        public static ZwStyleTable m_MLeaderStyles = new ZwStyleTable(2, "Standard") { m_Styles = { { 4, "Callout" } } };
        public static List<ZwShadeModeComboInfo> m_VisualStyles = new List<ZwShadeModeComboInfo>
        {
            new ZwShadeModeComboInfo { szName = "2D Wireframe", ShadeModeCommand = "^C^C_vscurrent _2dwireframe" },
            new ZwShadeModeComboInfo { szName = "3D Wireframe", ShadeModeCommand = "^C^C_vscurrent _wireframe" },
            new ZwShadeModeComboInfo { szName = "Hidden", ShadeModeCommand = "^C^C_vscurrent _hidden" },
            new ZwShadeModeComboInfo { szName = "Realistic", ShadeModeCommand = "^C^C_vscurrent _realistic" },
            new ZwShadeModeComboInfo { szName = "Conceptual", ShadeModeCommand = "^C^C_vscurrent _conceptual" }
        };
        public static int m_nCurVisualStyle = 0;
        public static UCSInfo m_CurUcs = UcsNet.defaultList[0];
        public static UCSInfo m_PreviousUcs = null;
        public static List<string> m_Docs = new List<string> { "Drawing1.dwg" };
        public static int m_nActiveDoc = 0;
        public static int m_nTileMode = 0;
        public static bool m_bHideDocHead = false;
        public static List<MgdUndoCommandInfo> m_Undo = new List<MgdUndoCommandInfo>();
        public static List<MgdUndoCommandInfo> m_Redo = new List<MgdUndoCommandInfo>();

        /// <summary>
        /// Puts a change on top of the undo history, newest first, and drops what could be redone.
        /// </summary>
        public static void Record(string szCommand)
        {
            m_Undo.Insert(0, new MgdUndoCommandInfo(szCommand.ToUpper(), szCommand, m_Undo.Count));
            m_Redo.Clear();
        }

        /// <summary>
        /// Moves the newest nSteps entries of one history onto the other, one by one, so the step
        /// to take back next ends on top.
        /// </summary>
        public static void MoveSteps(List<MgdUndoCommandInfo> from, List<MgdUndoCommandInfo> to, int nSteps)
        {
            for (int i = 0; i < nSteps && from.Count > 0; i++)
            {
                to.Insert(0, from[0]);
                from.RemoveAt(0);
            }
        }
    }

    public class ZwInteropWrapper
    {
        private const string szUndoCmd = "^C^C_.undo ";
        private const string szRedoCmd = "^C^C_.mredo ";

        /// <summary>
        /// Only undo and redo move the histories, and the drawing's state is not rolled back. An
        /// empty command with id 0 is the ribbon's document-title item, which shows or hides the
        /// title.
        /// </summary>
        public void ExecuteCommand(string szCommand, int nCommandId)
        {
            Console.WriteLine("Command: {0} ({1})", szCommand, nCommandId);
            if (null == szCommand)
            {
                return;
            }
            int nSteps;
            if (szCommand.StartsWith(szUndoCmd) && int.TryParse(szCommand.Substring(szUndoCmd.Length), out nSteps))
            {
                ZwDrawing.MoveSteps(ZwDrawing.m_Undo, ZwDrawing.m_Redo, nSteps);
            }
            else if (szCommand.StartsWith(szRedoCmd) && int.TryParse(szCommand.Substring(szRedoCmd.Length), out nSteps))
            {
                ZwDrawing.MoveSteps(ZwDrawing.m_Redo, ZwDrawing.m_Undo, nSteps);
            }
            else if (0 == szCommand.Length && 0 == nCommandId)
            {
                ZwDrawing.m_bHideDocHead = !ZwDrawing.m_bHideDocHead;
            }
        }

        public void ExecuteCommand(string szCommand, int nCommandId, int wParam, int lParam)
        {
            Console.WriteLine("Command: {0} ({1}, {2}, {3})", szCommand, nCommandId, wParam, lParam);
        }

        /// <summary>
        /// The ribbon's EnumRibbonMsg, acted on the main window: 0 maximizes or restores it, 1
        /// minimizes it, 2 closes it.
        /// </summary>
        public void SendRibbonMsg(int nMsg)
        {
            Console.WriteLine("Ribbon message: {0}", nMsg);
            Window wnd = GetMainWindow();
            if (null == wnd)
            {
                return;
            }
            switch (nMsg)
            {
                case 0:
                    wnd.WindowState = (WindowState.Maximized == wnd.WindowState) ? WindowState.Normal : WindowState.Maximized;
                    break;
                case 1:
                    wnd.WindowState = WindowState.Minimized;
                    break;
                case 2:
                    wnd.Close();
                    break;
            }
        }

        /// <summary>
        /// The main window's WindowState: 0 normal, 1 minimized, 2 maximized.
        /// </summary>
        public int GetWindowState()
        {
            Window wnd = GetMainWindow();
            return null == wnd ? 0 : (int)wnd.WindowState;
        }

        private static Window GetMainWindow()
        {
            return null == Application.Current ? null : Application.Current.MainWindow;
        }

        public bool openSpecificFile(string szFile)
        {
            if (!File.Exists(szFile))
            {
                return false;
            }
            if (!ZwDrawing.m_Docs.Contains(szFile))
            {
                ZwDrawing.m_Docs.Add(szFile);
            }
            ZwDrawing.m_nActiveDoc = ZwDrawing.m_Docs.IndexOf(szFile);
            Console.WriteLine("Opened: " + szFile);
            return true;
        }

        /// <summary>
        /// A position is the index of the next open document plus one; zero ends the walk.
        /// </summary>
        public IntPtr getFirstOpenedDocPositioin()
        {
            return 0 == ZwDrawing.m_Docs.Count ? IntPtr.Zero : new IntPtr(1);
        }

        public unsafe string getNextOpenedDocName(IntPtr* pPos)
        {
            int nDoc = (*pPos).ToInt32() - 1;
            *pPos = nDoc + 1 < ZwDrawing.m_Docs.Count ? new IntPtr(nDoc + 2) : IntPtr.Zero;
            return ZwDrawing.m_Docs[nDoc];
        }
    }

    public static class FontSizeNet
    {
        public static void SetDisplayTextSize(string szTextSize)
        {
            ZwDrawing.m_szTextSize = szTextSize;
            ZwDrawing.Record("TEXTSIZE");
        }
    }

    public static class LayerNet
    {
        public static bool NeedSetValue = true;
        public static bool NeedUpdateContent = false;

        public static List<LayerInfo> GetAllLayersFromDb()
        {
            return ZwDrawing.m_Layers.Select(l => l.Clone()).ToList();
        }

        public static LayerInfo GetDisplayLayerInfo()
        {
            LayerInfo layer = FindLayer(ZwDrawing.m_szCurLayer);
            return null == layer ? null : layer.Clone();
        }

        /// <summary>
        /// A layer the drawing does not hold, or a frozen one, cannot be made current.
        /// </summary>
        public static bool SetLayer(LayerInfo info)
        {
            LayerInfo layer = FindLayer(info.LayerName);
            if (null == layer || layer.bFrozen)
            {
                return false;
            }
            ZwDrawing.m_szCurLayer = layer.LayerName;
            ZwDrawing.Record("CLAYER");
            return true;
        }

        /// <summary>
        /// Writes the states of info to the layer of that name. A layer the drawing does not hold
        /// is refused, and so is freezing the current layer.
        /// </summary>
        public static bool ModifyLayer(LayerInfo info)
        {
            LayerInfo layer = null == info ? null : FindLayer(info.LayerName);
            if (null == layer || (info.bFrozen && layer.LayerName == ZwDrawing.m_szCurLayer))
            {
                return false;
            }
            layer.bOn = info.bOn;
            layer.bFrozen = info.bFrozen;
            layer.bVpFrozen = info.bVpFrozen;
            layer.bLocked = info.bLocked;
            layer.LayerColor = info.LayerColor;
            ZwDrawing.Record("LAYER");
            return true;
        }

        private static LayerInfo FindLayer(string szName)
        {
            return ZwDrawing.m_Layers.FirstOrDefault(l => 0 == string.Compare(l.LayerName, szName, true));
        }
    }

    public static class RedoUndoNet
    {
        public static bool m_bUndoEnabled = true;
        public static bool m_bRedoEnabled = true;

        public static void SetUndoEnabled(bool bEnabled)
        {
            m_bUndoEnabled = bEnabled;
        }

        public static void SetRedoEnabled(bool bEnabled)
        {
            m_bRedoEnabled = bEnabled;
        }

        public static List<MgdUndoCommandInfo> GetUndoHistory()
        {
            return new List<MgdUndoCommandInfo>(ZwDrawing.m_Undo);
        }

        public static List<MgdUndoCommandInfo> GetRedoHistory()
        {
            return new List<MgdUndoCommandInfo>(ZwDrawing.m_Redo);
        }
    }

    public static class tblStyleNet
    {
        public static Dictionary<object, string> GetAllTableStyle()
        {
            return new Dictionary<object, string>(ZwDrawing.m_TableStyles.m_Styles);
        }

        public static string GetCurTableStyleName()
        {
            return ZwDrawing.m_TableStyles.GetCurName(ZwDrawing.m_TableStyles.m_Styles);
        }

        public static string GetCurTableStyleName(Dictionary<object, string> styles)
        {
            return ZwDrawing.m_TableStyles.GetCurName(styles);
        }

        public static bool IsAllTableStyle()
        {
            return ZwDrawing.m_TableStyles.m_Styles.Count > 0;
        }

        public static void SetCurTableStyleId(string szName)
        {
            ZwDrawing.m_TableStyles.SetCur(szName, "CTABLESTYLE");
        }
    }

    public static class MLStyleNet
    {
        public static Dictionary<object, string> GetAllMleaderStyle()
        {
            return new Dictionary<object, string>(ZwDrawing.m_MLeaderStyles.m_Styles);
        }

        public static string GetCurMLeaderStyleName()
        {
            return ZwDrawing.m_MLeaderStyles.GetCurName(ZwDrawing.m_MLeaderStyles.m_Styles);
        }

        public static string GetCurMLeaderStyleName(Dictionary<object, string> styles)
        {
            return ZwDrawing.m_MLeaderStyles.GetCurName(styles);
        }

        public static bool IsAllMLeaderStyle()
        {
            return ZwDrawing.m_MLeaderStyles.m_Styles.Count > 0;
        }

        public static void SetCurMLeaderStyleId(string szName)
        {
            ZwDrawing.m_MLeaderStyles.SetCur(szName, "CMLEADERSTYLE");
        }
    }

    public static class VisStyleNet
    {
        public static bool NeedSetCurVs = true;

        public static List<ZwShadeModeComboInfo> GetAllVisualStyle()
        {
            return new List<ZwShadeModeComboInfo>(ZwDrawing.m_VisualStyles);
        }

        /// <summary>
        /// The current visual style's position in GetAllVisualStyle.
        /// </summary>
        public static int GetDisplayShModeInfo()
        {
            return ZwDrawing.m_nCurVisualStyle;
        }
    }

    public static class UcsNet
    {
        public static List<UCSInfo> defaultList = new string[]
        {
            "World", "Top", "Bottom", "Front", "Back", "Left", "Right", "Unnamed", "View", "Previous"
        }.Select((s, i) => new UCSInfo { szUcsName = s, ucsFlag = i }).ToList();

        /// <summary>
        /// The coordinate systems the drawing holds: World and the six orthographic ones.
        /// </summary>
        public static List<UCSInfo> GetAllUCS()
        {
            return defaultList.GetRange(0, 7);
        }

        public static UCSInfo GetCurUCS()
        {
            return ZwDrawing.m_CurUcs;
        }

        public static bool UnNamedUCSInfo()
        {
            return ZwDrawing.m_CurUcs == defaultList[7];
        }

        public static bool PreviousUcsInfo()
        {
            return null != ZwDrawing.m_PreviousUcs;
        }

        public static void SetCurUCS(int ucsFlag, string szUcsName)
        {
            UCSInfo ucs = GetAllUCS().FirstOrDefault(u => 0 == string.Compare(u.szUcsName, szUcsName, true));
            if (null == ucs)
            {
                return;
            }
            ZwDrawing.m_PreviousUcs = ZwDrawing.m_CurUcs;
            ZwDrawing.m_CurUcs = ucs;
            ZwDrawing.Record("UCS");
        }
    }
}
