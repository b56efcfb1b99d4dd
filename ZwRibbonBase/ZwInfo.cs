/*
 * Plain data holders the ribbon controls pass around: a layer row whose Clone lets a click build a
 * changed copy without touching the shown row, plus a command entry, a shade-mode choice and a UCS
 * entry. The last three show their name through ToString, so a combo box or list can display them
 * as they are.
 */
using System.Windows.Media;

namespace ZwRibbonBase
{
    /// <summary>
    /// One layer row. nIndex names the state a row click changed: 0 on, 1 frozen, 2 frozen in the
    /// current viewport, 3 locked, 4 colour, -1 none.
    /// </summary>
    public class LayerInfo
    {
        public string LayerName { get; set; }
        public bool bOn { get; set; }
        public bool bFrozen { get; set; }
        public bool bVpFrozen { get; set; }
        public bool bLocked { get; set; }
        public Color LayerColor { get; set; }
        public int nIndex = -1;

        public LayerInfo Clone()
        {
            // MemberwiseClone copies each property and nIndex one for one, and all of them are
            // strings, bools, a Color struct or an int. A change to the copy's fields therefore
            // leaves the original row as it was.
            return MemberwiseClone() as LayerInfo;
        }
    }

    public class CommandInfo
    {
        public string szGlobalName;
        public string szLocalName;
        public int iSnapshotId;

        public CommandInfo(string globalName, string localName, int snapshotId)
        {
            szGlobalName = globalName;
            szLocalName = localName;
            iSnapshotId = snapshotId;
        }

        public override string ToString()
        {
            return szLocalName;
        }
    }

    public class ZwShadeModeComboInfo
    {
        public string szName;
        public string ShadeModeCommand;

        public override string ToString()
        {
            return szName;
        }
    }

    public class UCSInfo
    {
        public string szUcsName;
        public int ucsFlag;

        public override string ToString()
        {
            return szUcsName;
        }
    }
}
