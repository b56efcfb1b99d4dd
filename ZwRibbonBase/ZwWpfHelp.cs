/*
 * Holds the ribbon's shared services. One message center routes MsgType messages to subscribers,
 * and one resource center gives out strings and images. The class also keeps the map from
 * context-menu actions to their string IDs and the extended tooltips, which are read from XML
 * once, when the class is first used. Controls subscribe to m_MsgCenter and then send or post
 * through it. PostMessage queues the same dispatch on the calling thread's dispatcher instead of
 * running it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;

namespace ZwRibbonBase
{
    public static class ZwWpfHelp
    {
        /// <summary>
        /// Static: every control subscribes to and sends through this one instance.
        /// </summary>
        public static ZwMsgCenter m_MsgCenter = new ZwMsgCenter();
        public static ZwResCenter m_ResCenter = new ZwResCenter();
        public static bool m_RibbonHasDoc = false;
        public static Dictionary<EnumContextMenu, string> G_CmdString_Map = new Dictionary<EnumContextMenu, string>
        {
            { EnumContextMenu.EnumContextMenu_Copy, "ID_RB2240" },
            { EnumContextMenu.EnumContextMenu_Paste, "ID_RB2241" }
        };
        /// <summary>
        /// Set by the static initializer and left null when the XML file is absent, so a reader
        /// must check for null before looking up a UID.
        /// </summary>
        public static Dictionary<string, ZwExtendTooltip> m_ExtendTooltips = LoadExtendTooltips();

        public static T FindVisualParent<T>(DependencyObject obj) where T : DependencyObject
        {
            // The search starts at the parent, so obj itself is never returned even when it is a
            // T. The result is null when the walk reaches the root without a match.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (null != parent && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Reads ExtendToolTips\ExtendToolTips.xml beside this assembly, keyed by the upper-case UID.
        /// </summary>
        private static Dictionary<string, ZwExtendTooltip> LoadExtendTooltips()
        {
            // Assembly.Location is the file the assembly was loaded from, so the ExtendToolTips
            // folder must sit in that same directory.
            string szFile = Path.Combine(Path.GetDirectoryName(typeof(ZwWpfHelp).Assembly.Location),
                "ExtendToolTips", "ExtendToolTips.xml");
            if (!File.Exists(szFile))
            {
                return null;
            }
            Dictionary<string, ZwExtendTooltip> tooltips = new Dictionary<string, ZwExtendTooltip>();
            // Only direct ExtendToolTip children of the root are read. A missing Text or Image
            // attribute casts to null.
            foreach (XElement tip in XDocument.Load(szFile).Root.Elements("ExtendToolTip"))
            {
                ZwExtendTooltip oTip = new ZwExtendTooltip();
                oTip.sText = (string)tip.Attribute("Text");
                oTip.sImageSource = (string)tip.Attribute("Image");
                // Keys are upper-cased, so a lookup must upper-case its UID too: for example,
                // "rb_copy" is stored as "RB_COPY". A later element with the same UID replaces the
                // earlier one, and an element without a UID casts to null, so ToUpper throws
                // NullReferenceException.
                tooltips[((string)tip.Attribute("UID")).ToUpper()] = oTip;
            }
            return tooltips;
        }
    }

    public class ZwExtendTooltip
    {
        public string sText;
        public string sImageSource;
    }

    public class ZwMsgCenter
    {
        /// <summary>
        /// Holds, for each message type, its subscribers in the order they first subscribed.
        /// </summary>
        private Dictionary<MsgType, List<IZwWpfMsg>> m_Subscribers = new Dictionary<MsgType, List<IZwWpfMsg>>();

        public void SubscribeMsg(IZwWpfMsg oMsg, MsgType nId)
        {
            if (!m_Subscribers.ContainsKey(nId))
            {
                m_Subscribers[nId] = new List<IZwWpfMsg>();
            }
            // A repeat subscription of the same object to the same type is ignored, so each
            // subscriber gets a broadcast once.
            if (!m_Subscribers[nId].Contains(oMsg))
            {
                m_Subscribers[nId].Add(oMsg);
            }
        }

        /// <summary>
        /// A target that takes messages gets this one alone; without one, every subscriber of nId
        /// gets it, in the order they subscribed.
        /// </summary>
        public void SendMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            // The target check comes first, so a directed message skips the subscriber list
            // entirely.
            if (oTarget is IZwWpfMsg)
            {
                (oTarget as IZwWpfMsg).OnMessage(nId, wParam, lParam);
                return;
            }
            List<IZwWpfMsg> subscribers;
            if (!m_Subscribers.TryGetValue(nId, out subscribers))
            {
                return;
            }
            // The loop runs over a copy of the list, so a handler can subscribe others during
            // dispatch without breaking it. Those added now first get the next message.
            foreach (IZwWpfMsg oMsg in subscribers.ToArray())
            {
                oMsg.OnMessage(nId, wParam, lParam);
            }
        }

        public void PostMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            // Dispatcher.CurrentDispatcher belongs to the calling thread, so the send runs later
            // on that thread once it pumps its queue. The lambda captures the arguments at posting
            // time.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => SendMessage(sender, oTarget, nId, wParam, lParam)));
        }
    }

    /// <summary>
    /// Strings come from ZwStrings.resx. No art ships, so every image is a blank placeholder of the
    /// asked size.
    /// </summary>
    public class ZwResCenter
    {
        /// <summary>
        /// Reads the ZwStrings resources embedded in this assembly. GetString returns null for an
        /// unknown ID.
        /// </summary>
        private ResourceManager m_Strings = new ResourceManager("ZwRibbonBase.ZwStrings", typeof(ZwResCenter).Assembly);

        public object GetResource(string sID, EnumResourceType eType)
        {
            // An image asked for without a size is 16 by 16.
            return GetResource(sID, eType, new System.Drawing.Size(16, 16));
        }

        public object GetResource(string sID, EnumResourceType eType, System.Drawing.Size size)
        {
            if (EnumResourceType.Res_String == eType)
            {
                return m_Strings.GetString(sID);
            }
            // Any non-string type yields a fully transparent Bgra32 bitmap at 4 bytes per pixel.
            // The stride is therefore width*4, and a 16 by 16 image needs 1024 zero bytes.
            return BitmapSource.Create(size.Width, size.Height, 96, 96, PixelFormats.Bgra32, null,
                new byte[size.Width * size.Height * 4], size.Width * 4);
        }

        public ImageSource GetImageResouce(string sID, EnumResourceType eType, int nSize)
        {
            // The as cast yields null when eType is Res_String, since a string is not an
            // ImageSource.
            return GetResource(sID, eType, new System.Drawing.Size(nSize, nSize)) as ImageSource;
        }
    }
}
