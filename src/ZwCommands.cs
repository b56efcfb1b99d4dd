/*
 * Commands bound to ribbon and customization-tree controls. ZwSysCommand and its subclasses hand a
 * command string to the host through CuiRibbon.wrapperObj, while the tree's context-menu command
 * handles Copy and Paste itself. Copy stores the item in the shared ZwUCHelp.m_CopyNode and
 * broadcasts SiftCopyItem, and Paste later reads that slot to build a new tree item. Copy must
 * therefore run before Paste for anything to be pasted.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using ZwRibbonBase;

namespace ZwRibbonControls
{
    /// <summary>
    /// Runs CommandText with CommandID through the host.
    /// </summary>
    public class ZwSysCommand : ICommand
    {
        public string CommandText { get; set; }
        public int CommandID { get; set; }

        public event EventHandler CanExecuteChanged
        {
            // Hooking CommandManager.RequerySuggested makes WPF query CanExecute again on its
            // usual input events. CanExecute always returns true, so the bound control stays
            // enabled.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
            // CommandText and CommandID are read when the command runs, so they can be set after
            // binding.
            CuiRibbon.wrapperObj.ExecuteCommand(CommandText, CommandID);
        }
    }

    public class ZwCommandRibbonMenuItem : ZwSysCommand
    {
        public string CommandName { get; set; }

        public static ZwCommandRibbonMenuItem CreateCommand()
        {
            return new ZwCommandRibbonMenuItem();
        }
    }

    public class ZwAppTabDlgCommand : ZwSysCommand
    {
        public ZwAppGroup _Data;

        public override void Execute(object parameter)
        {
            // Runs the group's launcher command with -1 as the command ID, and _Data must be set
            // before this runs.
            CuiRibbon.wrapperObj.ExecuteCommand(_Data.LauncherCommand, -1);
        }
    }

    /// <summary>
    /// Copy and Paste of the customization tree's context menu.
    /// </summary>
    public class ZwTreeViewItemContextMenuCommand : ZwSysCommand
    {
        private ZwTreeViewItem m_Item;
        private EnumContextMenu m_eSource;

        public ZwTreeViewItemContextMenuCommand(ZwTreeViewItem item, EnumContextMenu eSource)
        {
            m_Item = item;
            m_eSource = eSource;
        }

        public override void Execute(object parameter)
        {
            if (EnumContextMenu.EnumContextMenu_Copy == m_eSource)
            {
                // The item itself is stored, not a copy, so changes made to it before pasting show
                // in what is pasted.
                ZwUCHelp.m_CopyNode = m_Item;
                // Sent with no target, so every subscriber of SiftCopyItem learns that a copy is
                // pending.
                ZwWpfHelp.m_MsgCenter.SendMessage(null, null, MsgType.SiftCopyItem, null, null);
                return;
            }
            Paste();
        }

        /// <summary>
        /// A copied tree item goes after the item when both are nodes of one kind, else in as its
        /// last child. A command-list entry becomes a QAT item under a QAT and a menu item
        /// elsewhere, and goes after a QAT item or menu item, else in as the last child.
        /// </summary>
        private void Paste()
        {
            INode pNode = m_Item.Tag as INode;
            ZwTreeViewItem copyItem = ZwUCHelp.m_CopyNode as ZwTreeViewItem;
            ListBoxItem entry = ZwUCHelp.m_CopyNode as ListBoxItem;
            bool bAfter;
            ZwTreeViewItem newItem;
            if (null != copyItem)
            {
                // The same node type means the two are siblings. For example, a copied
                // ZwQATItemNode pasted on a ZwQATItemNode goes after it, while pasted on a
                // ZwQATNode it becomes the last child.
                bAfter = copyItem.Tag.GetType() == pNode.GetType();
                // The new node's parent matches where the item lands: the target's parent when
                // inserted after it, the target itself when added as a child.
                newItem = CopyItem(copyItem, bAfter ? pNode.ParentNode() : pNode);
            }
            else if (null != entry && entry.Content is ZwMenuMacro)
            {
                bAfter = pNode is ZwQATItemNode || pNode is ZwMenuItemNode;
                // For example, an entry pasted on a ZwQATNode becomes a ZwQATItemNode child, on a
                // ZwRibbonGroupNode a ZwMenuItemNode child, and on a ZwMenuItemNode a
                // ZwMenuItemNode sibling.
                ZwNode node = (pNode is ZwQATNode || pNode is ZwQATItemNode) ? (ZwNode)new ZwQATItemNode() : new ZwMenuItemNode();
                node.m_Parent = bAfter ? pNode.ParentNode() : pNode;
                // The new node holds the list entry's own ZwMenuMacro object.
                node.m_Data = entry.Content;
                newItem = new ZwTreeViewItem { Header = entry.Content, Tag = node };
            }
            else
            {
                // Any other content in the copy slot, or an empty slot, leaves the tree unchanged.
                return;
            }
            if (bAfter)
            {
                // Inserting after needs the ItemsControl that holds m_Item, which is either the
                // parent tree item or the tree itself.
                ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(m_Item);
                parent.Items.Insert(parent.Items.IndexOf(m_Item) + 1, newItem);
            }
            else
            {
                m_Item.Items.Add(newItem);
            }
        }

        private static ZwTreeViewItem CopyItem(ZwTreeViewItem item, INode parentNode)
        {
            // CopyTo clones the node shallowly, so the copy shares m_Data with the original and
            // gets only a new parent link.
            ZwNode node = (item.Tag as ZwNode).CopyTo(parentNode);
            ZwTreeViewItem copy = new ZwTreeViewItem { Header = item.Header, Tag = node };
            foreach (ZwTreeViewItem child in item.Items)
            {
                // Each child is copied under the new node, so the whole subtree is rebuilt with
                // parent links pointing into the copy.
                copy.Items.Add(CopyItem(child, node));
            }
            return copy;
        }
    }
}
