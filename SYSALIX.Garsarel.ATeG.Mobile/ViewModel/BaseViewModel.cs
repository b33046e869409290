namespace SYSALIX.Garsarel.ATeG.Mobile.ViewModel
{
    /// <summary>
    /// Base comum dos ViewModels: IsBusy, OnPropertyChanged e SetProperty vêm do MvvmHelpers.
    /// </summary>
    public class BaseViewModel : MvvmHelpers.BaseViewModel
    {
    }
}
