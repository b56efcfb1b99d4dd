/*
 * Node types of the customization tree, where each tree item's Tag holds one node. Every node
 * keeps its parent and its data. The subclasses add nothing, so Paste tells node kinds apart by
 * their runtime type, such as a QAT from a menu item. ZwTreeViewItem and ZwCUIMainTree are plain
 * TreeViewItem and TreeView subclasses used for the tree itself.
 */
using System.Windows.Controls;

namespace ZwRibbonControls
{
    public interface INode
    {
        INode ParentNode();
        object GetData();
    }

    /// <summary>
    /// A node of the customization tree: its parent node and the data it stands for.
    /// </summary>
    public class ZwNode : INode
    {
        public INode m_Parent;
        public object m_Data;

        public INode ParentNode()
        {
            return m_Parent;
        }

        public object GetData()
        {
            return m_Data;
        }

        public ZwNode CopyTo(INode parent)
        {
            // MemberwiseClone keeps the runtime type, so a copied ZwQATItemNode stays one and
            // shares m_Data with its source.
            ZwNode node = MemberwiseClone() as ZwNode;
            node.m_Parent = parent;
            return node;
        }
    }

    public class ZwWSRootNode : ZwNode
    {
    }

    public class ZwWSNode : ZwNode
    {
    }

    public class ZwQATRootNode : ZwNode
    {
    }

    public class ZwQATNode : ZwNode
    {
    }

    public class ZwQATItemNode : ZwNode
    {
    }

    public class ZwRibbonTabNode : ZwNode
    {
    }

    public class ZwGroupRootNode : ZwNode
    {
    }

    public class ZwRibbonGroupNode : ZwNode
    {
    }

    public class ZwGroupMainCMDNode : ZwNode
    {
    }

    public class ZwGroupRowNode : ZwNode
    {
    }

    public class ZwSubRowNode : ZwNode
    {
    }

    public class ZwSubPanelNode : ZwNode
    {
    }

    public class ZwMenuItemNode : ZwNode
    {
    }

    public class ZwTreeViewItem : TreeViewItem
    {
    }

    public class ZwCUIMainTree : TreeView
    {
    }
}
