// Stand-in for DevExpress AgMenu (AgMenu, AgPopupMenu, AgMenuItem, AgMenuSeparator,
// AgMenuEventEventArgs): menus of items with headers, icons, submenus (static items, arbitrary
// content, or entries built from ItemsSource with ItemTemplate), Click, SubMenuOpened and the root
// menu's ItemClick. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.AgMenu
{
    public class AgMenuEventEventArgs : EventArgs
    {
        public AgMenuEventEventArgs(AgMenuItem item) { Item = item; }
        public AgMenuItem Item { get; }
    }

    public delegate void AgMenuEventEventHandler(object sender, AgMenuEventEventArgs e);

    public class AgMenuBase : ItemsControl
    {
        public event AgMenuEventEventHandler ItemClick;

        internal void RaiseItemClick(AgMenuItem item) => ItemClick?.Invoke(this, new AgMenuEventEventArgs(item));

        /// <summary>Closes every open submenu of this menu.</summary>
        public void CloseSubMenus()
        {
            foreach (AgMenuItem item in Items.OfType<AgMenuItem>()) { item.CloseAll(); }
        }
    }

    public class AgMenu : AgMenuBase
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public class AgPopupMenu : AgMenuBase
    {
        public bool IsOpen { get; private set; }

        /// <summary>Opens the menu at a point of the target.</summary>
        public void Popup(object target, Point position) => IsOpen = true;

        public void Close()
        {
            IsOpen = false;
            CloseSubMenus();
        }
    }

    public class AgMenuSeparator : Control { }

    public class AgMenuItem : ItemsControl
    {
        private object icon;
        private bool isChecked;
        private AgMenuItem parentItem;

        public object Header { get; set; }
        public bool IsCheckable { get; set; }
        public bool IsSubMenuOpen { get; private set; }
        public event EventHandler Click;
        public event EventHandler SubMenuOpened;
        public event EventHandler SubMenuClosed;

        public bool IsChecked { get => isChecked; set => Set(ref isChecked, value); }

        public object Icon
        {
            get => icon;
            set
            {
                icon = value;
                if (icon is FrameworkElement element) { element.inheritanceParent = this; }
            }
        }

        /// <summary>The item this one is a submenu entry of (null at the top).</summary>
        public AgMenuItem ParentItem => parentItem ?? Parent as AgMenuItem;

        /// <summary>The data item an entry built from ItemsSource stands for.</summary>
        public object Item { get; private set; }

        internal bool HasSubMenu => ShownItems.Count > 0;

        internal AgMenuBase Menu
        {
            get
            {
                DependencyObject element = this;
                while (element != null && !(element is AgMenuBase)) { element = (element as AgMenuItem)?.ParentItem ?? (element as FrameworkElement)?.InheritanceParent; }
                return (AgMenuBase)element;
            }
        }

        /// <summary>One entry of the submenu, built for a data item from the ItemTemplate.</summary>
        internal AgMenuItem CreateEntry(object data)
        {
            var entry = new AgMenuItem { Item = data, parentItem = this };
            entry.inheritanceParent = this;
            FrameworkElement header = BuildContainer(data);
            header.inheritanceParent = entry;
            entry.Header = header;
            return entry;
        }

        /// <summary>A click: opens the submenu, or picks the item (Click, then the menu's ItemClick).</summary>
        internal void PerformClick()
        {
            if (HasSubMenu)
            {
                IsSubMenuOpen = false;
                Open();
                return;
            }
            if (IsCheckable) { IsChecked = !IsChecked; }
            Click?.Invoke(this, EventArgs.Empty);
            AgMenuBase menu = Menu;
            menu?.RaiseItemClick(this);
            if (menu is AgPopupMenu popup) { popup.Close(); }
            else { menu?.CloseSubMenus(); }
        }

        /// <summary>Opens this submenu (and the ones it sits in).</summary>
        private void Open()
        {
            if (IsSubMenuOpen) { return; }
            ParentItem?.Open();
            IsSubMenuOpen = true;
            SubMenuOpened?.Invoke(this, EventArgs.Empty);
        }

        internal void CloseAll()
        {
            foreach (AgMenuItem item in Items.OfType<AgMenuItem>()) { item.CloseAll(); }
            if (IsSubMenuOpen)
            {
                IsSubMenuOpen = false;
                SubMenuClosed?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override IEnumerable<DependencyObject> ChildrenOf
        {
            get
            {
                if (icon is DependencyObject element) { yield return element; }
                if (Header is DependencyObject header) { yield return header; }
                foreach (DependencyObject child in base.ChildrenOf) { yield return child; }
            }
        }
    }
}
