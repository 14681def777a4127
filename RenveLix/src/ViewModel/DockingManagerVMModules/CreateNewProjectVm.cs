/*
 * Backs the dialog that names a new project. ProjectName starts as "NewProject", and its setter
 * validates each new value: it throws for an empty name, a name longer than 32 UTF-8 bytes, or a
 * name that begins with an ASCII digit. The OK command validates again, sends a
 * CreateNewProjectCommand message with the name and sets DialogResult to true; a validation error
 * is shown in a message box and leaves DialogResult unchanged. Cancel sets DialogResult to false,
 * and every change to DialogResult raises PropertyChanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenveLix.Messages;

namespace RenveLix.ViewModel.DockingManagerVMModules
{
    public class CreateNewProjectVm:ViewModelBase
    {
        private bool? _dialogResult; 
        private MainViewModel _mainViewModel;
        private  string _projectName;
        public CreateNewProjectVm()
        {
            _projectName = "NewProject";
        }
        public bool? DialogResult
        {
            get 
            { 
                return _dialogResult; 
            }
            set 
            {
                _dialogResult = value;
                RaisePropertyChanged(()=>DialogResult);   
            }
        }
        public MainViewModel MainViewModel
        {
            get { return _mainViewModel; }
            set { _mainViewModel = value; }
        }

        public string ProjectName
        {
            get { return _projectName; }
            set 
            { 
                // Validation runs before the assignment, so an invalid value throws and the
                // previous name is kept.
                VaildName(value);
                _projectName = value;
                RaisePropertyChanged(() => ProjectName);
            }
        }

        private void VaildName(string name)
        { 
            if(string.IsNullOrEmpty(name))
            {

                throw new Exception(LanguageSetting.AIOStringInfo.ErrEmptyOrNullName);
            }
            // The limit counts UTF-8 bytes, not characters: a name of 12 characters that each take
            // 3 bytes is 36 bytes and is rejected.
            if (Encoding.UTF8.GetBytes(name).Count() > 32)
            {
                throw new Exception(string.Format(LanguageSetting.AIOStringInfo.ErrOutofRangeName,32));   
            }
            // Codes 48 to 57 are '0' to '9', so "1abc" is rejected but "a1bc" passes. The empty
            // check above guarantees that name[0] exists.
            int t = (int)name[0];
            if (t>=48&&t<=57)
            {
                throw new Exception(LanguageSetting.AIOStringInfo.ErrDigtStartName);
            }            
        }

        public RelayCommand OkClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    try
                    {
                        // The name is validated again because the initial value was written
                        // straight to the field and never went through the setter.
                        VaildName(this.ProjectName);
                        AIOMessage.Send(new CreateNewProjectCommand(this.ProjectName));
                        DialogResult = true;
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                },false);
            }
        }
        public RelayCommand CancelClickCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                },false);
            }
        }
    }
}
