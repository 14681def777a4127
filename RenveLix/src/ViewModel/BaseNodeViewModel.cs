/*
 * Base view model for nodes of a bindable tree, each carrying display state (name, font, colour,
 * icons, selection, expansion, visibility), a typed child collection and a context-menu item list.
 * The self-referencing type parameter lets a derived node class get Children typed as its own
 * class, while the non-generic BaseNodeViewModel closes that recursion for plain use. Selection,
 * expansion, visibility, name and font style raise PropertyChanged through MvvmLight's
 * ViewModelBase. The AddMenuItem and InsertMenuItem overloads build or accept MenuItemBase objects
 * and put them into MenuItems.
 */
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Dynamic;

using Microsoft.Win32;
using System.Windows.Threading;

namespace RenveLix.ViewModel
{
    /// <summary>
    /// Closes the recursive generic with itself, so Children holds BaseNodeViewModel instances when
    /// no derived node type is needed.
    /// </summary>
    public class BaseNodeViewModel : BaseNodeViewModel<BaseNodeViewModel> { }

    /// <summary>
    /// The constraint T : BaseNodeViewModel&lt;T&gt; makes each subclass pass itself as T, so tree
    /// code works with the concrete node type without casts.
    /// </summary>
    public class BaseNodeViewModel<T> : ViewModelBase, IAioTreeNode<T>
        where T : BaseNodeViewModel<T>
    {
        public const int DefaultFontSize = 14;

        private string _nodeName;
        private ObservableCollection<T> _childrenNodes;
        private FontStyle _fontStyle;
        private int fontSize;
        private bool isSelected;
        private bool visiable;
        private bool isExpanded;

        private string toolTip;
        private string icon;
        private string fontColor;
        private string selectIcon;

        private ObservableCollection<MenuItemBase> menuItems;

        public BaseNodeViewModel()
        {
            // Nodes start visible, with an empty name rather than null, a default colour string
            // and DefaultFontSize.
            visiable = true;
            fontColor = "#FF000000";
            _nodeName = "";
            FontSize = DefaultFontSize;
            _childrenNodes = new ObservableCollection<T>();

            MenuItems = new ObservableCollection<MenuItemBase>();

            // Set through the property, so construction already raises one PropertyChanged for
            // FontStyle.
            FontStyle = FontStyles.Normal;
        }

        public FontStyle FontStyle
        {
            get { return _fontStyle; }
            set
            {
                _fontStyle = value;
                RaisePropertyChanged("FontStyle");
            }
        }

        public int FontSize
        {
            get { return fontSize; }
            // The setter raises no PropertyChanged, so a bound view sees a new size only when it
            // reads the property again.
            set { fontSize = value; }
        }

        public virtual string NodeName
        {
            get { return _nodeName; }
            set
            {
                _nodeName = value;
                // The expression overload takes the property name from the lambda, so the
                // notification follows the property if it is renamed.
                RaisePropertyChanged<string>(() => this.NodeName);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public bool Visiable
        {
            get { return visiable; }
            set
            {
                visiable = value;
                RaisePropertyChanged("Visiable");
            }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set
            {
                // This setter and those of Icon, FontColor and SelectIcon store the value without
                // raising PropertyChanged.
                toolTip = value;
            }
        }

        public string Icon
        {
            get { return icon; }
            set
            {
                icon = value;
            }
        }

        public string FontColor
        {
            get { return fontColor; }
            set
            {
                fontColor = value;
            }
        }

        public string SelectIcon
        {
            get { return selectIcon; }
            set
            {
                selectIcon = value;
            }
        }

        public virtual ObservableCollection<T> Children
        {
            get { return _childrenNodes; }
            // Replacing the collection raises no notification; views bound to the old collection
            // keep observing it.
            set { _childrenNodes = value; }
        }

        public ObservableCollection<MenuItemBase> MenuItems
        {
            get { return menuItems; }
            set { menuItems = value; }
        }

        public void AddMenuItem(MenuItemBase item)
        {
            this.MenuItems.Add(item);
        }

        public MenuItemBase AddMenuItem(string header, string icon, Action action)
        {
            MenuItemBase menuItem = new MenuItemBase(header, action);
            menuItem.Icon = icon;
            this.MenuItems.Add(menuItem);
            return menuItem;
        }

        public MenuItemBase AddMenuItem(string header, Action action)
        {
            // Passes an empty string as the icon.
            return this.AddMenuItem(header, "", action);
        }

        public MenuItemBase InsertMenuItem(int index, string header, string icon, Action action)
        {
            MenuItemBase menuItem = new MenuItemBase(header, action);
            menuItem.Icon = icon;
            // ObservableCollection.Insert accepts an index from 0 to MenuItems.Count; any other
            // value throws ArgumentOutOfRangeException.
            this.MenuItems.Insert(index, menuItem);
            return menuItem;
        }

        public MenuItemBase InsertMenuItem(int index, string header, Action action)
        {
            // Passes null as the icon, where the matching AddMenuItem overload passes an empty
            // string.
            return this.InsertMenuItem(index, header, null, action);
        }


        public void InsertMenuItem(int index, MenuItemBase menuItem)
        {
            MenuItems.Insert(index, menuItem);
        }
    }
}
