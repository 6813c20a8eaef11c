/*
 * Base view model for the app's screens. It resolves the navigation and dialog services from the
 * service locator in its constructor and offers a bindable Title plus shared toolbar commands.
 * Each command is created on the first read of its property and cached in a field, so bindings get
 * the same instance every time. The toolbar menu command shows an action sheet and forwards the
 * chosen entry to the information, tips, sensor help or logout command. Other commands compose a
 * contact email, log out and open the login screen, or share a copy of the local database file.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels
{
    using System;
    using System.Windows.Input;

    using Acr.UserDialogs;

    using CommonServiceLocator;

    using GalaSoft.MvvmLight.Command;

    using Localization.Resx;

    using Service.Configuration;
    using Service.DialogService;
    using Service.Email;
    using Service.UserService;

    using UI.Navigation;
    using UI.ViewModels.Information;
    using UI.ViewModels.Login;

    using Xamarin.CommunityToolkit.ObjectModel;
    using Xamarin.Essentials;

    public class ViewModel : Infrastructure.ViewModelBase
    {
        #region Delegate Commands

        /// <summary>
        /// Backing fields for the commands, each null until the matching property is first read.
        /// </summary>
        private RelayCommand _cmdContactByEmail;
        private RelayCommand _cmdInformation;
        private RelayCommand _cmdLogout;
        private RelayCommand _cmdTips;
        private RelayCommand _cmdShowSensorHelp;
        private RelayCommand _cmdToolbarMenu;
        private AsyncCommand _cmdDataExport;
        private string _title;

        #endregion

        #region Properties

        public string LocLogout => Strings.toolbar_menu_logout;

        public string LocInformation => Strings.toolbar_menu_information;

        public string LocSensorHelp => Strings.toolbar_menu_sensor_help;

        public string LocTips => Strings.toolbar_menu_tips;

        public string LocCancel => Strings.button_cancel;

        public string LocContactByEmailTitle => Strings.button_contact_email;

        public string Title
        {
            get => this._title;
            // The setter raises a change even when the value is unchanged.
            set
            {
                this._title = value;
                this.RaisePropertyChanged(nameof(this.Title));
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The service locator must already be configured, since both services are resolved here
        /// when each view model is constructed.
        /// </summary>
        public ViewModel()
        {
            Navigation = ServiceLocator.Current.GetInstance<INavigationManager>();
            Dialogs = ServiceLocator.Current.GetInstance<IDialogService>();
        }

        #endregion

        #region Commands

        #region Services

        protected INavigationManager Navigation { get; }

        protected IDialogService Dialogs { get; }

        #endregion

        public ICommand CmdContactByEmail
        {
            get
            {
                if (this._cmdContactByEmail != null)
                {
                    return this._cmdContactByEmail;
                }

                this._cmdContactByEmail = new RelayCommand(
                    async () =>
                        {
                            // Services are resolved each time the command runs, not when it is
                            // created.
                            IConfigurationService? config = ServiceLocator.Current.GetInstance<IConfigurationService>();
                            IEmailService? email = ServiceLocator.Current.GetInstance<IEmailService>();
                            // Subject from the resources, empty body, and the configured contact
                            // address as the only recipient.
                            var message = new EmailMessage(
                                              Strings.contact_email_subject,
                                              string.Empty,
                                              new[] {config.ZenlelioEmailContact});
                            await email.ComposeAsync(message);
                        });
                return this._cmdContactByEmail;
            }
        }

        public ICommand CmdToolbarMenu
        {
            get
            {
                if (this._cmdToolbarMenu != null)
                {
                    return this._cmdToolbarMenu;
                }

                this._cmdToolbarMenu = new RelayCommand(
                    async () =>
                        {
                            // No title, no destructive button and no cancellation token; the four
                            // localized labels become the buttons, and the result is the text of
                            // the button tapped.
                            string selection =
                                await UserDialogs.Instance.ActionSheetAsync(
                                    null,
                                    this.LocCancel,
                                    null,
                                    null,
                                    this.LocInformation,
                                    this.LocTips,
                                    this.LocSensorHelp,
                                    this.LocLogout);
                            // Cancelling, or any other result, matches none of the four labels, so
                            // no command runs.
                            if (this.LocInformation.Equals(selection))
                            {
                                this.CmdInformation.Execute(null);
                            }
                            else if (this.LocTips.Equals(selection))
                            {
                                this.CmdTips.Execute(null);
                            }
                            else if (this.LocLogout.Equals(selection))
                            {
                                this.CmdLogout.Execute(null);
                            }
                            else if (this.LocSensorHelp.Equals(selection))
                            {
                                this.CmdShowSensorHelp.Execute(null);
                            }
                        });

                return this._cmdToolbarMenu;
            }
        }

        public ICommand CmdLogout
        {
            get
            {
                if (this._cmdLogout != null)
                {
                    return this._cmdLogout;
                }

                this._cmdLogout = new RelayCommand(
                    async () =>
                        {
                            // The user service is resolved when the command runs, and the save of
                            // a null user is awaited before the login screen is opened.
                            IUserService userService = ServiceLocator.Current.GetInstance<IUserService>();

                            await userService.SaveUserAsync(null);

                            await this.Navigation.NavigateToAsync<LoginViewModel>();
                        });

                return this._cmdLogout;
            }
        }

        public ICommand CmdInformation
        {
            get
            {
                if (this._cmdInformation != null)
                {
                    return this._cmdInformation;
                }

                // Opens the information screen modally; the tips and sensor help commands follow
                // the same pattern with their own screens.
                this._cmdInformation = new RelayCommand(
                    async () => { await this.Navigation.NavigateToAsyncModal<InformationViewModel>(); });

                return this._cmdInformation;
            }
        }

        public ICommand CmdTips
        {
            get
            {
                if (this._cmdTips != null)
                {
                    return this._cmdTips;
                }

                this._cmdTips = new RelayCommand(
                    async () => { await this.Navigation.NavigateToAsyncModal<TipsViewModel>(); });

                return this._cmdTips;
            }
        }

        public ICommand CmdShowSensorHelp
        {
            get
            {
                if (this._cmdShowSensorHelp != null)
                {
                    return this._cmdShowSensorHelp;
                }

                this._cmdShowSensorHelp = new RelayCommand(
                    async () => { await this.Navigation.NavigateToAsyncModal<SensorHelpViewModel>(); });

                return this._cmdShowSensorHelp;
            }
        }

        public ICommand CmdDataExport
        {
            get
            {
                if (this._cmdDataExport != null)
                {
                    return this._cmdDataExport;
                }

                // Unlike the RelayCommands above, AsyncCommand takes a Task-returning delegate.
                this._cmdDataExport = new AsyncCommand(
                    async () =>
                        {
                            // The loading overlay is hidden once sharing returns or copy or share fails.
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(string.Empty);
                            try
                            {
                                string? documentsPath =
                                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                                // The database file is looked for under this fixed name in the
                                // personal documents folder.
                                string? sourcePath =
                                    System.IO.Path.Combine(documentsPath, "zenlelio.dorverio.tempar.mobile.db");
                                // The copy goes to the cache directory with the current local
                                // date, formatted as day-month-year, in its name.
                                string? destinationPath = System.IO.Path.Combine(
                                    FileSystem.CacheDirectory,
                                    $"tempar-go-database_backup_{DateTime.Now:dd-MM-yyyy}.db");
                                // Overwrite is true, so a second export on the same day replaces
                                // that day's copy; a missing source file throws before sharing,
                                // and finally still hides the overlay.
                                System.IO.File.Copy(sourcePath, destinationPath, true);

                                var request = new ShareFileRequest
                                                  {Title = "Database Backup", File = new ShareFile(destinationPath)};

                                // The share sheet gets the copy in the cache, not the database
                                // file itself.
                                await Xamarin.Essentials.Share.RequestAsync(request);
                            }
                            finally
                            {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            }
                        });
                return this._cmdDataExport;
            }
        }

        #endregion
    }
}
