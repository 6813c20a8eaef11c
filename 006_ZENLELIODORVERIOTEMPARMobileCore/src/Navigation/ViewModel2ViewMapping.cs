/*
 * Static lookup from a view model type to the page type that displays it, used by
 * NavigationManagerBase to create pages. The lookup consults only the Mapping table and matches
 * exact types, with no base-type fallback and no search by naming pattern. Every navigable view
 * model therefore needs its own entry here.
 */
using System;
using System.Collections.Generic;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Information;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.ViewModels.SplashScreen;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Dashboard;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Information;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Login;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Room;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Sensor;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.Setup;
using ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Views.SplashScreen;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.UI.Navigation
{
    /// <summary>
    /// The ViewModel to View resolver.
    /// </summary>
    public class ViewModel2ViewMapping
    {
        /// <summary>
        /// The mapping between ViewModel and View.
        /// </summary>
        /// <remarks>
        /// Implement if the View can't have the same name pattern as the ViewModel.
        /// <example>
        /// {typeof(MyViewModel), typeof(DifferentView)}
        /// </example>
        /// </remarks>
        private static readonly Dictionary<Type, Type> Mapping = new Dictionary<Type, Type>
        {
            {typeof(SplashViewModel), typeof(SplashPage) },

            { typeof(LoginViewModel), typeof(LoginView) },

            { typeof(RoomConfigurationViewModel), typeof(RoomConfigurationView) },

            { typeof(SetupViewModel), typeof(SetupPage) },
            { typeof(SetupRoomConfigViewModel), typeof(SetupRoomConfigView) },
            { typeof(SetupSensorActivationViewModel), typeof(SetupSensorActivationView) },
            { typeof(SetupSensorPlacementViewModel), typeof(SetupSensorPlacementPage) },
            { typeof(SetupSensorPlacementV2ViewModel), typeof(SetupSensorPlacementV2View) },
            { typeof(SetupBleActivationViewModel), typeof(SetupBleActivationView) },
            { typeof(SetupSensorScanViewModel), typeof(SetupSensorScanPage) },
            { typeof(SetupSensorScanV2ViewModel), typeof(SetupSensorScanV2View) },
            { typeof(SetupSensorConfigViewModel), typeof(SetupSensorConfigView) },

            { typeof(SensorConfigurationViewModel), typeof(SensorConfigurationPage) },

            { typeof(DashboardViewModel), typeof(DashboardView) },

            { typeof(TipsViewModel), typeof(TipsView) },
            { typeof(InformationViewModel), typeof(InformationView) },
            { typeof(SensorHelpViewModel), typeof(SensorHelpPage) },

            { typeof(ChartDialogViewModel), typeof(ChartDialogView) },
        };

        /// <summary>
        /// Gets view type by view model type.
        /// </summary>
        /// <param name="viewModelType">The view model type.</param>
        /// <returns></returns>
        public static Type ViewForViewModel(Type viewModelType)
        {
            Type viewType = null;
            // A null viewModelType makes the dictionary throw ArgumentNullException.
            if (Mapping.ContainsKey(viewModelType))
            {
                viewType = Mapping[viewModelType];
            }

            // A type with no entry returns null, even if a view with a matching name exists; the
            // navigation manager then shows nothing.
            return viewType;
        }
    }
}
