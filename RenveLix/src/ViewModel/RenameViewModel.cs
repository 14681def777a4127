/*
 * Backs a rename dialog. InitRenameObject must run first, because the NewName setter asks the
 * stored IRenameable to validate each value. It loads the object's current name into both
 * CurrentName and NewName. The OK command applies the name through SetNewName and then sets
 * DialogResult to true for the view.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Windows;

namespace RenveLix.ViewModel
{
    public class RenameViewModel : ViewModelBase
    {
        public RenameViewModel()
        {
            OKClickCommand = new RelayCommand(OKClick, false);
        }
        IRenameable renameObj;
        public void InitRenameObject(IRenameable renameObj)
        {
            this.renameObj = renameObj;
            this.CurrentName = renameObj.GetCurrentName();
            this.NewName = renameObj.GetCurrentName();
        }
        string currentName;
        public string CurrentName
        {
            get
            {
                return currentName;
            }
            set
            {
                currentName = value;
                RaisePropertyChanged(() => this.CurrentName);
            }
        }
        string newName;
        public string NewName
        {
            get
            {
                return newName;
            }
            set
            {
                // An invalid value throws a localized error and is not stored, so NewName keeps
                // its previous value.
                if (this.renameObj.IsNameValid(value))
                {
                    newName = value;
                    RaisePropertyChanged(() => this.NewName);
                }
                else
                {
                    throw new Exception(CnifLibX.ProjectBill.GetCharInfo("26248", "Name invalid"));
                }
            }
        }
        public void SetNewName(string newname)
        {
            if (this.renameObj == null)
            {
                return;
            }
            // If the pending name equals the current one, nothing is written back to the object.
            if (newName.Equals(CurrentName))
            {
                return;
            }
            if (this.renameObj.IsNameValid(newname))
            {
                this.renameObj.SetCurrentName(newName);
            }
        }
        bool? _dialogResult = null;
        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }
            set
            {
                _dialogResult = value;
                RaisePropertyChanged(() => DialogResult);
            }
        }
        /// <summary>
        /// Any exception is swallowed before DialogResult is set, so a failed rename leaves the
        /// dialog unaccepted.
        /// </summary>
        private void OKClick()
        {
            try
            {
                SetNewName(NewName);
                DialogResult = true;
            }
            catch (Exception)
            {
            }
        }
        public RelayCommand OKClickCommand { get; set; }
    }
}
