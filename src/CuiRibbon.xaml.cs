/*
 * Drives a ribbon user control: it routes ribbon messages through the shared ZwWpfHelp message
 * center and runs the quick-access undo/redo buttons and the layer, font size, table style,
 * MLeader style, visual style and UCS combo boxes. Several combos follow one cycle: while closed
 * they hold only the current value, opening the drop-down fills them with every entry from a
 * helper such as LayerNet or UcsNet, and closing or an application message shrinks them back to
 * one item. Choices flow back to the application through those helpers or as command strings
 * passed to the static wrapperObj. Guard flags (LayerNet.NeedSetValue, VisStyleNet.NeedSetCurVs
 * and each combo's CanSendMsg) are lowered around programmatic selection changes so the
 * SelectionChanged handlers do not treat them as user choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Markup;
using System.IO;
using System.Drawing;
using System.Windows.Media.Animation;
using System.Linq.Expressions;

using CppInteropWrapper;

namespace ZwRibbonControls
{
    /// <summary>
    /// Interaction logic for CuiRibbon.xaml
    /// </summary>
    public partial class CuiRibbon : UserControl,ZwRibbonBase.IRibbonUI,ZwRibbonBase.IZwWpfMsg
    {
        #region Ribbon
        /// <summary>
        /// Shared by every instance and every handler here; each command string built from a click
        /// or selection is passed to ExecuteCommand with -1 as the second argument.
        /// </summary>
        public static ZwInteropWrapper wrapperObj = new ZwInteropWrapper();
        /// <summary>
        /// Set in the constructor, so with several instances the most recently constructed one is
        /// the one held here.
        /// </summary>
        public static ZwRibbonBase.IRibbonUI cuiRibbon = null;
        /// <summary>
        /// Hover gradients that item_MouseEnter assigns to undo/redo history entries;
        /// InitBackground fills them in the constructor, before any history list can be opened.
        /// </summary>
        private LinearGradientBrush m_ItemMouseOverBrush = new LinearGradientBrush();
        private LinearGradientBrush m_ItemMouseOverBorder = new LinearGradientBrush();

        public enum EnumRibbonMenuCmdID
        {
            EnumRibbonMenuCmdID_DocTitle
        }

        public enum EnumRibbonMsg
        {
            EnumRibbonMsg_SysMax,
            EnumRibbonMsg_SysMin,
            EnumRibbonMsg_SysClose
        }

        /// <summary>
        /// InitBackground runs right after InitializeComponent so the hover brushes have their
        /// stops before any history entry is built. The three subscriptions make the message center
        /// call OnMessage for collapse requests, command execution and macro data, and cuiRibbon
        /// exposes this instance through the IRibbonUI interface.
        /// </summary>
        public CuiRibbon()
        {
            InitializeComponent();
            InitBackground();
            cuiRibbon = this;
            ZwRibbonBase.ZwWpfHelp.m_MsgCenter.SubscribeMsg(this, ZwRibbonBase.MsgType.RibbonCollapsed);
            ZwRibbonBase.ZwWpfHelp.m_MsgCenter.SubscribeMsg(this, ZwRibbonBase.MsgType.EXECUTECOMMAND);
            ZwRibbonBase.ZwWpfHelp.m_MsgCenter.SubscribeMsg(this, ZwRibbonBase.MsgType.MenuMacroData);
        }

        /// <summary>
        /// Forwards the call unchanged to the shared message center; PostMessage below does the
        /// same through the center's PostMessage.
        /// </summary>
        public void SendMessage(object sender, object oTarget, ZwRibbonBase.MsgType nId, object wParam, object lParam)
        {
            ZwRibbonBase.ZwWpfHelp.m_MsgCenter.SendMessage(sender, oTarget, nId, wParam, lParam);
        }

        public void PostMessage(object sender, object oTarget, ZwRibbonBase.MsgType nId, object wParam, object lParam)
        {
            ZwRibbonBase.ZwWpfHelp.m_MsgCenter.PostMessage(sender, oTarget, nId, wParam, lParam);
        }

        /// <summary>
        /// Collapses or expands the ribbon and reports the new state, runs a command chosen in the
        /// application menu's search, and hands that search list the ribbon's macros.
        /// </summary>
        public void OnMessage(ZwRibbonBase.MsgType nId, object wParam, object lParam)
        {
            switch (nId)
            {
                case ZwRibbonBase.MsgType.RibbonCollapsed:
                    // Toggles instead of reading wParam, so each RibbonCollapsed message flips the
                    // state, true to false or false to true; the resulting value goes out as the
                    // wParam of RibbonCollapsedState.
                    Ribbon.IsMinimized = !Ribbon.IsMinimized;
                    SendMessage(this, null, ZwRibbonBase.MsgType.RibbonCollapsedState, Ribbon.IsMinimized, null);
                    break;
                case ZwRibbonBase.MsgType.EXECUTECOMMAND:
                    // wParam is taken as the command string; a value that is not a string arrives
                    // at ExecuteCommand as null.
                    wrapperObj.ExecuteCommand(wParam as string, -1);
                    break;
                // The macros are looked up under the key ZwMenuMacros in the second merged
                // resource dictionary, so this depends on that dictionary's position in the XAML;
                // the search list receiving them arrives in wParam.
                case ZwRibbonBase.MsgType.MenuMacroData:
                    (wParam as ZwUCListMenuHelpSearch).Macros = Resources.MergedDictionaries[1]["ZwMenuMacros"] as ZwMenuMacro[];
                    break;
            }
        }
        #endregion

        #region LAYER
        /// <summary>
        /// Attaches fontsize_SelectionChanged when the list opens, so selection changes are
        /// forwarded to FontSizeNet from the first opening on.
        /// </summary>
        private void fontsize_DropDownOpened(object sender, EventArgs e)
        {
            ZwComboBox fontSize = sender as ZwComboBox;
            fontSize.SelectionChanged += fontsize_SelectionChanged;
        }
        
        private void fontsize_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwComboBox fontSize = sender as ZwComboBox;
            // An empty selection counts as size 0. The format keeps up to four decimals and drops
            // trailing zeros: 2.5 gives "2.5", 10.0 gives "10" and 1.23456 gives "1.2346".
            double dTextSize = fontSize.SelectedItem == null ? 0 :Convert.ToDouble(fontSize.SelectedItem);
            string strTextSize = string.Format("{0:0.####}", dTextSize);
            FontSizeNet.SetDisplayTextSize(strTextSize);
        }
        
        /// <summary>
        /// Returns keyboard focus to the drawing view once the list closes.
        /// </summary>
        private void layer_DropDownClosed(object sender, EventArgs e)
        {
            EvnoTec.ZaldeLix.Internal.Utils.SetFocusToDwgView();
        }

        /// <summary>
        /// Rebuilds the list from the layer table each time it opens, and leaves it empty when no
        /// layers come back. Entries are sorted by LayerName with LINQ's default string ordering.
        /// The displayed layer is then selected by name with NeedSetValue lowered, so
        /// layer_SelectionChanged skips SetLayer for this programmatic selection.
        /// </summary>
        private void layer_DropDownOpened(object sender, EventArgs e)
        {
            ZwComboBox4Layer cb = sender as ZwComboBox4Layer;
            cb.Items.Clear();
            List<ZwRibbonBase.LayerInfo> allLayers = LayerNet.GetAllLayersFromDb();
            if (null == allLayers || allLayers.Count <= 0)
            {
                return;
            }
            int nCurLayerIndex;
            ZwRibbonBase.LayerInfo curLayerInfo = LayerNet.GetDisplayLayerInfo();
            var orderList = from s in allLayers orderby s.LayerName select s;
            foreach(ZwRibbonBase.LayerInfo iter in orderList)
            {
                cb.Items.Add(iter);
            }
            if (0 == cb.Items.Count)
            {
                return;
            }
            // A null display layer gives index -1, which leaves nothing selected.
            nCurLayerIndex = ( null == curLayerInfo ) ? -1 : cb.GetItemIndexFromName(curLayerInfo.LayerName);
            LayerNet.NeedSetValue = false;
            cb.SelectedIndex = nCurLayerIndex;
            LayerNet.NeedSetValue = true;
        }

        /// <summary>
        /// Handles a layer state change made from the list. An nIndex of 4 also passes the info to
        /// ModifyLayer, and any nIndex other than -1 replaces the entry that has the same name with
        /// the new LayerInfo object, so that row shows the updated state.
        /// </summary>
        private void layer_LayerStateChangeEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBox4Layer cb = sender as ZwComboBox4Layer;
            if (0 == cb.Items.Count)
            {
                return;
            }
            // Read before the swap because removing the entry can move or clear the selection; it
            // is put back afterwards with NeedSetValue lowered so no layer switch is issued.
            int layerIndex = cb.SelectedIndex;
            ZwRibbonBase.LayerInfo layerStateParam = e.Data as ZwRibbonBase.LayerInfo;
            if (null == layerStateParam)
            {
                return;
            }
            if (4 == layerStateParam.nIndex)
            {
                LayerNet.ModifyLayer(layerStateParam);
            }
            if (-1 != layerStateParam.nIndex)
            {
                int n = cb.GetItemIndexFromName(layerStateParam.LayerName);
                // A name not found in the list (a negative index) ends the handler without
                // touching the list.
                if (n < 0)
                {
                    return;
                }
                cb.Items.RemoveAt(n);
                cb.Items.Insert(n, layerStateParam);
                LayerNet.NeedSetValue = false;
                cb.SelectedIndex = layerIndex;
                LayerNet.NeedSetValue = true;
            }
        }

        /// <summary>
        /// Asks ModifyLayer before the state change and stores its result in LayerStateCanBeChanged
        /// for the combo to consult.
        /// </summary>
        private void layer_PreLayerStateChangeEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBox4Layer cb = sender as ZwComboBox4Layer;
            cb.LayerStateCanBeChanged = LayerNet.ModifyLayer(e.Data as ZwRibbonBase.LayerInfo);
        }

        /// <summary>
        /// Applies a user's pick through LayerNet.SetLayer; programmatic selections made with
        /// NeedSetValue lowered return early.
        /// </summary>
        private void layer_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwComboBox4Layer cb = sender as ZwComboBox4Layer;
            if (null == cb.SelectedItem) 
            {
                return;
            }
            ZwRibbonBase.LayerInfo iInfo = cb.SelectedItem as ZwRibbonBase.LayerInfo;
            if ((null == iInfo) || (false == LayerNet.NeedSetValue))
            {
                return;
            }
            bool bSuccess = false;

            // While a state toggle is in progress (LayerStateBeChanging), SetLayer is not called,
            // so bSuccess stays false and control falls into the reset branch below.
            if (cb.LayerStateBeChanging == false)
            {
                bSuccess = LayerNet.SetLayer(iInfo);
            }

            // On failure, or during a state toggle, the list shrinks to the single layer the
            // application reports as displayed. That layer is selected at index 0, or -1 if there
            // is none, with NeedSetValue lowered so the reset does not call SetLayer again.
            if (false == bSuccess)
            {
                LayerNet.NeedSetValue = false;
                ZwRibbonBase.LayerInfo curLayerInfo = LayerNet.GetDisplayLayerInfo();
                cb.Items.Clear();
                // Items.Add returns the new entry's index, which is 0 here because the list was
                // just cleared.
                int ncurLayerIndex = (null == curLayerInfo) ? -1 : cb.Items.Add(curLayerInfo);
                cb.SelectedIndex = ncurLayerIndex;
                LayerNet.NeedSetValue = true;
            }
        }

        /// <summary>
        /// Keeps the closed combo showing only the displayed layer when application messages
        /// arrive; the full list is loaded again by layer_DropDownOpened at the next opening.
        /// </summary>
        private void layer_MessageProcudureEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBox4Layer cb = sender as ZwComboBox4Layer;

            ZwRibbonBase.ZwWpfMessage msg = (ZwRibbonBase.ZwWpfMessage)e.Data;
            switch (msg.type)
            {
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_ADD_LAYER_MSG:
                    {
                        cb.Items.Clear();
                        ZwRibbonBase.LayerInfo curLayerInfo = LayerNet.GetDisplayLayerInfo();
                        if ( null != curLayerInfo)
                        {
                            cb.Items.Add(curLayerInfo);
                        }
                        int ncurLayerIndex = (null == curLayerInfo) ? -1 : cb.Items.IndexOf(curLayerInfo);

                        LayerNet.NeedSetValue = false;
                        cb.SelectedIndex = ncurLayerIndex;
                        LayerNet.NeedSetValue = true;

                        // Set only for the add-layer message, marking LayerNet's content as
                        // needing a refresh.
                        LayerNet.NeedUpdateContent = true;
                    }
                    break;
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_LAYER_VALUE_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_LAYER_BY_BLOCK_INFO_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_LAYER_BY_LAYER_INFO_MSG:
                    {
                        // These value messages are ignored while the list is open, so the full
                        // list the user is browsing is not replaced by a single entry.
                        if (cb.IsDropDownOpen)
                        {
                            return;
                        }
                        ZwRibbonBase.LayerInfo curLayerInfo = LayerNet.GetDisplayLayerInfo();
                        cb.Items.Clear();
                        int ncurLayerIndex = ( null == curLayerInfo ) ? -1 : cb.Items.Add(curLayerInfo);
                        LayerNet.NeedSetValue = false;
                        cb.SelectedIndex = ncurLayerIndex;
                        LayerNet.NeedSetValue = true;
                    }
                    break;
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_FEE_CHANGED:
                    {
                        // Switches the combo according to the document's tile mode.
                        cb.Switch(ZwRibbonSupport.ZwDocNet.GetTileMode());
                    }
                    break;
                // These messages are received but cause no change to the list.
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_LAYOUT_CHANGED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_DOCLOCK_CHANGED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_DOCCHANGED_CHANGED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_LAYERLCOK_CHANGED:
                    break;
            }
        }

        #endregion

        #region RedoUndo
        /// <summary>
        /// Issues a single-step redo command; Handled stops the click from routing further up the
        /// element tree.
        /// </summary>
        private void Redo_Click(object sender, RoutedEventArgs e)
        {
            wrapperObj.ExecuteCommand("^C^C_.mredo 1", -1);
            e.Handled = true;
        }
        
        private void Undo_Click(object sender, RoutedEventArgs e)
        {
            wrapperObj.ExecuteCommand("^C^C_.undo 1", -1);
            e.Handled = true;
        }

        /// <summary>
        /// Mirrors the undo quick-access button's enabled state into RedoUndoNet whenever it
        /// changes; nothing is sent while m_qtUndo is still null.
        /// </summary>
        private void m_qtUndo_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (null != m_qtUndo)
            {
                RedoUndoNet.SetUndoEnabled(m_qtUndo.IsEnabled);
            }
        }

        private void m_qtRedo_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (null != m_qtRedo)
            {
                RedoUndoNet.SetRedoEnabled(m_qtRedo.IsEnabled);
            }
        }

        /// <summary>
        /// Runs when an undo history entry is clicked. Tag holds the entry's zero-based position
        /// set by Add2Undo; one is added, the sum is written back to Tag and used as the step
        /// count. The first entry (Tag 0) therefore sends a count of 1, and the third (Tag 2) a
        /// count of 3.
        /// </summary>
        private void ID_QTUndo_Click(object sender,RoutedEventArgs e)
        {
            EvnoTec.Controls.ZwRibbon.RibbonMenuItem item = sender as EvnoTec.Controls.ZwRibbon.RibbonMenuItem;
            if(null != item)
            {
                int count = (int)item.Tag;
                item.Tag = count + 1;
                wrapperObj.ExecuteCommand("^C^C_.undo " + item.Tag.ToString(), -1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Redo counterpart of ID_QTUndo_Click with the same Tag arithmetic: an entry whose Tag is
        /// 4 sends a redo count of 5.
        /// </summary>
        private void ID_QTRedo_Click(object sender,RoutedEventArgs e)
        {
            EvnoTec.Controls.ZwRibbon.RibbonMenuItem item = sender as EvnoTec.Controls.ZwRibbon.RibbonMenuItem;
            if ( null != item )
            {
                int count = (int)item.Tag;
                item.Tag = count + 1;
                wrapperObj.ExecuteCommand("^C^C_.mredo " + item.Tag.ToString(), -1);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds the undo drop-down from RedoUndoNet's history each time it opens. The loop
        /// index becomes each entry's Tag, and both the click step count and the hover highlighting
        /// depend on it, so list order must match history order.
        /// </summary>
        private void ID_QTUndo_DropDownOpened(object sender, EventArgs e)
        {
            EvnoTec.Controls.ZwRibbon.RibbonSplitButton undosb = sender as EvnoTec.Controls.ZwRibbon.RibbonSplitButton;
            undosb.Items.Clear();

            List<EvnoTec.ZaldeLix.ApplicationServices.MgdUndoCommandInfo> history = RedoUndoNet.GetUndoHistory();
            for (int i = 0; i < history.Count; ++i)
            {
                // Each history record is wrapped in a CommandInfo carrying its global name, local
                // name and snapshot id; the snapshot id decides whether a tooltip image is wired.
                ZwRibbonBase.CommandInfo command = new ZwRibbonBase.CommandInfo(history[i].globalName,history[i].localName,history[i].snapshotId);
                Add2Undo(command, undosb,i);
            }
        }

        private void ID_QTUndo_DropDownClosed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same rebuild for the redo list, using GetRedoHistory and Add2Redo.
        /// </summary>
        private void ID_QTRedo_DropDownOpened(object sender, EventArgs e)
        {
            EvnoTec.Controls.ZwRibbon.RibbonSplitButton redosb = sender as EvnoTec.Controls.ZwRibbon.RibbonSplitButton;
            redosb.Items.Clear();

            List<EvnoTec.ZaldeLix.ApplicationServices.MgdUndoCommandInfo> history = RedoUndoNet.GetRedoHistory();
            for (int i = 0; i < history.Count; ++i)
            {
                ZwRibbonBase.CommandInfo command = new ZwRibbonBase.CommandInfo(history[i].globalName,history[i].localName,history[i].snapshotId);
                Add2Redo(command, redosb,i);
            }
        }

        private void ID_QTRedo_DropDownClosed(object sender, EventArgs e)
        {
        }
         
        /// <summary>
        /// Looks up the template's PART_Popup after load and caps its height at 200
        /// device-independent units; if the template has no such part, the height is left as it is.
        /// </summary>
        private void RedoUndo_Loaded(object sender, RoutedEventArgs e)
        {
            EvnoTec.Controls.ZwRibbon.RibbonSplitButton sb = sender as EvnoTec.Controls.ZwRibbon.RibbonSplitButton; 
            System.Windows.Controls.Primitives.Popup popup = sb.Template.FindName("PART_Popup", sb) as System.Windows.Controls.Primitives.Popup;
            if (popup != null)
            {
                popup.MaxHeight = 200;
            }
        }

        /// <summary>
        /// Builds one redo history entry. Its style is looked up under RibbonMenuItem4RedoUndo in
        /// the second merged dictionary, so that dictionary's order matters. The CommandInfo
        /// becomes the Header, which the tooltip handler reads back, and redoIndex becomes the Tag
        /// used for click counts and hover ranges.
        /// </summary>
        private void Add2Redo(ZwRibbonBase.CommandInfo cmd, object sender,int redoIndex)
        {
            EvnoTec.Controls.ZwRibbon.RibbonMenuItem item = new EvnoTec.Controls.ZwRibbon.RibbonMenuItem();
            object style = this.Resources.MergedDictionaries[1]["RibbonMenuItem4RedoUndo"];
            item.OverridesDefaultStyle = true;
            item.Style = style as System.Windows.Style;
            item.MouseEnter += item_MouseEnter;
            item.Click += ID_QTRedo_Click;
            item.Header = cmd;
            item.Tag = redoIndex;
            item.Margin = new Thickness(1);
            // A snapshot tooltip is wired only when the command's snapshot id is not -1 and
            // snapshots are switched on. The empty BitmapImage marks the entry for
            // OnUndoItemTooltipOpening, which fills it on the first hover.
            if (-1 != cmd.iSnapshotId && EvnoTec.ZaldeLix.ApplicationServices.Utilities.IsUndoSnapshotOn())
            {
                item.ToolTipImageSource = new BitmapImage();
                item.ToolTipOpening += OnUndoItemTooltipOpening;
            }
            (sender as EvnoTec.Controls.ZwRibbon.RibbonSplitButton).Items.Add(item);
        }

        /// <summary>
        /// Undo counterpart of Add2Redo; the entries it builds differ mainly in routing clicks to
        /// ID_QTUndo_Click.
        /// </summary>
        private void Add2Undo(ZwRibbonBase.CommandInfo cmd, object sender, int undoIndex)
        {
            EvnoTec.Controls.ZwRibbon.RibbonMenuItem item = new EvnoTec.Controls.ZwRibbon.RibbonMenuItem();
            object style = this.Resources.MergedDictionaries[1]["RibbonMenuItem4RedoUndo"];
            item.OverridesDefaultStyle = true;
            item.Style = style as System.Windows.Style;
            item.MouseEnter += item_MouseEnter;
            item.Click += ID_QTUndo_Click;
            item.Header = cmd;
            item.Tag = undoIndex;
            if (-1 != cmd.iSnapshotId && EvnoTec.ZaldeLix.ApplicationServices.Utilities.IsUndoSnapshotOn())
            {
                item.ToolTipImageSource = new BitmapImage();
                item.ToolTipOpening += OnUndoItemTooltipOpening;
            }
            item.Margin = new Thickness(1);
            (sender as EvnoTec.Controls.ZwRibbon.RibbonSplitButton).Items.Add(item);
        }

        /// <summary>
        /// Renders the snapshot image the first time the tooltip opens. Once an image with a
        /// StreamSource is in place, later openings return at the first check and reuse it.
        /// </summary>
        private void OnUndoItemTooltipOpening(object obj, System.Windows.Controls.ToolTipEventArgs args)
        {
            EvnoTec.Controls.ZwRibbon.RibbonMenuItem undoItem = obj as EvnoTec.Controls.ZwRibbon.RibbonMenuItem;
            ZwRibbonBase.CommandInfo cmdInfo = undoItem.Header as ZwRibbonBase.CommandInfo;
            if (null != undoItem.ToolTipImageSource
                && typeof(System.Windows.Media.Imaging.BitmapImage) == undoItem.ToolTipImageSource.GetType()
                && null != (undoItem.ToolTipImageSource as System.Windows.Media.Imaging.BitmapImage).StreamSource)
            {
                return;
            }    
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            // Requests a 480 by 300 bitmap handle for the command's snapshot. A zero handle leaves
            // the empty placeholder in place, so the next opening tries again.
            IntPtr hBmp = EvnoTec.ZaldeLix.ApplicationServices.Utilities.CreateUndoCommandSnapshot(cmdInfo.iSnapshotId, 480, 300);
            if (IntPtr.Zero == hBmp)
            {
                return;
            }

            // Copies the native bitmap into a managed Bitmap and saves it as BMP into a memory
            // stream for WPF to decode; the managed copy is disposed as soon as it has been saved.
            System.Drawing.Bitmap bmp = System.Drawing.Image.FromHbitmap(hBmp);
            System.IO.Stream ms = new System.IO.MemoryStream();
            bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
            bmp.Dispose();
            image.BeginInit();
            // Rewinds the stream before handing it over, because otherwise decoding would start at
            // the end of the data just written.
            ms.Position = 0;
            image.StreamSource = ms;
            image.EndInit();
            undoItem.ToolTipImageSource = image;
            // FromHbitmap has already copied the pixels, so the native handle is released here.
            EvnoTec.ZaldeLix.ApplicationServices.Utilities.ReleaseUndoCommandSnapshot(hBmp);
        }

        /// <summary>
        /// When the hovered entry is highlighted, marks the range an undo or redo would cover.
        /// Every sibling whose Tag is below the hovered entry's Tag gets the gradient, and all
        /// others, the hovered entry included, are set to white. Hovering the entry with Tag 3
        /// paints the entries tagged 0, 1 and 2.
        /// </summary>
        private void item_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            int itemCount = Convert.ToInt32((sender as EvnoTec.Controls.ZwRibbon.RibbonMenuItem).Tag);
            if ((sender as EvnoTec.Controls.ZwRibbon.RibbonMenuItem).IsHighlighted)
            {
                foreach (EvnoTec.Controls.ZwRibbon.RibbonMenuItem i in ((sender as EvnoTec.Controls.ZwRibbon.RibbonMenuItem).Parent as EvnoTec.Controls.ZwRibbon.RibbonSplitButton).Items)
                {
                    if (Convert.ToInt32(i.Tag) < itemCount)
                    {
                        i.BorderBrush = m_ItemMouseOverBorder;
                        i.Background = m_ItemMouseOverBrush;
                    }
                    else
                    {  
                        i.BorderBrush = new SolidColorBrush(System.Windows.Media.Colors.White);
                        i.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                }
            }
        }

        /// <summary>
        /// Both brushes run top to bottom, from (0,0) to (0,1). The background has two stops at
        /// offset 0.1, which gives a hard colour edge near the top instead of a smooth blend. The
        /// border brush keeps its default stop collection and only has stops appended to it.
        /// </summary>
        private void InitBackground()
        {
            m_ItemMouseOverBrush.StartPoint = new System.Windows.Point(0, 0);
            m_ItemMouseOverBrush.EndPoint = new System.Windows.Point(0, 1);
            m_ItemMouseOverBrush.GradientStops = new GradientStopCollection();
            m_ItemMouseOverBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(242, 246, 250), 0.05));
            m_ItemMouseOverBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(217, 227, 242), 0.1));
            m_ItemMouseOverBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(204, 218, 237), 0.1));
            m_ItemMouseOverBrush.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(225, 234, 244), 1));

            m_ItemMouseOverBorder.StartPoint = new System.Windows.Point(0, 0);
            m_ItemMouseOverBorder.EndPoint = new System.Windows.Point(0, 1);
            m_ItemMouseOverBorder.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(153, 177, 208), 0));
            m_ItemMouseOverBorder.GradientStops.Add(new GradientStop(System.Windows.Media.Color.FromRgb(111, 141, 181), 1));
        }
        #endregion

        #region TableStyleCombo
        /// <summary>
        /// Keeps the closed table style combo at one entry, the current style name, when styles are
        /// added, changed or demand-loaded. CanSendMsg is lowered during the rebuild so
        /// tableStyle_SelectionChanged does not send the programmatic selection back.
        /// IsAllTableStyle sets whether the combo is enabled, and Handle marks the message as
        /// consumed.
        /// </summary>
        private void tableStyle_MessageProcudureEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;
            ZwRibbonBase.ZwWpfMessage msg = (ZwRibbonBase.ZwWpfMessage)e.Data;
            switch (msg.type)
            {
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_ADD_TABLESTYLE_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_CHANGED_TABLESTYLE_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_TABLESTYLE_DEMANDLOAD_MSG:
                    {
                        cb.CanSendMsg = false;
                        cb.Items.Clear();
                        string curTableStyleName = tblStyleNet.GetCurTableStyleName();
                        // Add returns 0 on the freshly cleared list; an empty or null name leaves
                        // nothing selected.
                        int nIndex = string.IsNullOrEmpty(curTableStyleName) ? -1 : cb.Items.Add(curTableStyleName);
                        cb.SelectedIndex = nIndex;
                        cb.IsEnabled = tblStyleNet.IsAllTableStyle();
                        e.Handle = true;
                        cb.CanSendMsg = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Selections are sent on, by name, to SetCurTableStyleId only while the list is open and
        /// CanSendMsg is set, so clearing and refilling the closed combo does not reach the
        /// application.
        /// </summary>
        private void tableStyle_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;

            if (cb.IsDropDownOpen)
            {
                if (cb.CanSendMsg)
                { 
                    string strTableStyle = cb.SelectedItem as string;
                    tblStyleNet.SetCurTableStyleId(strTableStyle);
                }
            }
        }

        /// <summary>
        /// Fills the open list with every table style name in sorted order, then selects the
        /// current one. The loop is an insertion sort by string.CompareTo. Each name goes in after
        /// the first entry it is greater than whose successor it is less than; it is appended if it
        /// is greater than the last entry, and put at the front if it is not greater than the
        /// first.
        /// </summary>
        private void tableStyle_DropDownOpened(object sender, EventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;
            cb.CanSendMsg = false;
            cb.Items.Clear();
            Dictionary<object, string> tblStyleList = tblStyleNet.GetAllTableStyle();

            if (null == tblStyleList || tblStyleList.Count <= 0)
            {
                return;
            }

            foreach (KeyValuePair<object, string> tblStyleItem in tblStyleList)
            {
                if (cb.Items.IsEmpty)
                {
                    cb.Items.Add(tblStyleItem.Value);
                }
                else
                {
                    for (int i = 0; i < cb.Items.Count; 
                    i++)
                    {
                        // With the list ["A","C"], "B" is greater than "A" and less than "C", so
                        // it is inserted at 1. "D" is greater than "A" but not less than "C", so
                        // the scan continues and appends it after "C". With ["B","C"], "A" is not
                        // greater than "B" at i 0, so it goes to the front.
                        if (tblStyleItem.Value.ToString().CompareTo(cb.Items.GetItemAt(i).ToString()) > 0)
                        {
                            if (i == cb.Items.Count-1)
                            {
                                cb.Items.Add(tblStyleItem.Value);
                                break;
                            }
                            else if (tblStyleItem.Value.ToString().CompareTo(cb.Items.GetItemAt(i + 1).ToString()) < 0)
                            {
                                cb.Items.Insert(i+1, (tblStyleItem.Value));
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            if (0 == i)
                            {
                                cb.Items.Insert(0, (tblStyleItem.Value));
                                break;
                            }
                        }
                    }
                }
            }

            if (0 == cb.Items.Count)
            {
                return;
            }
            // The current name is looked up against the freshly fetched dictionary, and assigning
            // SelectedItem selects the list entry equal to that name.
            string curTblStyle = tblStyleNet.GetCurTableStyleName(tblStyleList);
            if (string.IsNullOrEmpty(curTblStyle))
            {
                cb.SelectedIndex = -1;
            }
            else
            {
                cb.SelectedItem = curTblStyle;
            }
            cb.CanSendMsg = true;
        }

        /// <summary>
        /// Returns focus to the drawing view and shrinks the list to the chosen name alone, with
        /// CanSendMsg lowered so the rebuild is not reported as a new choice.
        /// </summary>
        private void tableStyle_DropDownClosed(object sender,EventArgs e)
        {
            EvnoTec.ZaldeLix.Internal.Utils.SetFocusToDwgView();
            ZwComboBox cb = sender as ZwComboBox;
            cb.CanSendMsg = false;
            string curTableStyle = cb.SelectedItem as string;
            cb.Items.Clear();
            int nCurTableStyleIndex = string.IsNullOrEmpty(curTableStyle) ? -1 : cb.Items.Add(curTableStyle);
            cb.SelectedIndex = nCurTableStyleIndex;
            cb.CanSendMsg = true;
        }
        #endregion

        #region MLeaderStyleCombo
        /// <summary>
        /// Same single-entry refresh as the table style handler, driven by MLStyleNet for add,
        /// change and demand-load messages.
        /// </summary>
        private void mlStyleCom_MessageProcudureEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;

            ZwRibbonBase.ZwWpfMessage msg = (ZwRibbonBase.ZwWpfMessage)e.Data;
            switch (msg.type)
            {
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_ADD_MLEADERSTYLE_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_CHANGED_MLEADERSTYLE_MSG:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_MLEADERSTYLE_DEMANDLOAD_MSG:
                    {
                        cb.CanSendMsg = false;
                        cb.Items.Clear();
                        string curMlStyleName = MLStyleNet.GetCurMLeaderStyleName();
                        int nIndex = string.IsNullOrEmpty(curMlStyleName) ? -1 : cb.Items.Add(curMlStyleName);
                        cb.SelectedIndex = nIndex;
                        cb.IsEnabled = MLStyleNet.IsAllMLeaderStyle();
                        cb.CanSendMsg = true;
                        e.Handle = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends a selection on, by name, to SetCurMLeaderStyleId only when it is made in the open
        /// list while CanSendMsg is set.
        /// </summary>
        private void mlStyleCom_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;

            if (cb.IsDropDownOpen)
            {
                if (cb.CanSendMsg)
                {
                    string strMLStyle = cb.SelectedItem as string;
                    MLStyleNet.SetCurMLeaderStyleId(strMLStyle);
                }
            }
        }

        /// <summary>
        /// Rebuilds the open list with every MLeader style name using the same insertion sort as
        /// tableStyle_DropDownOpened, then selects the current style found in the fetched
        /// dictionary.
        /// </summary>
        private void mlStyleCom_DropDownOpened(object sender, EventArgs e)
        {
            ZwComboBox cb = sender as ZwComboBox;
            cb.CanSendMsg = false;
            cb.Items.Clear();
            Dictionary<object, string> mlStyleList = MLStyleNet.GetAllMleaderStyle();
             

            if (null == mlStyleList || mlStyleList.Count <= 0)
            {
                return;
            }

            foreach (KeyValuePair<object,string> mlStyleItem in mlStyleList)
            {
                if (cb.Items.IsEmpty)
                {
                    cb.Items.Add(mlStyleItem.Value);
                }
                else
                {
                    for (int i = 0; i < cb.Items.Count;
                    i++)
                    {
                        if (mlStyleItem.Value.ToString().CompareTo(cb.Items.GetItemAt(i).ToString()) > 0)
                        {
                            if (i == cb.Items.Count - 1)
                            {
                                cb.Items.Add(mlStyleItem.Value);
                                break;
                            }
                            else if (mlStyleItem.Value.ToString().CompareTo(cb.Items.GetItemAt(i + 1).ToString()) < 0)
                            {
                                cb.Items.Insert(i + 1, (mlStyleItem.Value));
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            if (0 == i)
                            {
                                cb.Items.Insert(0, (mlStyleItem.Value));
                                break;
                            }

                        }
                    }
                }
            }

            if (0 == cb.Items.Count)
            {
                return;
            }
            string curMLeaderStyle = MLStyleNet.GetCurMLeaderStyleName(mlStyleList);
            if (string.IsNullOrEmpty(curMLeaderStyle))
            {
                cb.SelectedIndex = -1;
            }
            else
            {
                cb.SelectedItem = curMLeaderStyle;
            }

            cb.CanSendMsg = true;
        }

        /// <summary>
        /// Gives focus back to the drawing view and shrinks the list to the selected name, as the
        /// table style combo does.
        /// </summary>
        private void mlStyleCom_DropDownClosed(object sender, EventArgs e)
        {
            EvnoTec.ZaldeLix.Internal.Utils.SetFocusToDwgView();
            ZwComboBox cb = sender as ZwComboBox;
            cb.CanSendMsg = false;
            string curMlStyle = cb.SelectedItem as string;
            cb.Items.Clear();
            int nCurMlStyleIndex = string.IsNullOrEmpty(curMlStyle) ? -1 : cb.Items.Add(curMlStyle);
            cb.SelectedIndex = nCurMlStyleIndex;
            cb.CanSendMsg = true;
        }
        #endregion

        #region VisualStyle
        /// <summary>
        /// Unlike the other combos, this one is filled once on ZW_CUI_MGD_INIT with every visual
        /// style in the order the helper returns them. Later visual style messages only move the
        /// selection.
        /// </summary>
        private void visualStyle_MessageProcudureEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwCmb4VisualStyle cb = sender as ZwCmb4VisualStyle;

            ZwRibbonBase.ZwWpfMessage msg = (ZwRibbonBase.ZwWpfMessage)e.Data;
            switch (msg.type)
            {
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_INIT:
                    {
                        cb.Items.Clear();
                        List<ZwRibbonBase.ZwShadeModeComboInfo> allVisualStyle = VisStyleNet.GetAllVisualStyle();
                        if (null == allVisualStyle || allVisualStyle.Count <= 0)
                        {
                            return;
                        }
                        int nDisVsIndex ;
                        // GetDisplayShModeInfo gives the list position to select. NeedSetCurVs is
                        // lowered around the assignment so visualStyle_SelectionChanged does not
                        // run that style's command.
                        nDisVsIndex = VisStyleNet.GetDisplayShModeInfo();
                        foreach (ZwRibbonBase.ZwShadeModeComboInfo iter in allVisualStyle)
                        {
                            cb.Items.Add(iter);
                        }
                        VisStyleNet.NeedSetCurVs = false;
                        cb.SelectedIndex = nDisVsIndex;
                        VisStyleNet.NeedSetCurVs = true;
                        e.Handle = true;
                    }
                    break;
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_VISUALSTYLE_MSG:
                    {
                        // Until INIT has filled the list there is nothing to select, so the
                        // message is ignored.
                        if (0 == cb.Items.Count)
                        {
                            return;
                        }
                        int nDisVsIndex = VisStyleNet.GetDisplayShModeInfo();
                        VisStyleNet.NeedSetCurVs = false;
                        cb.SelectedIndex = nDisVsIndex;
                        VisStyleNet.NeedSetCurVs = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// A user pick runs the entry's ShadeModeCommand string. There is no IsDropDownOpen check
        /// here, so NeedSetCurVs alone separates user picks from programmatic ones.
        /// </summary>
        private void visualStyle_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwCmb4VisualStyle cb = sender as ZwCmb4VisualStyle;
            ZwRibbonBase.ZwShadeModeComboInfo selectedItem = cb.SelectedItem as ZwRibbonBase.ZwShadeModeComboInfo;
            if (null != selectedItem)
            {
                if (true == VisStyleNet.NeedSetCurVs)
                {
                    wrapperObj.ExecuteCommand(selectedItem.ShadeModeCommand, -1);
                }
            }
        }
        private void visualStyle_DropDownClosed(object sender, EventArgs e)
        {
            EvnoTec.ZaldeLix.Internal.Utils.SetFocusToDwgView();
        }
        #endregion

        #region UCSCombox
        /// <summary>
        /// Shrinks the closed combo to the current UCS whenever the UCS changes or one is added; a
        /// null current UCS leaves it empty with nothing selected.
        /// </summary>
        private void UCScombo_MessageProcudureEvent(object sender, ZwRibbonBase.ZwWpfEventArgs e)
        {
            ZwComboBoxIcon cb = sender as ZwComboBoxIcon;

            ZwRibbonBase.ZwWpfMessage msg = (ZwRibbonBase.ZwWpfMessage)e.Data;
            switch (msg.type)
            {
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_UCS_CHANGED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_UCS_NEW_ADDED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_UCS_NAMED_ADDED:
                case ZwRibbonBase.MsgType.ZW_CUI_MGD_UCS_UNNAME_ADDED:
                    {
                        cb.Items.Clear();
                        ZwRibbonBase.UCSInfo curUCS = UcsNet.GetCurUCS();
                        int nIndex = (null == curUCS) ? -1 : cb.Items.Add(curUCS);
                        cb.SelectedIndex = nIndex;
                        e.Handle = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Focus goes back to the drawing view, and the list shrinks to the entry that was selected
        /// when it closed.
        /// </summary>
        private void UCScombo_DropDownClosed(object sender, EventArgs e)
        {
            EvnoTec.ZaldeLix.Internal.Utils.SetFocusToDwgView();
            ZwComboBoxIcon cb = sender as ZwComboBoxIcon;
            ZwRibbonBase.UCSInfo preInfo = cb.SelectedItem as ZwRibbonBase.UCSInfo;
            cb.Items.Clear();
            int nIndex = (null == preInfo) ? -1 : cb.Items.Add(preInfo);
            cb.SelectedIndex = nIndex;
        }
        /// <summary>
        /// Fills the open list from GetAllUCS and adjusts two entries taken from UcsNet.defaultList
        /// at positions 7 and 9, according to UnNamedUCSInfo() and PreviousUcsInfo(). Each entry is
        /// added when its check is true and it is missing, and removed when its check is false and
        /// it is present.
        /// </summary>
        private void UCScombo_DropDownOpened(object sender, EventArgs e)
        {
            ZwComboBoxIcon cb = sender as ZwComboBoxIcon;
            cb.Items.Clear();
            List<ZwRibbonBase.UCSInfo> ucsInfos = UcsNet.GetAllUCS();
            if (null == ucsInfos || ucsInfos.Count <= 0)
            {
                return;
            }
            ZwRibbonBase.UCSInfo unNamedUcsInfo = UcsNet.defaultList[7]; 
            ZwRibbonBase.UCSInfo previousUcsInfo = UcsNet.defaultList[9]; 
            if (UcsNet.UnNamedUCSInfo() && !ucsInfos.Contains(unNamedUcsInfo))
            {
                ucsInfos.Insert(0, unNamedUcsInfo);
            }
            if (!UcsNet.UnNamedUCSInfo() && ucsInfos.Contains(unNamedUcsInfo))
            {
                ucsInfos.Remove(unNamedUcsInfo);
            }
            // For a fetched list [World, Top] with both checks true, unNamedUcsInfo goes in at 0,
            // giving [unNamedUcsInfo, World, Top], and previousUcsInfo then goes in at 2, giving
            // [unNamedUcsInfo, World, previousUcsInfo, Top]. Without unNamedUcsInfo it would go in
            // at 1.
            if (UcsNet.PreviousUcsInfo() && !ucsInfos.Contains(previousUcsInfo))
            { 
                if (!ucsInfos.Contains(unNamedUcsInfo))
                {
                    ucsInfos.Insert(1, previousUcsInfo);
                }
                else
                {
                    ucsInfos.Insert(2, previousUcsInfo);
                }
            }
            if (!UcsNet.PreviousUcsInfo() && ucsInfos.Contains(previousUcsInfo))
            {
                ucsInfos.Remove(previousUcsInfo);
            }
            ZwRibbonBase.UCSInfo curUcs = UcsNet.GetCurUCS(); 
            int nCurUcsIndex = -1;
            foreach (ZwRibbonBase.UCSInfo i in ucsInfos)
            {
                int nIndex = cb.Items.Add(i);
                // The current UCS is matched by name ignoring case, and the first match wins.
                if (-1 == nCurUcsIndex && null != curUcs && 0 == string.Compare(curUcs.szUcsName, i.szUcsName, true))
                {
                    nCurUcsIndex = nIndex;
                }
            }
            // CanSendMsg is saved and restored rather than forced on, so selecting the current UCS
            // is not sent back and the combo keeps whatever state it had before.
            bool bCanSend = cb.CanSendMsg;
            cb.CanSendMsg = false;
            cb.SelectedIndex = nCurUcsIndex;
            cb.CanSendMsg = bCanSend;
        }

        /// <summary>
        /// Acts only on selections made in the open list while CanSendMsg is set. The entry whose
        /// name equals that of defaultList[9] runs a UCS command string instead of SetCurUCS; any
        /// other entry is applied by its flag and name.
        /// </summary>
        private void UCScombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ZwComboBoxIcon cb = sender as ZwComboBoxIcon;
            ZwRibbonBase.UCSInfo selectedItem = cb.SelectedItem as ZwRibbonBase.UCSInfo;
            if (cb.IsDropDownOpen && cb.CanSendMsg && null != selectedItem)
            {
                if (selectedItem.szUcsName == UcsNet.defaultList[9].szUcsName)
                {
                    wrapperObj.ExecuteCommand("^C^C_UCS _P", -1);
                    return;
                }
                UcsNet.SetCurUCS(selectedItem.ucsFlag, selectedItem.szUcsName);
            }
        }
        #endregion
    }
}
