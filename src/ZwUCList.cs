/*
 * List controls that show a bindable collection and report the clicked item. ZwUCList wraps a
 * ListBox as its content and, when the left button is released, raises ItemChangedEvent with the
 * item under the mouse. The help-search list fills that same ListBox from its Macros, filtered by
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZwRibbonBase;

namespace ZwRibbonControls
{
    public class ZwFileInfo
    {
        public string FullName;

        public override string ToString()
        {
            return FullName;
        }
    }

    /// <summary>
    /// A list of Data whose clicked item is raised as ItemChangedEvent.
    /// </summary>
    public class ZwUCList : UserControl
    {
        public delegate void ItemChangedHandle(Object sender, ZwWpfEventArgs e);
        public event ItemChangedHandle ItemChangedEvent;
        private ListBox m_List = new ListBox();

        public ZwUCList()
        {
            Content = m_List;
            // The preview event fires before the ListBox handles the release, so a click is
            // reported even on an item that is already selected.
            m_List.PreviewMouseLeftButtonUp += List_PreviewMouseLeftButtonUp;
        }

        public IEnumerable Data
        {
            get { return m_List.ItemsSource; }
            set { m_List.ItemsSource = value; }
        }

        private void List_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // ContainerFromElement walks up from the clicked element to its ListBoxItem. A click
            // outside any item yields null and raises nothing.
            ListBoxItem item = ItemsControl.ContainerFromElement(m_List, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (null != item)
            {
                ItemChangedEvent?.Invoke(this, new ZwWpfEventArgs { Data = item.Content });
            }
        }
    }

    public class ZwUCRecent : ZwUCList
    {
    }

    public class ZwUCOpen : ZwUCList
    {
    }

    public class ZwUCListMenuHelpSearch : ZwUCList
    {
        public IEnumerable<ZwMenuMacro> Macros { get; set; } = new ZwMenuMacro[0];

        /// <summary>
        /// Lists the macros whose name holds szText, in any case; empty text lists none.
        /// </summary>
        public void Search(string szText)
        {
            // For example, "lay" matches "Layer Properties" and "DELAY". A macro whose Macro or
            // name text is null makes the filter throw.
            Data = string.IsNullOrEmpty(szText) ? new ZwMenuMacro[0] : Macros.Where(m =>
                m.Macro.Name.sText.IndexOf(szText, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }
    }
}
