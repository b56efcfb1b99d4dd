/*
 * Code-behind for a ribbon resource dictionary: its Loaded handlers capture specific ribbon
 * controls by runtime type and Name into fields, many of them static, and fill in their images and
 * tooltips from ZwWpfHelp.m_ResCenter. Its click handlers then compare the sender against those
 * captured references and forward the action to CuiRibbon.wrapperObj or to the message center. The
 * recent and open file popup reloads both lists on every open, taking recent paths from the
 * registry and open documents from the wrapper's iterator. Choosing an item opens or activates
 * that file and closes the application menu. Static helpers serve the customization tree: a
 * resource lookup that passes some IDs through, context menu item creation, and the paste enable
 * rule driven by m_CopyNode. The Loaded handlers must run before the click, popup and message
 * handlers that use the captured fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Reflection;
using System.Windows.Media.Imaging;

using EvnoTec.ZaldeLix.ApplicationServices;
using EvnoTec.Controls.ZwRibbon;
using System.Windows.Interop;
using EvnoTec.ZaldeLix.Internal;
using System.Windows.Input;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using ZwRibbonBase;

using System.Windows.Markup;
using ZwRibbonSupport;
using WF = System.Windows.Forms;

namespace ZwRibbonControls
{
    public partial class ZwUCHelp : ResourceDictionary, IZwWpfMsg
    {
        #region const
        /// <summary>
        /// These ten strings, through STRING_WORKSPACE, are also listed in tempStringRes, so
        /// GetResource returns each of them unchanged instead of looking it up; the two constants
        /// after them are not in that list.
        /// </summary>
        public const string TABCTRL_CUSTOM = "Customize";
        public const string TABCTRL_TRANS = "Transfer";
        public const string STRING_BUTTONIMAGE = "Button Image";
        public const string STRING_COMMANDLIST = "Command List:";
        public const string STRING_COMMANDALL = "All Command Only";
        public const string STRING_COMMANDCONTROAL = "All Command and Controls";
        public const string STRING_GROUP = "Panel Preiview";
        public const string STRING_INFORMATION = "Information";
        public const string STRING_PROPERTY = "Properties";
        public const string STRING_WORKSPACE = "Workspace Content";
        /// <summary>
        /// AddCustomControlCommand stamps this value as a macro's type, and GetMenuItemState
        /// compares against it without regard to case to spot custom controls.
        /// </summary>
        public const string STRING_CUSTOMCONTROL = "CustomControl";
        public const string STRING_RIBBONCONTROL = "RIBBONCONTROL";
        #endregion
        /// <summary>
        /// MenuBtn_Loaded sets both toggle buttons, and Popup_Opened and the two preview handlers
        /// use them directly, so both buttons must have loaded before the popup opens or is
        /// clicked.
        /// </summary>
        private RibbonToggleButton TBtnRecent;
        private RibbonToggleButton TBtnOpen;
        /// <summary>
        /// ZwListBox_Loaded sets these; while one is still null, its load method returns early and
        /// that list keeps its previous data.
        /// </summary>
        private UserControl UserRecent;
        private UserControl UserOpen;
        private Popup pop;
        /// <summary>
        /// Remembers which of the two popup buttons was chosen last; it starts true, so Recent is
        /// checked the first time, and Popup_Opened reapplies it on every open.
        /// </summary>
        private bool bRecentPressed = true;
        /// <summary>
        /// Tooltip texts for the collapse button: CollapsedBtn_Loaded puts the two base texts at
        /// index 0 and 1, OnMessage shows [1] when the collapsed-state flag is true and [0] when it
        /// is false, and texts added by RibbonCollapsedText go after them.
        /// </summary>
        private List<string> m_sColBtn = new List<string>();
        /// <summary>
        /// A single command object shared by every context menu that Element_MouseRightButtonDown
        /// builds; each build overwrites its CommandText, CommandID and CommandName, so all of
        /// those menu items point at this same instance.
        /// </summary>
        private static ZwCommandRibbonMenuItem m_cmdContext = ZwCommandRibbonMenuItem.CreateCommand();
        /// <summary>
        /// These references are static, so whichever instance loaded a matching control last owns
        /// them, and Element_Click recognises a button only by reference equality with them.
        /// </summary>
        public static Control m_pCollapsedBtn = null;
        public static RibbonButton m_pMaxButton = null;
        public static RibbonButton m_pMinButton = null;
        public static RibbonButton m_pCloseButton = null;
        public static RibbonSplitButton m_pSkinButton = null;
        public static RibbonToggleButton m_SysMenuBtn = null;
        /// <summary>
        /// IsAppTabBtnDlg looks for this text anywhere in a RibbonGroup's Name, not only at its
        /// start.
        /// </summary>
        public static string APP_ID_Pre = "ID_APP_";
        /// <summary>
        /// Holds the item last copied in the customization tree; GetMenuItemState treats a
        /// ZwTreeViewItem and a ListBoxItem differently here, and while it is null every paste item
        /// is disabled.
        /// </summary>
        public static object m_CopyNode = null;
        public static ZwCUIMainTree G_MainTree = new ZwCUIMainTree();
        #region 移动窗体内容   改进
        public ZwUCHelp()
        {
            // InitializeComponent loads the markup half of this partial class, where the controls
            // these handlers serve are defined.
            InitializeComponent();
        }

        /// <summary>
        /// Reads the image's resource ID from its Tag, converting the Tag with ToString, and
        /// requests a 16-pixel image source for it; anything sent here that is not an Image is
        /// ignored.
        /// </summary>
        private void ImageLoaded(object sender, RoutedEventArgs e)
        {
            Image Im = sender as Image;
            if (Im != null)
            {
                string sResID = Im.Tag.ToString();
                Im.Source = ZwWpfHelp.m_ResCenter.GetImageResouce(sResID, EnumResourceType.Res_ImageSource, 16);
            }
        }

        /// <summary>
        /// Only requests the collapse; the tooltip change comes back separately, as a
        /// RibbonCollapsedState message handled in OnMessage.
        /// </summary>
        public void CollapsedBtn_Click(object sender, RoutedEventArgs e)
        {
            //发送收缩消息 功能菜单
            ZwWpfHelp.m_MsgCenter.SendMessage(null, null, MsgType.RibbonCollapsed, null, null);
        }

        public void CollapsedBtn_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here lets the collapsed-state messages reach this instance's OnMessage,
            // which then writes to the static m_pCollapsedBtn captured just below.
            ZwWpfHelp.m_MsgCenter.SubscribeMsg(this, MsgType.RibbonCollapsedState);//订阅Ribbon收缩时的状态信息

            m_pCollapsedBtn = sender as Control;
            // Only a RibbonButton gets the image; any other control type keeps its own image but
            // still gets the tooltip and the right-click handler.
            if(m_pCollapsedBtn is RibbonButton)
            {
                (m_pCollapsedBtn as RibbonButton).SmallImageSource = 
                    ZwWpfHelp .m_ResCenter.GetImageResouce("ZWRC_MINMAX",EnumResourceType .Res_ImageSource ,16);
            }
            // Clearing first makes index 0 and 1 the two resource texts again on every load, which
            // also drops any texts added earlier by RibbonCollapsedText.
            m_sColBtn.Clear();
            m_sColBtn.Add(ZwWpfHelp.m_ResCenter.GetResource("ID_RB2232", EnumResourceType.Res_String) as string);
            m_sColBtn.Add(ZwWpfHelp.m_ResCenter.GetResource("ID_RB2233", EnumResourceType.Res_String) as string);
            // Starts with entry 0, the text that OnMessage also shows when the collapsed-state
            // flag is false.
            m_pCollapsedBtn.ToolTip = m_sColBtn[0];
            (sender as FrameworkElement).MouseRightButtonDown += new MouseButtonEventHandler(
                Element_MouseRightButtonDown); 
        }

        /// <summary>
        /// Dispatches first on the sender's runtime type, in an else-if chain where the first match
        /// wins, and then on a case-insensitive Name. Matched controls are stored in the static
        /// fields that Element_Click compares against. Every element reaching this handler, matched
        /// or not, gets the shared right-click handler attached at the end.
        /// </summary>
        public void Element_Loaded(object sender, RoutedEventArgs e)
        {
            #region 监听Element中的可显示/隐藏工具栏项目
            if (sender is RibbonToggleButton)
            {
                // string.Compare with ignoreCase true returns 0 for names that differ only in
                // case, so "id_mainmenu" matches as well.
                if (string.Compare(
                    (sender as RibbonToggleButton).Name, "ID_MainMenu", true) == 0)
                {
                    // Stored so that Element_Click can recognise this button and open the main
                    // menu just below it.
                    m_SysMenuBtn = (sender as RibbonToggleButton);
                    (sender as RibbonToggleButton).SmallImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_MainMenu",
                            EnumResourceType.Res_ImageSource,
                            new System.Drawing.Size(16, 16)) as ImageSource;
                    (sender as RibbonToggleButton).ToolTipTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2142", EnumResourceType.Res_String) as string;
                    (sender as RibbonToggleButton).ToolTipDescription = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2143", EnumResourceType.Res_String) as string;
                    (sender as RibbonToggleButton).ToolTipFooterTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB1043", EnumResourceType.Res_String) as string;
                }
            }
            else if (sender is RibbonSplitButton)
            {
                if (string.Compare(
                    (sender as RibbonSplitButton).Name, "ID_ChangeSkins", true) == 0)
                {
                    // Stored so that Element_Click can tell skin menu items apart by checking
                    // whether their Parent is this button.
                    m_pSkinButton = (sender as RibbonSplitButton);
                    (sender as RibbonSplitButton).SmallImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_SkinChange",
                            EnumResourceType.Res_ImageSource,
                            new System.Drawing.Size(16, 16)) as ImageSource;
                    (sender as RibbonSplitButton).ToolTipTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2144", EnumResourceType.Res_String) as string;
                    (sender as RibbonSplitButton).ToolTipDescription = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2144", EnumResourceType.Res_String) as string;
                    (sender as RibbonSplitButton).ToolTipFooterTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB1043", EnumResourceType.Res_String) as string;
                }

            }
            else if (sender is RibbonApplicationMenuItem)
            {
                // Both skin items copy their ToolTipTitle into Header, so the menu text equals the
                // tooltip title resource. Element_Click later switches on these same names with an
                // exact, case-sensitive match.
                if (string.Compare((sender as RibbonApplicationMenuItem).Name, "Black", true) == 0)
                {
                    (sender as RibbonApplicationMenuItem).ImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_SkinBlack",
                            EnumResourceType.Res_ImageSource) as ImageSource;
                    (sender as RibbonApplicationMenuItem).ToolTipTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2141", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).ToolTipDescription = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2141", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).ToolTipFooterTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB1043", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).Header = (sender as RibbonApplicationMenuItem).ToolTipTitle;
                }
                else if (string.Compare((sender as RibbonApplicationMenuItem).Name, "Silver", true) == 0)
                {
                    (sender as RibbonApplicationMenuItem).ImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_SkinSilver",
                            EnumResourceType.Res_ImageSource) as ImageSource;
                    (sender as RibbonApplicationMenuItem).ToolTipTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2139", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).ToolTipDescription = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB2139", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).ToolTipFooterTitle = ZwWpfHelp.m_ResCenter.GetResource(
                        "ID_RB1043", EnumResourceType.Res_String) as string;
                    (sender as RibbonApplicationMenuItem).Header = (sender as RibbonApplicationMenuItem).ToolTipTitle;
                }
            }
            else if (sender is RibbonButton)
            {
                if (string.Compare((sender as RibbonButton).Name, "MaxButton", true) == 0)
                {
                    // The max, min and close buttons are kept in static fields so that
                    // Element_Click can route their clicks; each tooltip is the ToString of the
                    // string resource.
                    m_pMaxButton = (sender as RibbonButton);
                    m_pMaxButton.SmallImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_MaxSize",
                        EnumResourceType.Res_ImageSource, new System.Drawing.Size(16, 16)) as ImageSource;
                    m_pMaxButton.ToolTip = (ZwWpfHelp.m_ResCenter.GetResource("ID_RB1964",
                        EnumResourceType.Res_String)).ToString();
                }
                else if (string.Compare((sender as RibbonButton).Name, "MinButton", true) == 0)
                {
                    m_pMinButton = (sender as RibbonButton);
                    m_pMinButton.SmallImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_MinSize",
                        EnumResourceType.Res_ImageSource, new System.Drawing.Size(16, 16)) as ImageSource;
                    m_pMinButton.ToolTip = (ZwWpfHelp.m_ResCenter.GetResource("ID_RB1971",
                        EnumResourceType.Res_String)).ToString();
                }
                else if (string.Compare((sender as RibbonButton).Name, "CloseButton", true) == 0)
                {
                    m_pCloseButton = (sender as RibbonButton);
                    m_pCloseButton.SmallImageSource =
                        ZwWpfHelp.m_ResCenter.GetResource("ZWRC_CloseWindowh",
                        EnumResourceType.Res_ImageSource, new System.Drawing.Size(16, 16)) as ImageSource;
                    m_pCloseButton.ToolTip = (ZwWpfHelp.m_ResCenter.GetResource("ID_RB1967",
                        EnumResourceType.Res_String)).ToString();
                }
            }
            #endregion

            (sender as FrameworkElement).MouseRightButtonDown += new MouseButtonEventHandler(
                Element_MouseRightButtonDown); 
        }

        /// <summary>
        /// Makes a text tooltip appear after a delay: the animation begins 2 seconds after Begin
        /// and its single key frame sets Visibility to Visible 100 ms later, so the text shows
        /// about 2.1 seconds after loading. Text that is null or empty is skipped and keeps its
        /// current visibility.
        /// </summary>
        public void ToolTipTxt_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty((sender as TextBlock).Text))
            {
                return;
            }
            Storyboard oStoryBoard = new Storyboard();

            ObjectAnimationUsingKeyFrames objAnimationVisible = new ObjectAnimationUsingKeyFrames();
            // TimeSpan(0, 0, 2) means hours, minutes and seconds, so this is a 2-second start
            // delay.
            objAnimationVisible.BeginTime = new TimeSpan(0, 0, 2);

            DiscreteObjectKeyFrame objKeyFrameVisible = new DiscreteObjectKeyFrame();
            objKeyFrameVisible.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 100));
            objKeyFrameVisible.Value = Visibility.Visible;
            objAnimationVisible.KeyFrames.Add(objKeyFrameVisible);
            // The storyboard finds its target by name, resolved from the element passed to Begin
            // below, so the TextBlock needs a Name for this to work.
            Storyboard.SetTargetName(objAnimationVisible, ((TextBlock)sender).Name);
            Storyboard.SetTargetProperty(objAnimationVisible, new PropertyPath(FrameworkElement.VisibilityProperty));

            oStoryBoard.Children.Add(objAnimationVisible);
            oStoryBoard.Begin((FrameworkElement)sender);
        }

        /// <summary>
        /// This is the counterpart of ToolTipTxt_Loaded without a BeginTime, so Visibility becomes
        /// Collapsed 100 ms after Begin; empty text is skipped here as well.
        /// </summary>
        public void ToolTipTxt_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty((sender as TextBlock).Text))
            {
                return;
            }
            Storyboard oStoryBoard = new Storyboard();

            ObjectAnimationUsingKeyFrames objAnimationVisible = new ObjectAnimationUsingKeyFrames();

            DiscreteObjectKeyFrame objKeyFrameVisible = new DiscreteObjectKeyFrame();
            objKeyFrameVisible.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 100));
            objKeyFrameVisible.Value = Visibility.Collapsed;
            objAnimationVisible.KeyFrames.Add(objKeyFrameVisible);
            Storyboard.SetTargetName(objAnimationVisible, ((TextBlock)sender).Name);
            Storyboard.SetTargetProperty(objAnimationVisible, new PropertyPath(FrameworkElement.VisibilityProperty));

            oStoryBoard.Children.Add(objAnimationVisible);
            oStoryBoard.Begin((FrameworkElement)sender);
        }

        /// <summary>
        /// Uses the same 2-second plus 100 ms reveal as the text version, for an Image; an image
        /// with no Source is skipped and stays as it is.
        /// </summary>
        public void ToolTipImg_Loaded(object sender, RoutedEventArgs e)
        {
            if (((Image)sender).Source == null)
            {
                return;
            }
            Storyboard oStoryBoard = new Storyboard();

            ObjectAnimationUsingKeyFrames objAnimationVisible = new ObjectAnimationUsingKeyFrames();
            objAnimationVisible.BeginTime = new TimeSpan(0, 0, 2);

            DiscreteObjectKeyFrame objKeyFrameVisible = new DiscreteObjectKeyFrame();
            objKeyFrameVisible.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 100));
            objKeyFrameVisible.Value = Visibility.Visible;
            objAnimationVisible.KeyFrames.Add(objKeyFrameVisible);
            Storyboard.SetTargetName(objAnimationVisible, ((Image)sender).Name);
            Storyboard.SetTargetProperty(objAnimationVisible, new PropertyPath(FrameworkElement.VisibilityProperty));

            oStoryBoard.Children.Add(objAnimationVisible);
            oStoryBoard.Begin((FrameworkElement)sender);
        }

        /// <summary>
        /// Collapses the image 100 ms after Begin, with no start delay; an image with no Source is
        /// left alone.
        /// </summary>
        public void ToolTipImg_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (((Image)sender).Source == null)
            {
                return;
            }
            Storyboard oStoryBoard = new Storyboard();

            ObjectAnimationUsingKeyFrames objAnimationVisible = new ObjectAnimationUsingKeyFrames();

            DiscreteObjectKeyFrame objKeyFrameVisible = new DiscreteObjectKeyFrame();
            objKeyFrameVisible.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, 100));
            objKeyFrameVisible.Value = Visibility.Collapsed;
            objAnimationVisible.KeyFrames.Add(objKeyFrameVisible);
            Storyboard.SetTargetName(objAnimationVisible, ((Image)sender).Name);
            Storyboard.SetTargetProperty(objAnimationVisible, new PropertyPath(FrameworkElement.VisibilityProperty));

            oStoryBoard.Children.Add(objAnimationVisible);
            oStoryBoard.Begin((FrameworkElement)sender);
        }
        #region 右键 函数
        //右键函数
        public static void Element_MouseRightButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // A click that an earlier handler on the route already marked handled is skipped, so
            // only one element builds the menu for each right-click.
            if (e.Handled) 
            {
                return;
            }
            // Decides by the existing menu. With no menu, or a menu of more than one item, a fresh
            // menu holding only the document-title toggle is built. With exactly one item, only
            // that item's check state is refreshed. With an empty menu, a fresh one is built and
            // the method returns at once. For example, a menu of 3 items is cut down to the single
            // toggle on the first right-click, and later right-clicks find 1 item and only refresh
            // it.
            if ((sender as FrameworkElement).ContextMenu != null)
            {
                if ((sender as FrameworkElement).ContextMenu.Items.Count > 1)
                {
                    (sender as FrameworkElement).ContextMenu = null;
                    (sender as FrameworkElement).ContextMenu = new System.Windows.Controls.ContextMenu();
                    // The item passes itself as its own CommandParameter to the shared command.
                    RibbonMenuItem qTabCtxMenuItem = new RibbonMenuItem();
                    qTabCtxMenuItem.CommandParameter = qTabCtxMenuItem;
                    m_cmdContext.CommandText = "";
                    m_cmdContext.CommandID = (int)CuiRibbon.EnumRibbonMenuCmdID.EnumRibbonMenuCmdID_DocTitle;
                    qTabCtxMenuItem.Command = m_cmdContext;
                    // The check mark shows ZwRibbonMenu.IsHideDocHead() as it is at the moment the
                    // menu is built or refreshed.
                    qTabCtxMenuItem.IsChecked = ZwRibbonMenu.IsHideDocHead();
                    m_cmdContext.CommandName =
                        (ZwWpfHelp.m_ResCenter.GetResource("ID_RB2204",
                        ZwRibbonBase.EnumResourceType.Res_String)).ToString();
                    qTabCtxMenuItem.Header = m_cmdContext.CommandName;
                    (sender as FrameworkElement).ContextMenu.Items.Add(qTabCtxMenuItem);
                }
                else
                {
                    // The empty-menu path marks the event handled and returns before the
                    // m_RibbonHasDoc visibility step below, so that step does not run for it.
                    if ((sender as FrameworkElement).ContextMenu.Items.Count == 0)
                    {
                        (sender as FrameworkElement).ContextMenu = new System.Windows.Controls.ContextMenu();
                        RibbonMenuItem qTabCtxMenuItem = new RibbonMenuItem();
                        qTabCtxMenuItem.CommandParameter = qTabCtxMenuItem;
                        m_cmdContext.CommandText = "";
                        m_cmdContext.CommandID = (int)CuiRibbon.EnumRibbonMenuCmdID.EnumRibbonMenuCmdID_DocTitle;
                        qTabCtxMenuItem.Command = m_cmdContext;
                        qTabCtxMenuItem.IsChecked = ZwRibbonMenu.IsHideDocHead();
                        m_cmdContext.CommandName =
                            (ZwWpfHelp.m_ResCenter.GetResource("ID_RB2204",
                            ZwRibbonBase.EnumResourceType.Res_String)).ToString();
                        qTabCtxMenuItem.Header = m_cmdContext.CommandName;
                        (sender as FrameworkElement).ContextMenu.Items.Add(qTabCtxMenuItem);
                        e.Handled = true;
                        return;
                    }
                    // The `as` cast gives null when the single item is not a RibbonMenuItem, and
                    // then nothing is refreshed.
                    RibbonMenuItem item = (sender as FrameworkElement).ContextMenu.Items[0] as RibbonMenuItem;
                    if (item != null)
                    {
                        item.IsChecked = ZwRibbonMenu.IsHideDocHead();
                    }
                }
            }
            else
            {
                (sender as FrameworkElement).ContextMenu = new System.Windows.Controls.ContextMenu();

                RibbonMenuItem qTabCtxMenuItem = new RibbonMenuItem();
                qTabCtxMenuItem.CommandParameter = qTabCtxMenuItem;
                m_cmdContext.CommandText = "";
                m_cmdContext.CommandID = (int)CuiRibbon.EnumRibbonMenuCmdID.EnumRibbonMenuCmdID_DocTitle;
                qTabCtxMenuItem.Command = m_cmdContext;
                qTabCtxMenuItem.IsChecked = ZwRibbonMenu.IsHideDocHead();
                m_cmdContext.CommandName =
                    (ZwWpfHelp.m_ResCenter.GetResource("ID_RB2204",
                    ZwRibbonBase.EnumResourceType.Res_String)).ToString();
                qTabCtxMenuItem.Header = m_cmdContext.CommandName;
                (sender as FrameworkElement).ContextMenu.Items.Add(qTabCtxMenuItem);
            }

            // Without a document the menu is collapsed, so a right-click then shows nothing
            // visible.
            if (ZwWpfHelp.m_RibbonHasDoc)
            {
                (sender as FrameworkElement).ContextMenu.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                (sender as FrameworkElement).ContextMenu.Visibility = Visibility.Collapsed;
            }

            // Marking the event handled stops later elements on the route from rebuilding the menu
            // for the same click.
            e.Handled = true;
        }
        #endregion
        /// <summary>
        /// Routes a click by comparing the sender's reference with the captured static controls, so
        /// a control whose Loaded handler never matched does nothing here.
        /// </summary>
        public void Element_Click(object sender, RoutedEventArgs e)
        {
            if (sender == m_SysMenuBtn)
            {
                // Takes the screen point at the button's bottom-left corner, so the main menu
                // opens just below the button.
                Point pt = (sender as RibbonToggleButton).PointToScreen(new Point(0, (sender as RibbonToggleButton).ActualHeight));
                // Packs the point into one int, with Y in the high 16 bits and X in the low 16.
                // For example, (300, 120) gives 120 << 16 = 7864320, plus 300, which is 7864620. X
                // is masked with 0xffff, so an X of -10 becomes 65526.
                int nScreenPoint = (int)pt.Y;
                nScreenPoint = (nScreenPoint<<16);
                pt.X = (int)pt.X & 0xffff;
                nScreenPoint = nScreenPoint + (int)pt.X;
                CuiRibbon.wrapperObj.ExecuteCommand("MainMenu", 0xe140, 0, nScreenPoint);
            }
            else if ((sender is RibbonApplicationMenuItem) &&
                ((sender as RibbonApplicationMenuItem).Parent == m_pSkinButton))
            {
                FrameworkElement fe = sender as FrameworkElement;
                string name = fe.Name;
                RibbonSplitButton qSplitButton = (RibbonSplitButton)fe.Parent;
                // The switch on Name is exact and case-sensitive, and any name other than "Silver"
                // applies skin 0.
                switch (name)
                {
                    case "Black":
                        SetZALDELIXSkin(0, qSplitButton);
                        break;
                    case "Silver":
                        SetZALDELIXSkin(1, qSplitButton);
                        break;
                    default:
                        SetZALDELIXSkin(0, qSplitButton);
                        break;
                }
            }
            else if (sender == m_pMaxButton)
            {
                // The new image is chosen from the state read before SysMax is sent: 0 gives the
                // Restore image and 2 the MaxSize image, while any other value leaves qImageSource
                // null and clears the button's image.
                int iResult = CuiRibbon.wrapperObj.GetWindowState();
                ImageSource qImageSource = null;
                switch (iResult)
                {
                    case 0:
                        qImageSource = ZwWpfHelp.m_ResCenter.GetResource
                            ("ZWRIBBON_16_Restore", EnumResourceType.Res_ImageSource) as ImageSource;
                        break;
                    case 2:
                        qImageSource = ZwWpfHelp.m_ResCenter.GetResource
                            ("ZWRIBBON_16_MaxSize", EnumResourceType.Res_ImageSource) as ImageSource;
                        break;
                }
                (sender as RibbonButton).SmallImageSource = qImageSource;
                CuiRibbon.wrapperObj.SendRibbonMsg(Convert.ToInt32(CuiRibbon.EnumRibbonMsg.EnumRibbonMsg_SysMax));
            }
            else if (sender == m_pMinButton)
            {
                CuiRibbon.wrapperObj.SendRibbonMsg(Convert.ToInt32(CuiRibbon.EnumRibbonMsg.EnumRibbonMsg_SysMin));
            }
            else if (sender == m_pCloseButton)
            {
                CuiRibbon.wrapperObj.SendRibbonMsg(Convert.ToInt32(CuiRibbon.EnumRibbonMsg.EnumRibbonMsg_SysClose));
            }
        }

        /// <summary>
        /// Skin 0 is black and 1 is silver: it becomes the ribbon's background, and the skin button
        /// shows its image.
        /// </summary>
        public void SetZALDELIXSkin(int SkinValue, object Sender)
        {
            // The ribbon background changes only when the ribbon exists, but the button image is
            // always updated, so Sender must be a RibbonSplitButton. Any SkinValue other than 1,
            // such as 2, gets the dark brush RGB(45, 45, 48) and the black image, the same as 0.
            CuiRibbon oTab = CuiRibbon.cuiRibbon as CuiRibbon;
            if (oTab != null && oTab.Ribbon != null)
            {
                oTab.Ribbon.Background = (1 == SkinValue) ? Brushes.Silver :
                    new SolidColorBrush(Color.FromRgb(45, 45, 48));
            }
            (Sender as RibbonSplitButton).SmallImageSource = ZwWpfHelp.m_ResCenter.GetResource(
                (1 == SkinValue) ? "ZWRC_SkinSilver" : "ZWRC_SkinBlack", EnumResourceType.Res_ImageSource,
                new System.Drawing.Size(16, 16)) as ImageSource;
        }
        #endregion

        #region Popup
        private void MenuBtn_Loaded(object sender, RoutedEventArgs e)
        {
            // The initial check states, Recent on and Open off, match the default of
            // bRecentPressed being true.
            if (string.Compare((sender as RibbonToggleButton).Name, "BtnRecent", true) == 0)
            {
                TBtnRecent = sender as RibbonToggleButton;
                TBtnRecent.IsChecked = true;
                TBtnRecent.SmallImageSource = ZwWpfHelp.m_ResCenter.GetImageResouce("ZWRC_RECENT", EnumResourceType.Res_ImageSource, 16);
                TBtnRecent.ToolTip = (ZwWpfHelp.m_ResCenter.GetResource("ID_RB2189", EnumResourceType.Res_String)).ToString();
            }
            else if (string.Compare((sender as RibbonToggleButton).Name, "BtnOpen", true) == 0)
            {
                TBtnOpen = sender as RibbonToggleButton;
                TBtnOpen.IsChecked = false;
                TBtnOpen.SmallImageSource = ZwWpfHelp.m_ResCenter.GetImageResouce("ZWRC_OPEN", EnumResourceType.Res_ImageSource, 16);
                TBtnOpen.ToolTip = (ZwWpfHelp.m_ResCenter.GetResource("ID_RB2190", EnumResourceType.Res_String)).ToString();
            }
        }
        /// <summary>
        /// 加载Popup
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // Both lists are rebuilt on every open, so the recent list follows the registry and
            // the open list follows the documents open at that moment. The check states are then
            // restored from bRecentPressed.
            RecentFileLoad();
            OpenFileLoad();

            if (bRecentPressed)
            {
                TBtnRecent.IsChecked = true;
                TBtnOpen.IsChecked = false;
            }
            else
            {
                TBtnRecent.IsChecked = false;
                TBtnOpen.IsChecked = true;
            }
        }
        /// <summary>
        /// 加载最近使用的文档
        /// </summary>
        private void RecentFileLoad()
        {
            // Each call replaces the list's Data with a new list. Nothing changes when the
            // registry key is missing, because GetRegistItemValues then returns null.
            if (UserRecent == null)
            {
                return;
            }
            string[] arrayPath = GetRegistItemValues();
            if (arrayPath == null)
            {
                return;
            }
            List<ZwFileInfo> arrFileInfo = new List<ZwFileInfo>();
            foreach (string strRec in arrayPath)
            {
                // Skips the null gaps that GetRegistItemValues leaves for value names it passed
                // over, as well as empty strings.
                if (!string.IsNullOrEmpty(strRec))
                {
                    ZwFileInfo oInfo = new ZwFileInfo();
                    oInfo.FullName = strRec;
                    arrFileInfo.Add(oInfo);
                }
            }

            (UserRecent as ZwUCRecent).Data = arrFileInfo;
        }
        /// <summary>
        /// 加载已经打开的文档
        /// </summary>
        private void OpenFileLoad()
        {
            if (UserOpen == null)
            {
                return;
            }
            List<ZwFileInfo> arrFileInfo = new List<ZwFileInfo>();
            // Needs an unsafe block because the iterator is passed by address. The loop relies on
            // getNextOpenedDocName moving itorPos forward through that pointer, and it stops once
            // itorPos is IntPtr.Zero, keeping the documents in iteration order.
            unsafe
            {
                IntPtr itorPos = CuiRibbon.wrapperObj.getFirstOpenedDocPositioin();
                while (itorPos != IntPtr.Zero)
                {
                    string strDocName = CuiRibbon.wrapperObj.getNextOpenedDocName(&itorPos);
                    ZwFileInfo oInfo = new ZwFileInfo();
                    oInfo.FullName = strDocName;
                    arrFileInfo.Add(oInfo);
                }
            }
            (UserOpen as ZwUCOpen).Data = arrFileInfo;
        }
        #endregion

        #region ZwListBox
        private void ZwListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Both lists share one item handler, which tells them apart by the sender's type.
            if (string.Compare((sender as FrameworkElement).Name, "LstRecent", true) == 0)
            {
                UserRecent = sender as UserControl;
                (sender as ZwUCRecent).ItemChangedEvent += new ZwUCRecent.ItemChangedHandle(CZwUIHelpSkin_ItemChangedEvent);
            }
            else if (string.Compare((sender as FrameworkElement).Name, "LstOpen", true) == 0)
            {
                UserOpen = sender as UserControl;
                (sender as ZwUCOpen).ItemChangedEvent += new ZwUCOpen.ItemChangedHandle(CZwUIHelpSkin_ItemChangedEvent);
            }
        }

        /// <summary>
        /// Accepts only data whose exact type is ZwFileInfo, so a subclass is rejected. A recent
        /// item is opened with openSpecificFile, an open item is made active, and the application
        /// menu drops closed only when that call succeeds.
        /// </summary>
        private void CZwUIHelpSkin_ItemChangedEvent(Object sender, ZwWpfEventArgs e)
        {
            // e.Handle stops a second handler from opening or activating the same file again.
            if (e.Data == null || e.Data.GetType() != typeof(ZwFileInfo) || e.Handle)
            {
                return;
            }

            if (e.Data != null)
            {
                ZwFileInfo oInfo = e.Data as ZwFileInfo;

                bool bResult = false;
                if (sender is ZwUCRecent)
                {
                    bResult = CuiRibbon.wrapperObj.openSpecificFile(oInfo.FullName);
                }
                if (sender is ZwUCOpen)
                {
                    bResult = ZwDocNet.MakeDocumentActived(oInfo.FullName);
                }

                if (bResult)
                {
                    CuiRibbon oTab = CuiRibbon.cuiRibbon as CuiRibbon;
                    if (oTab != null)
                    {
                        if (oTab.Ribbon != null)
                        {
                            if (oTab.Ribbon.ApplicationMenu != null)
                            {
                                oTab.Ribbon.ApplicationMenu.IsDropDownOpen = false;
                            }
                        }
                    }
                }
                // Handle is set whether or not the open or activation succeeded.
                e.Handle = true;//执行完毕退出
            }
        }

        /// <summary>
        /// Clears the search box and reruns the search with the empty text, so m_LstSearch must
        /// already have loaded.
        /// </summary>
        private void ImageClose_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TxtMenuSearch.Text = "";
            m_LstSearch.Search(TxtMenuSearch.Text);
            e.Handled = true;
        }

        /// <summary>
        /// Setting the check state by hand and marking the event handled stops the toggle button's
        /// own click toggling. Clicking the already-checked button therefore leaves it checked,
        /// which makes the pair act like radio buttons. bRecentPressed records the choice for the
        /// next popup open.
        /// </summary>
        private void BtnOpen_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender as RibbonToggleButton).IsChecked.Value)
            {
                (sender as RibbonToggleButton).IsChecked = true;
                TBtnRecent.IsChecked = false;
                bRecentPressed = false;
                (sender as RibbonToggleButton).Focus();
            }
            e.Handled = true;
        }

        private void BtnRecent_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender as RibbonToggleButton).IsChecked.Value)
            {
                (sender as RibbonToggleButton).IsChecked = true;
                TBtnOpen.IsChecked = false;
                bRecentPressed = true;
                (sender as RibbonToggleButton).Focus();
            }
            e.Handled = true;
        }
        #endregion

        #region popup Search
        /// <summary>
        /// Static, so KeyUp and ImageClose_MouseLeftButtonUp act on the search box that loaded
        /// last.
        /// </summary>
        public static TextBox TxtMenuSearch = null;
        /// <summary>
        /// Each load adds new KeyUp and focus handlers to the box it loads.
        /// </summary>
        private void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            TxtMenuSearch = sender as TextBox;
            TxtMenuSearch.KeyUp += new KeyEventHandler(TxtMenuSearch_KeyUp);
            TxtMenuSearch.IsKeyboardFocusedChanged +=
                new DependencyPropertyChangedEventHandler(TxtMenuSearch_IsKeyboardFocusedChanged);
        }

        private void Popup_Loaded(object sender, RoutedEventArgs e)
        {
            pop = sender as Popup;
        }

        private void TxtMenuSearch_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void TxtMenuSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // While either Ctrl key is down the search does not run, so Ctrl shortcuts such as
            // Ctrl+A or Ctrl+C don't filter the list. Every other key release, including arrow
            // keys, reruns the search.
            if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0 ||
                (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0)
            {
                return;
            }
            m_LstSearch.Search(TxtMenuSearch.Text);
            e.Handled = true;
        }

        ZwUCListMenuHelpSearch m_LstSearch = null;

        /// <summary>
        /// Passes the list control as wParam of a MenuMacroData message, then handles its item
        /// choices.
        /// </summary>
        private void ListSearch_Loaded(object sender, RoutedEventArgs e)
        {
            m_LstSearch = sender as ZwUCListMenuHelpSearch;
            ZwWpfHelp.m_MsgCenter.SendMessage(null, null, MsgType.MenuMacroData, m_LstSearch, null);
            m_LstSearch.ItemChangedEvent += new ZwUCListMenuHelpSearch.ItemChangedHandle(m_LstSearch_ItemChangedEvent);
        }

        /// <summary>
        /// A chosen ZwMenuMacro has its command sent as EXECUTECOMMAND. Handle is set for any
        /// non-null data, even data that is not a macro.
        /// </summary>
        void m_LstSearch_ItemChangedEvent(Object sender, ZwWpfEventArgs e)
        {
            if (e.Data != null && !e.Handle)
            {
                if (e.Data is ZwMenuMacro)
                {
                    ZwMenuMacro macro = e.Data as ZwMenuMacro;
                    string sCmd = macro.Macro.Command;
                    ZwWpfHelp.m_MsgCenter.SendMessage(null, null, MsgType.EXECUTECOMMAND, sCmd, null);
                }
                e.Handle = true;
            }
        }
        #endregion

        #region 函数
        /// <summary>
        /// Reads HKCU\&lt;root&gt;\Recent File List, where the order follows GetValueNames and not
        /// the numbers in the value names. The values array is as long as the list of value names.
        /// For example, with names "", "File1", "Flag", "File2" and a cap of 9, the result is
        /// [null, path1, null, path2]. With a cap of 2 and names File1, File2, File3, the loop
        /// stops before File3, and values[2] stays null.
        /// </summary>
        private string[] GetRegistItemValues()
        {
            RegistryKey currentUserKey = Registry.CurrentUser;
            string profileName = EvnoTec.ZaldeLix.ApplicationServices.Utilities.getRegistryRootKey();
            profileName += "\\" + "Recent File List";

            RegistryKey key = currentUserKey.OpenSubKey(profileName);
            if (key == null)
            {
                return null;
            }
            string[] keys = key.GetValueNames();
            string[] values = new string[keys.Length];

            int index = 0;
            int nRecentNum = 0;
            int nMaxRecentNums = GetMaxNumRecentFiles();
            foreach (string sKey in keys)
            {
                // At most nMaxRecentNums paths are filled in. Value names that are skipped still
                // advance index, so the returned array can hold null gaps and can be longer than
                // the number of paths; RecentFileLoad drops the null and empty entries.
                if (nRecentNum >= nMaxRecentNums)
                {
                    break;
                }
                // StartsWith("File") is case-sensitive, so only names beginning with exactly
                // "File" are read as paths.
                if (string.IsNullOrEmpty(sKey) || !sKey.StartsWith("File"))
                {
                    index++;
                    continue;
                }

                string strPath = key.GetValue(sKey) as string;
                values[index] = strPath;
                nRecentNum++;
                index++;
            }
            key.Close();
            return values;
        }
        /// <summary>
        /// 用户设置中最大最近使用文件数量
        /// </summary>
        /// <returns></returns>
        private int GetMaxNumRecentFiles()
        {
            // Starts from a default of 9 and reads the current profile name from the default value
            // of the Profiles key. It then reads MRUFILECNT under Profiles\<profile>\Config. Any
            // exception, including from a missing key or a value that won't convert, falls to the
            // empty catch and returns 9. A stored 0 or a negative count makes GetRegistItemValues
            // fill in no paths, because its loop stops at the first name.
            int nMaxValue = 9;
            try
            {
                //首先读取当前Profiles
                string sRootKey = EvnoTec.ZaldeLix.ApplicationServices.Utilities.getRegistryRootKey();
                string strProfilesKey = sRootKey + @"\Profiles";
                RegistryKey currentUserKey = Registry.CurrentUser;
                RegistryKey key = currentUserKey.OpenSubKey(strProfilesKey);
                string sCurrDataKey = key.GetValue("") as string;
                key.Close();
                //再读取当前 配置
                string strMRUCountKey = strProfilesKey + @"\" + sCurrDataKey + @"\Config";
                RegistryKey keyMRUCnt = currentUserKey.OpenSubKey(strMRUCountKey);
                nMaxValue = Convert.ToInt32(keyMRUCnt.GetValue("MRUFILECNT", nMaxValue));
                keyMRUCnt.Close();
            }
            catch
            {
            }

            return nMaxValue;
        }

        #endregion
        #region 对话框调用函数

        public static List<string> m_cuiSearchRecords = new List<string>();

        public static List<string> m_TRIExcludeCMD = new List<string>();
        public static List<string> m_STDExcludeCMD = new List<string>();
        public static List<string> m_PROExcludeCMD = new List<string>();
        public static List<string> m_EDUExcludeCMD = new List<string>();
        public static List<string> m_DEVExcludeCMD = new List<string>();
        public static List<string> m_OEMExcludeCMD = new List<string>();
        public static List<string> m_LITExcludeCMD = new List<string>();
        public static ProdType m_ProdType = ProdType.Prod_NONE;
        /// <summary>
        /// 取得字符串资源的ID、处理通过字符串资源中取得的字符
        /// 如果在国际化时，会在这儿进行处理
        /// </summary>
        public static string[] tempStringRes = new string[]{
                                        TABCTRL_CUSTOM,
                                        TABCTRL_TRANS,
                                        STRING_BUTTONIMAGE,
                                        STRING_COMMANDLIST,
                                        STRING_COMMANDALL,
                                        STRING_COMMANDCONTROAL,
                                        STRING_GROUP,
                                        STRING_INFORMATION,
                                        STRING_PROPERTY,
                                        STRING_WORKSPACE};
        /// <summary>
        /// 这个函数，无论是对话框还是右键菜单取得的资源，都要由这个方法过一遍，特殊字符进行特殊处理
        /// </summary>
        public static Object GetResource(string sID, EnumResourceType eType)
        {
            // Returns null while the resource center does not exist. An ID listed in tempStringRes
            // is returned as its own text without a lookup, so GetResource("Customize", ...) gives
            // "Customize". The array's Contains compares with case.
            if (ZwWpfHelp.m_ResCenter == null)
            {
                return null;
            }

            if (tempStringRes.Contains(sID)) { return sID; }
                return ZwWpfHelp.m_ResCenter.GetResource(sID, eType);
        }

        #endregion

        #region  右键菜单函数 统一化
        /// <summary>
        /// Builds a ZwMenuItem whose command is bound to the tree item and the menu kind, and adds
        /// it to menu. Its text is the string resource named by G_CmdString_Map[eSource], or that
        /// map value itself when the lookup returns null. Paste items subscribe to SiftCopyItem, so
        /// ZwMenuItem.OnMessage can recompute whether they are enabled.
        /// </summary>
        public static MenuItem CreateMenuItem(EnumContextMenu eSource, ref ContextMenu menu, ZwTreeViewItem item)
        {
            ZwUCHelp.ZwMenuItem qTabCtxMenuItem = new ZwUCHelp.ZwMenuItem();
            ZwTreeViewItemContextMenuCommand command = new ZwTreeViewItemContextMenuCommand(item, eSource);
            object oText = ZwWpfHelp.m_ResCenter.GetResource(ZwWpfHelp.G_CmdString_Map[eSource], EnumResourceType.Res_String);
            command.CommandText = oText == null ? ZwWpfHelp.G_CmdString_Map[eSource] : oText.ToString();
            qTabCtxMenuItem.Header = command.CommandText;
            qTabCtxMenuItem.CommandParameter = item;
            qTabCtxMenuItem.Command = command;
            menu.Items.Add(qTabCtxMenuItem);

            if (eSource == EnumContextMenu.EnumContextMenu_Paste)
            {
                ZwWpfHelp.m_MsgCenter.SubscribeMsg(qTabCtxMenuItem, MsgType.SiftCopyItem);//订阅菜单刷新消息
            }
            return qTabCtxMenuItem;
        }

        #endregion

        #region 菜单操作

        /// <summary>
        /// A MenuItem that takes part in the message center: Send and Post forward to
        /// ZwWpfHelp.m_MsgCenter, and OnMessage reacts only to SiftCopyItem.
        /// </summary>
        public class ZwMenuItem : System.Windows.Controls.MenuItem, IZwWpfMsg
        {
            public void SendMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
            {
                ZwWpfHelp.m_MsgCenter.SendMessage(sender, oTarget, nId, wParam, lParam);
            }

            public void PostMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
            {
                ZwWpfHelp.m_MsgCenter.PostMessage(sender, oTarget, nId, wParam, lParam);
            }

            public void OnMessage(MsgType nId, object wParam, object lParam)
            {
                switch (nId)
                {
                    case MsgType.SiftCopyItem:
                        {
                            // The item is enabled from GetMenuItemState on the Tag node of its
                            // tree item; with any other parameter it is disabled.
                            if (this.CommandParameter != null && this.CommandParameter is ZwTreeViewItem)
                            {
                                INode o = (this.CommandParameter as ZwTreeViewItem).Tag as INode;
                                this.IsEnabled = ZwUCHelp.GetMenuItemState(o);
                            }
                            else
                            {
                                this.IsEnabled = false;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Decides whether the copied item can be pasted onto pNode, and returns false while either
        /// of them is null. A copied ZwTreeViewItem is checked against a table of node types that
        /// fit together. Any other copied object can go onto QAT item, QAT, group main command,
        /// group row and sub row nodes. A menu item node also accepts a copied ListBoxItem, except
        /// a custom control going into a split button. Every other case gives false.
        /// </summary>
        public static bool GetMenuItemState(INode pNode)
        {
            if (pNode == null || m_CopyNode == null)
            {
                return false;
            }
           
            bool b = true;
            if (m_CopyNode is ZwTreeViewItem)
            {
                var tNode = (m_CopyNode as ZwTreeViewItem).Tag as INode;
                if (tNode == null)
                {
                    b = false;
                }
                else if ((tNode is ZwWSNode && (pNode is ZwWSNode || pNode is ZwWSRootNode)) ||
                        (tNode is ZwQATNode && (pNode is ZwQATRootNode || pNode is ZwQATNode)) ||
                        (tNode is ZwQATItemNode && (pNode is ZwQATNode || pNode is ZwQATItemNode)) ||
                        (tNode is ZwRibbonTabNode && pNode is ZwRibbonTabNode) ||
                        (tNode is ZwRibbonGroupNode && (pNode is ZwGroupRootNode || pNode is ZwRibbonGroupNode || pNode is ZwRibbonTabNode)) ||
                        (tNode is ZwMenuItemNode && (pNode is ZwMenuItemNode || pNode is ZwGroupRowNode || pNode is ZwSubRowNode)) ||
                        tNode is ZwSubPanelNode && (pNode is ZwSubPanelNode || pNode is ZwSubRowNode)
                        )
                {
                    b = true;
                }
                else
                {
                    b = false;
                }
            }
            else if (pNode is ZwQATItemNode ||
                pNode is ZwQATNode ||
                pNode is ZwGroupMainCMDNode ||
                pNode is ZwGroupRowNode ||
                pNode is ZwSubRowNode)
            {
                b = true;
            }
            else if (pNode is ZwMenuItemNode && (m_CopyNode is ListBoxItem))
            {
                ZwMenuMacro oMMacro = (m_CopyNode as ListBoxItem).Content as ZwMenuMacro;
                if (oMMacro != null && string.Compare(oMMacro.Macro.type, STRING_CUSTOMCONTROL, true) == 0)
                {
                    // A nested menu item takes the element from its parent node; otherwise the
                    // node's own data is used. When that element's control name is
                    // RibbonSplitButton, ignoring case, the paste is disabled.
                    ZwRibbonElement oElement = null;
                    if (pNode.ParentNode() is ZwMenuItemNode)
                    {
                        oElement = pNode.ParentNode().GetData() as ZwRibbonElement;
                    }
                    else
                    {
                        oElement = pNode.GetData() as ZwRibbonElement;
                    }
                    if (string.Compare(oElement.CtrName, "RibbonSplitButton", true) == 0)
                    {
                        b = false;
                    }
                }
                else
                {
                    b = true;
                }
            }
            else
            {
                b = false;
            }
            return b;
        }
        #endregion

        #region 自动新建对象
        /// <summary>
        /// Builds a new macro with a fresh UID in "N" format, 32 hex digits without hyphens. Its
        /// type is STRING_CUSTOMCONTROL, which GetMenuItemState checks. Name.sText and
        /// HelpString.sText are the same fields that BtnDlg_Loaded reads to fill in tooltips.
        /// </summary>
        public static ZwMenuMacro AddCustomControlCommand(string sID, string sText, 
            string sKeyTip, string sDisplayMode, string sHelpString, int iMinWidth)
        {

            ZwMenuMacro macro = new ZwMenuMacro();
            macro.UID = Guid.NewGuid().ToString("N");

            ZwCustomMacro newMacro = new ZwCustomMacro();
            newMacro.Id = sID;
            newMacro.Text = sText;
            newMacro.KeyTip = sKeyTip;
            newMacro.DisplayMode = sDisplayMode;
            newMacro.type = STRING_CUSTOMCONTROL;
            newMacro.MinWidth = iMinWidth;

            newMacro.Name.sText = sText;
            newMacro.HelpString.sText = sHelpString;
            newMacro.sSource = STRING_RIBBONCONTROL;

            macro.Macro = newMacro;
            return macro;
        }
        #endregion

        #region 对话框对应函数
        /// <summary>
        /// 监测RibbonButton是否是一个对话框启动器按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private bool IsAppTabBtnDlg(ref RibbonButton sender)
        {
            // Finds the nearest RibbonGroup above the button. When the group's Name contains
            // APP_ID_Pre, the button gets a ZwAppTabDlgCommand carrying the group's Tag as
            // ZwAppGroup, which is null for any other Tag type.
            bool retValue = false;
            RibbonGroup group = ZwRibbonBase.ZwWpfHelp.FindVisualParent<RibbonGroup>(sender);
            if ((group != null) && (group.Name != null))
            {
                if (group.Name.Contains(APP_ID_Pre))
                {
                    ZwAppTabDlgCommand cmd = new ZwAppTabDlgCommand();
                    cmd._Data = group.Tag as ZwAppGroup;
                    sender.Command = cmd;
                    retValue = true;
                }
            }
            return retValue;
        }

        /// <summary>
        /// 默认对话框按钮加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void BtnDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // App-tab dialog buttons are handled by IsAppTabBtnDlg. Any other button needs a
            // ZwMenuMacro in its Tag, or it is left untouched.
            RibbonButton pBtnDlg = sender as RibbonButton;
            if (IsAppTabBtnDlg(ref pBtnDlg))
            {
                return;
            }
            if ((pBtnDlg.Tag == null) || !(pBtnDlg.Tag is ZwMenuMacro))
            {
                return;
            }
            ZwSysCommand cmd = new ZwSysCommand();

            ZwMenuMacro pMacro = pBtnDlg.Tag as ZwMenuMacro;
            if (pMacro == null)
            {
                return;
            }
            // The button runs the macro's command text through a ZwSysCommand with CommandID -1,
            // and it gets the dialog launcher image at size 12.
            cmd.CommandText = pMacro.Macro.Command;
            cmd.CommandID = -1;

            pBtnDlg.Command = cmd;
            pBtnDlg.SmallImageSource = ZwRibbonBase.ZwWpfHelp.m_ResCenter.GetImageResouce(
                "ZWRC_DIALAUNCHER", EnumResourceType.Res_ImageSource,
                12);

            pBtnDlg.ToolTipTitle = pMacro.Macro.Name.sText;
            pBtnDlg.ToolTipDescription = pMacro.Macro.HelpString.sText;
            pBtnDlg.ToolTipFooterTitle =
                (ZwWpfHelp.m_ResCenter.GetResource("ID_RB1043",
                    EnumResourceType.Res_String)).ToString();

            // Extended tooltips are keyed by the upper-cased UID, so a UID of "ab12" is looked up
            // as "AB12". The footer description is the string resource named by the entry's sText,
            // and the footer image is loaded from a file only when the entry names one.
            if (!string.IsNullOrEmpty(pMacro.UID))
            {
                if ((ZwWpfHelp.m_ExtendTooltips != null) &&
                    (ZwWpfHelp.m_ExtendTooltips.Keys.Contains(pMacro.UID.ToUpper())))
                {
                    pBtnDlg.ToolTipFooterDescription =
                        (ZwWpfHelp.m_ResCenter.GetResource(ZwWpfHelp.m_ExtendTooltips[
                        pMacro.UID.ToUpper()].sText, EnumResourceType.Res_String)).ToString();

                    if (!string.IsNullOrEmpty(ZwWpfHelp.m_ExtendTooltips[
                        pMacro.UID.ToUpper()].sImageSource))
                    {
                        pBtnDlg.ToolTipFooterImageSource = GetImageFromFile(
                            ZwWpfHelp.m_ExtendTooltips[pMacro.UID.ToUpper()].sImageSource);
                    }
                }
            }
        }

        private ImageSource GetImageFromFile(string sName)
        {

            BitmapImage image = null;
            // Builds the path from the executing assembly's folder, cut at the last backslash. For
            // example, D:\Prog\Lib.dll with the name a.png gives
            // D:\Prog\ExtendToolTips\Images\a.png. A file that does not exist yields null.
            string loc = System.Reflection.Assembly.GetExecutingAssembly().Location;
            loc = loc.Substring(0, loc.LastIndexOf(@"\"));
            loc = loc + @"\ExtendToolTips\Images\" + sName;
            if (File.Exists(loc))
            {
                image = new BitmapImage(new Uri(loc, UriKind.Absolute));
            }
            return image;
        }
        #endregion

        #region 消息
        public void SendMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            ZwWpfHelp.m_MsgCenter.SendMessage(sender, oTarget, nId, wParam, lParam);
        }

        public void PostMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            ZwWpfHelp.m_MsgCenter.PostMessage(sender, oTarget, nId, wParam, lParam);
        }

        /// <summary>
        /// RibbonCollapsedText adds a text after the two base tooltips. RibbonCollapsedState
        /// chooses between index 1 and index 0 by its bool; any other wParam is ignored. These
        /// messages arrive only after CollapsedBtn_Loaded has subscribed and filled both base
        /// entries.
        /// </summary>
        public void OnMessage(MsgType nId, object wParam, object lParam)
        {
            switch (nId)
            {
                case MsgType.RibbonCollapsedText:
                    m_sColBtn.Add(wParam as string);
                    break;
                case MsgType.RibbonCollapsedState:
                    if (wParam != null && wParam is bool)
                    {
                        if ((bool)wParam)
                        {
                            m_pCollapsedBtn.ToolTip = m_sColBtn[1];
                        }
                        else
                        {
                            m_pCollapsedBtn.ToolTip = m_sColBtn[0];
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}
