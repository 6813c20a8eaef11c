/*
 * Base for each setup step: CmdNext runs ValidateAsync, then SaveAsync, and only then asks
 * SetupStepController to move on, while CmdSkip saves without validating and CmdBack asks the
 * controller to go back. Steps override the two hooks, which both succeed by default.
 * SetupStepController must be set before any command or CanNavigateBack is used, since each reads
 * it.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    public class SetupStepBaseViewModel : ViewModel
    {
        private RelayCommand _cmdBack;
        private RelayCommand _cmdNext;
        private RelayCommand _cmdSkip;

        public ISetupStepController SetupStepController { get; set; }

        public ICommand CmdNext =>
            _cmdNext ?? (_cmdNext = new RelayCommand(
                async () =>
                {
                    if (await ValidateAsync())
                    {
                        if (await SaveAsync())
                        {
                            await SetupStepController.NextAsync();
                        }
                        else
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("Failed to save to database");
                        }
                    }
                }));

        public ICommand CmdSkip =>
            _cmdSkip ?? (_cmdSkip = new RelayCommand(
                async () =>
                {
                    if (await SaveAsync())
                    {
                        await SetupStepController.NextAsync();
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Failed to save to database");
                    }

                }));

        public ICommand CmdBack =>
            _cmdBack ?? (_cmdBack = new RelayCommand(
                () =>
                {
                    // BackAsync is started without being awaited, so the command returns before
                    // the page change finishes.
                    SetupStepController.BackAsync();
                }));

        public bool CanNavigateBack => SetupStepController.CanNavigateBack;

        protected virtual async Task<bool> SaveAsync()
        {
            return await Task.FromResult(true);
        }

        protected virtual Task<bool> ValidateAsync()
        {
            return Task.FromResult(true);
        }

        public override Task OnViewAppearingAsync()
        {
            // The value comes from the controller, so it is raised again each time the step
            // appears.
            RaisePropertyChanged("CanNavigateBack");
            return base.OnViewAppearingAsync();
        }
    }
}
