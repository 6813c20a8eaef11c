/*
 * Holds a sensor's id and display name together with a selection flag that notifies bound views
 * when it changes. Id and Name are fixed at construction, and only IsSelected can change
 * afterwards.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup
{
    using GalaSoft.MvvmLight;

    public class SelectableSensorItem : ObservableObject
    {
        #region Constants

        public const string RefreshId = "refresh_id";

        #endregion

        #region Private Fields

        private bool _isSelected;

        #endregion

        #region Properties

        public string Id { get; }

        public string Name { get; }

        public bool IsSelected
        {
            get => this._isSelected;
            set
            {
                // Returning early on an unchanged value means PropertyChanged is raised only on a
                // real toggle, so setting true twice in a row raises one notification.
                if (this._isSelected == value)
                {
                    return;
                }

                this._isSelected = value;
                this.RaisePropertyChanged();
            }
        }

        #endregion

        #region Constructors

        public SelectableSensorItem(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }

        #endregion
    }
}
