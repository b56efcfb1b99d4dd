/*
 * Ribbon combo boxes wired into the shared message center, plus a layer combo whose row buttons
 * turn clicks into layer state changes. Each ZwComboBox subscribes itself to every message type
 * when built and raises each message again as an event that carries only its type. The layer combo
 * catches button clicks bubbling up from its rows and clones the clicked row. It then flips the
 * state the button's Tag names and raises a pre-change event, where handlers can veto, before the
 * change event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ZwRibbonBase;
using WF = System.Windows.Forms;

namespace ZwRibbonControls
{
    /// <summary>
    /// Takes every message of the message center and hands it on as MessageProcudureEvent.
    /// </summary>
    public class ZwComboBox : ComboBox, IZwWpfMsg
    {
        public bool CanSendMsg { get; set; } = true;
        public event EventHandler<ZwWpfEventArgs> MessageProcudureEvent;

        public ZwComboBox()
        {
            // Because it subscribes to all MsgType values, every instance receives every broadcast
            // message, so handlers have to filter on the type.
            foreach (MsgType nId in Enum.GetValues(typeof(MsgType)))
            {
                ZwWpfHelp.m_MsgCenter.SubscribeMsg(this, nId);
            }
        }

        public void SendMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            // Forwards to the shared center, so an untargeted message sent by one combo reaches
            // every subscriber of its type, this combo included.
            ZwWpfHelp.m_MsgCenter.SendMessage(sender, oTarget, nId, wParam, lParam);
        }

        public void PostMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam)
        {
            ZwWpfHelp.m_MsgCenter.PostMessage(sender, oTarget, nId, wParam, lParam);
        }

        public void OnMessage(MsgType nId, object wParam, object lParam)
        {
            // Only the message type goes out; wParam and lParam are not passed to event handlers.
            ZwWpfMessage msg = new ZwWpfMessage();
            msg.type = nId;
            MessageProcudureEvent?.Invoke(this, new ZwWpfEventArgs { Data = msg });
        }
    }

    public class ZwCmb4VisualStyle : ZwComboBox
    {
    }

    public class ZwComboBoxIcon : ZwComboBox
    {
    }

    /// <summary>
    /// Each layer row holds buttons whose Tag is the state they change: 0 on, 1 freeze, 2 freeze in
    /// the current viewport, 3 lock, 4 colour.
    /// </summary>
    public class ZwComboBox4Layer : ZwComboBox
    {
        /// <summary>
        /// Registered without metadata, so the property defaults to false until Switch is called.
        /// </summary>
        public static readonly DependencyProperty IsPaperSpaceProperty =
            DependencyProperty.Register("IsPaperSpace", typeof(bool), typeof(ZwComboBox4Layer));

        public bool IsPaperSpace
        {
            get { return (bool)GetValue(IsPaperSpaceProperty); }
            set { SetValue(IsPaperSpaceProperty, value); }
        }
        /// <summary>
        /// Reset to true before each pre-change event. A PreLayerStateChangeEvent handler sets it
        /// false to cancel the change.
        /// </summary>
        public bool LayerStateCanBeChanged { get; set; }
        /// <summary>
        /// True only while a click's pre-change and change events are being raised, so handlers can
        /// tell a click-driven change from other updates.
        /// </summary>
        public bool LayerStateBeChanging { get; private set; }
        public event EventHandler<ZwWpfEventArgs> PreLayerStateChangeEvent;
        public event EventHandler<ZwWpfEventArgs> LayerStateChangeEvent;

        public ZwComboBox4Layer()
        {
            // Handling the bubbling ButtonBase.ClickEvent catches clicks from any button inside
            // the rows, so no button has to be wired one by one.
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(LayerState_Click));
        }

        /// <summary>
        /// Tile mode 0 is paper space, where a layer can also be frozen in the current viewport.
        /// </summary>
        public void Switch(int tileMode)
        {
            // For example, Switch(0) sets IsPaperSpace true, and any other value, 1 included, sets
            // it false.
            IsPaperSpace = (0 == tileMode);
        }

        public int GetItemIndexFromName(string szName)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                LayerInfo info = Items[i] as LayerInfo;
                // The compare ignores case, so "Walls" finds "WALLS". The first match wins, and an
                // empty list or no match gives -1.
                if (null != info && 0 == string.Compare(info.LayerName, szName, true))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// A state change goes to PreLayerStateChangeEvent first, and on to LayerStateChangeEvent
        /// only if the pre-change handler left LayerStateCanBeChanged true. A colour change has
        /// no pre-change step.
        /// </summary>
        private void LayerState_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement btn = e.OriginalSource as FrameworkElement;
            LayerInfo row = null == btn ? null : btn.DataContext as LayerInfo;
            // A click from an element with no LayerInfo data context or no Tag keeps bubbling,
            // unhandled.
            if (null == row || null == btn.Tag)
            {
                return;
            }
            e.Handled = true;
            // The shown row is left as it is. Handlers receive the changed clone and decide
            // whether to apply it.
            LayerInfo newState = row.Clone();
            // Convert.ToInt32 accepts the Tag as an int or as a numeric string such as "2". A
            // non-numeric string throws FormatException.
            newState.nIndex = Convert.ToInt32(btn.Tag);
            ZwWpfEventArgs args = new ZwWpfEventArgs { Data = newState };
            // A Tag outside 0 to 4 matches no case, so the clone goes out unchanged apart from
            // nIndex.
            switch (newState.nIndex)
            {
                case 0:
                    newState.bOn = !newState.bOn;
                    break;
                case 1:
                    newState.bFrozen = !newState.bFrozen;
                    break;
                case 2:
                    newState.bVpFrozen = !newState.bVpFrozen;
                    break;
                case 3:
                    newState.bLocked = !newState.bLocked;
                    break;
                case 4:
                    {
                        WF.ColorDialog dlg = new WF.ColorDialog();
                        // The dialog opens on the row's colour without its alpha, and the chosen
                        // colour comes back as opaque RGB.
                        dlg.Color = System.Drawing.Color.FromArgb(row.LayerColor.R, row.LayerColor.G, row.LayerColor.B);
                        if (WF.DialogResult.OK == dlg.ShowDialog())
                        {
                            newState.LayerColor = Color.FromRgb(dlg.Color.R, dlg.Color.G, dlg.Color.B);
                            LayerStateChangeEvent?.Invoke(this, args);
                        }
                    }
                    // Cancelling the dialog raises nothing, and in either case the pre-change step
                    // is skipped.
                    return;
            }
            LayerStateBeChanging = true;
            LayerStateCanBeChanged = true;
            PreLayerStateChangeEvent?.Invoke(this, args);
            if (LayerStateCanBeChanged)
            {
                LayerStateChangeEvent?.Invoke(this, args);
            }
            LayerStateBeChanging = false;
        }
    }
}
