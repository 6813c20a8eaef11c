/*
 * Asynchronous view-model lifecycle hooks: initialization with an untyped payload, plus view
 * appearing and disappearing.
 */
using System.Threading.Tasks;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure
{
    public interface IViewModel
    {
        Task InitializeAsync(object payload);
        Task OnViewAppearingAsync();
        Task OnViewDisappearingAsync();
    }
}
