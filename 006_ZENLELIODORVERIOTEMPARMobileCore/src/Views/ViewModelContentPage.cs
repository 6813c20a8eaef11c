namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views
{
    #region "  Using namespaces.  "

    using System;
    using Xamarin.Forms;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels;

    #endregion

    /// <summary>
    /// Class containing implementation of <see cref="CustomContentPage" /> with specific <see cref="ViewModel" />.
    /// </summary>
    /// <typeparam name="T">Specific view model type.</typeparam>
    public class ViewModelContentPage<T> : CustomContentPage, IViewModelHost<T>
        where T : ViewModel
    {
        /// <summary>
        /// Defaults to false, so lifecycle forwarding needs an explicit opt-in through
        /// SetViewModel.
        /// </summary>
        private bool _isViewModelOwner;
        private T _viewModel;

        /// <summary>
        /// Attaches <see cref="ViewModel" />/<see cref="T">T</see> to <see cref="ViewModelContentPage{T}" />.
        /// </summary>
        /// <param name="viewModel">Specific view model to be attached for page.</param>
        /// <param name="withOwnership">If true preform view life cycle actions on view model too.</param>
        /// <remarks>Method is public to the outside world. Should be called just once.</remarks>
        public void SetViewModel(T viewModel, bool withOwnership)
        {
            // Specify if model life cycle should be handled from view.
            this._isViewModelOwner = withOwnership;
            // A null model is accepted here: the page is then unbound, and both lifecycle
            // overrides skip forwarding.
            this._viewModel = viewModel;

            // Bind.
            this.BindingContext = viewModel;
        }

        /// <summary>
        /// Called on view is appearing.
        /// </summary>
        protected override async void OnAppearing()
        {
            // Invoke base.
            base.OnAppearing();

            // Initiate lifecycle event.
            if (this._isViewModelOwner && this._viewModel != null)
            {
                // Awaited only inside this async void override, so the caller does not wait for
                // it. An exception goes to the synchronization context rather than to the caller.
                await this._viewModel.OnViewAppearingAsync();
            }
        }

        /// <summary>
        /// Called on view is disappearing.
        /// </summary>
        protected override async void OnDisappearing()
        {
            // Invoke base.
            base.OnDisappearing();

            // Initiate lifecycle event.
            if (this._isViewModelOwner && this._viewModel != null)
            {
                // Starts only after base.OnDisappearing has finished and may still be running when
                // the next OnAppearing fires.
                await this._viewModel.OnViewDisappearingAsync();
            }
        }
    }
}
