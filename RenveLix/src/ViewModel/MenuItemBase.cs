/*
 * A bindable menu entry with a header, an icon, visibility, an enabled state, an optional command
 * and its own child entries, so menus form a tree built through AddChildMenuItem. Header, Visiable
 * and Enable raise change notifications; Icon and MenuCommand do not, so they take effect for a
 * binding only when set before it reads them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;

namespace RenveLix.ViewModel
{
    public class MenuItemBase : ViewModelBase
    {
        /// <summary>
        /// RelayCommand
        /// </summary>
        private RelayCommand menucommand;
        private string icon;
        private string header;
        private bool visiable;
        private bool enable;

        /// <summary>
        /// New entries start visible and enabled; with a null action MenuCommand stays null, which
        /// suits a parent entry that only opens its children.
        /// </summary>
        public MenuItemBase(string header, Action action)
        {
            visiable = true;
            enable = true;
            Header = header;
            if (action != null)
                MenuCommand = new RelayCommand(action);
            ChildMenuItems = new ObservableCollection<MenuItemBase>();
        }
        public MenuItemBase(string header)
            : this(header, null)
        {
        }

        public RelayCommand MenuCommand
        {
            get { return menucommand; }
            set { menucommand = value; }
        }

        public string Icon
        {
            get { return icon; }
            set
            {
                icon = value;
            }
        }

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        public bool Visiable
        {
            get { return visiable; }
            set
            {
                visiable = value;
                RaisePropertyChanged(() => Visiable);
            }
        }

        public bool Enable
        {
            get { return enable; }
            set
            {
                enable = value;
                RaisePropertyChanged(() => Enable);
            }
        }

        private ObservableCollection<MenuItemBase> childMenuItems;

        public ObservableCollection<MenuItemBase> ChildMenuItems
        {
            get { return childMenuItems; }
            private set { childMenuItems = value; }
        }

        /// <summary>
        /// The new child is returned so callers can keep adding nested entries to it.
        /// </summary>
        public MenuItemBase AddChildMenuItem(string name, string icon, Action action)
        {
            MenuItemBase itemBase = new MenuItemBase(name, action) { Icon = icon };
            ChildMenuItems.Add(itemBase);
            return itemBase;
        }

        public MenuItemBase AddChildMenuItem(string name)
        {
            // An entry made this way has an empty icon string and no command.
            return AddChildMenuItem(name, "", null);
        }
        public MenuItemBase AddChildMenuItem(string name, string icon)
        {
            return AddChildMenuItem(name, icon, null);
        }
    }
}
