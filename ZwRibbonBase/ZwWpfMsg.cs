/*
 * Declares the messaging contract of the ribbon. IZwWpfMsg lets a control send, post and receive
 * messages, MsgType names every message the center routes, and ZwWpfEventArgs and ZwWpfMessage
 * carry a message out to event handlers. ZwComboBox subscribes to every MsgType value, so a new
 * enum member also gets a subscription.
 */
using System;

namespace ZwRibbonBase
{
    public interface IRibbonUI
    {
    }

    public interface IZwWpfMsg
    {
        void SendMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam);
        void PostMessage(object sender, object oTarget, MsgType nId, object wParam, object lParam);
        /// <summary>
        /// The message center calls this once per delivered message, passing wParam and lParam
        /// through as they came.
        /// </summary>
        void OnMessage(MsgType nId, object wParam, object lParam);
    }

    public enum MsgType
    {
        RibbonCollapsed,
        RibbonCollapsedState,
        RibbonCollapsedText,
        SiftCopyItem,
        MenuMacroData,
        EXECUTECOMMAND,
        ZW_CUI_MGD_INIT,
        ZW_CUI_MGD_ADD_LAYER_MSG,
        ZW_CUI_MGD_LAYER_VALUE_MSG,
        ZW_CUI_MGD_LAYER_BY_BLOCK_INFO_MSG,
        ZW_CUI_MGD_LAYER_BY_LAYER_INFO_MSG,
        ZW_CUI_MGD_FEE_CHANGED,
        ZW_CUI_MGD_LAYOUT_CHANGED,
        ZW_CUI_MGD_DOCLOCK_CHANGED,
        ZW_CUI_MGD_DOCCHANGED_CHANGED,
        ZW_CUI_MGD_LAYERLCOK_CHANGED,
        ZW_CUI_MGD_ADD_TABLESTYLE_MSG,
        ZW_CUI_MGD_CHANGED_TABLESTYLE_MSG,
        ZW_CUI_MGD_TABLESTYLE_DEMANDLOAD_MSG,
        ZW_CUI_MGD_ADD_MLEADERSTYLE_MSG,
        ZW_CUI_MGD_CHANGED_MLEADERSTYLE_MSG,
        ZW_CUI_MGD_MLEADERSTYLE_DEMANDLOAD_MSG,
        ZW_CUI_MGD_VISUALSTYLE_MSG,
        ZW_CUI_MGD_UCS_CHANGED,
        ZW_CUI_MGD_UCS_NEW_ADDED,
        ZW_CUI_MGD_UCS_NAMED_ADDED,
        ZW_CUI_MGD_UCS_UNNAME_ADDED
    }

    public enum EnumResourceType
    {
        Res_String,
        Res_ImageSource
    }

    public enum EnumContextMenu
    {
        EnumContextMenu_Copy,
        EnumContextMenu_Paste
    }

    public class ZwWpfEventArgs : EventArgs
    {
        /// <summary>
        /// Data carries the payload: a ZwWpfMessage from a combo box, a LayerInfo for a layer state
        /// change, or the item clicked in a list.
        /// </summary>
        public object Data;
        public bool Handle;
    }

    public class ZwWpfMessage
    {
        public MsgType type;
    }
}
