/*
 * Shows toasts and alerts on the application's current main page for code that depends only on
 * IDialogService. Both methods silently do nothing when no main page is set yet.
 */
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Localization.Resx;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.DialogService;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views
{
    public class DialogsService : IDialogService
    {
        public async Task ShowToastAsync(string message)
        {
            var page = Application.Current.MainPage;
            if (page != null)
            {
                await page.DisplayToastAsync(message);
            }
        }

        public async Task ShowAlert(string message)
        {
            var page = Application.Current.MainPage;
            if (page != null)
            {
                // The alert has no title, and its single button uses the localized OK text.
                await page.DisplayAlert(null, message, Strings.dialog_ok);
            }
        }
    }
}
