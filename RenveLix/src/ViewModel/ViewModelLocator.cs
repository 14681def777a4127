/*
 * Registers MainViewModel with MvvmLight's SimpleIoc and installs that container as the
 * CommonServiceLocator provider. Main resolves the view model through it, so every read returns
 * the same default instance.
 */
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace RenveLix.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
        public static void Cleanup()
        {
        }
    }
}
