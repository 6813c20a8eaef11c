namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views
{
    #region Using namespaces.
    using System;
    using Xamarin.Forms;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Controls;
    using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels;
    #endregion

    /// <summary>
    /// Class containing implementation of <see cref="CustomCarouselPage" /> with specific <see cref="ViewModel" />.
    /// </summary>
    /// <typeparam name="T">Specific view model type.</typeparam>
    public class ViewModelCarouselPage<T> : CustomCarouselPage, IViewModelHost<T>
        where T : ViewModel
    {
        /// <summary>
        /// Stays false until SetViewModel is called with ownership, so a page whose model is set by
        /// someone else never forwards lifecycle events.
        /// </summary>
        private bool _isViewModelOwner;
        private T _viewModel;

        /// <summary>
        /// Attaches <see cref="ViewModel" />/<see cref="T">T</see> to <see cref="ViewModelCarouselPage{T}" />.
        /// </summary>
        /// <param name="viewModel">Specific view model to be attached for page.</param>
        /// <param name="withOwnership">If true preform view life cycle actions on view model too.</param>
        /// <remarks>Method is public to the outside world. Should be called just once.</remarks>
        public void SetViewModel(T viewModel, bool withOwnership)
        {
            // Specify if model life cycle should be handled from view.
            this._isViewModelOwner = withOwnership;
            // Each call replaces the model and the ownership flag together, so lifecycle events
            // always go to the model most recently set.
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
                // Runs after base.OnAppearing returns, and the method is async void, so the caller
                // never waits for this task. An exception from it goes to the synchronization
                // context rather than back to the caller.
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
                // Not awaited by the caller either, so disappearing work can still be running
                // after the page is gone or when it appears again.
                await this._viewModel.OnViewDisappearingAsync();
            }
        }
    }
}
