/*
 * Holds a title and description pair, with change notification for display.
 */
using GalaSoft.MvvmLight;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Common
{
    public class InfoItemViewModel : ObservableObject
    {
        private string _description;

        private string _title;

        public InfoItemViewModel(string title, string description)
        {
            _title = title;
            _description = description;
        }

        public string Title
        {
            get => _title;
            // Notifies on every assignment, even when the new text equals the old.
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
    }
}
