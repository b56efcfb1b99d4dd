// Stand-in for the CAD host's API, not the host: it answers from the one drawing that
// CppInteropWrapper.ZwDrawing keeps in memory.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using CppInteropWrapper;

namespace EvnoTec.ZaldeLix.ApplicationServices
{
    public class MgdUndoCommandInfo
    {
        public string globalName;
        public string localName;
        public int snapshotId;

        public MgdUndoCommandInfo(string szGlobalName, string szLocalName, int nSnapshotId)
        {
            globalName = szGlobalName;
            localName = szLocalName;
            snapshotId = nSnapshotId;
        }
    }

    public static class Utilities
    {
        public static string getRegistryRootKey()
        {
            return @"Software\EvnoTec\ZaldeLix\R1";
        }

        public static bool IsUndoSnapshotOn()
        {
            return true;
        }

        /// <summary>
        /// No drawing is rendered here: the snapshot of any step is a blank bitmap of that size.
        /// </summary>
        public static IntPtr CreateUndoCommandSnapshot(int nSnapshotId, int nWidth, int nHeight)
        {
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(nWidth, nHeight))
            {
                return bmp.GetHbitmap();
            }
        }

        public static void ReleaseUndoCommandSnapshot(IntPtr hBmp)
        {
            DeleteObject(hBmp);
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}

namespace EvnoTec.ZaldeLix.Internal
{
    public static class Utils
    {
        /// <summary>
        /// The drawing view is not a WPF element here, so giving it focus means taking the
        /// keyboard focus off the ribbon.
        /// </summary>
        public static void SetFocusToDwgView()
        {
            Keyboard.ClearFocus();
        }
    }
}

namespace ZwRibbonSupport
{
    public static class ZwDocNet
    {
        /// <summary>
        /// 1 while the active document shows model space, 0 in a paper space layout.
        /// </summary>
        public static int GetTileMode()
        {
            return ZwDrawing.m_nTileMode;
        }

        public static bool MakeDocumentActived(string szDocName)
        {
            int nDoc = ZwDrawing.m_Docs.FindIndex(s => 0 == string.Compare(s, szDocName, true));
            if (nDoc < 0)
            {
                return false;
            }
            ZwDrawing.m_nActiveDoc = nDoc;
            Console.WriteLine("Document activated: " + szDocName);
            return true;
        }
    }

    public static class ZwRibbonMenu
    {
        public static bool IsHideDocHead()
        {
            return ZwDrawing.m_bHideDocHead;
        }
    }
}
