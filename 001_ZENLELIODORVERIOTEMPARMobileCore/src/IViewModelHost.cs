/*
 * Receives a view model; contravariant T lets a host of a base view-model type serve where a
 * derived type is expected.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure
{
    public interface IViewModelHost<in T> where T : IViewModel
    {
        void SetViewModel(T viewModel, bool withOwnership);
    }
}
