/*
 * Configures the application's service container once, in the static constructor. That constructor
 * loads the NLog configuration, registers the logger, services and view models, copies resource
 * strings into application resources and fills the static access-level list. Instance properties
 * then resolve view models from Ioc.Default, so views bind through one locator. Most registrations
 * are singletons, so every binding to a property shares the same instance.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System.Collections.Generic;
using System.Windows;
using TimeClock.ViewModels;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using TimeClockAdmin.ViewModels;

namespace TimeClockAdmin.ViewModel
{
    /// <summary>
    /// Builds the DI container once, in the static constructor, and exposes each view model to XAML
    /// bindings as a property.
    /// </summary>
    public class ViewModelLocator : ObservableRecipient
    {
        /// <summary>
        /// Returns a new AppSettings wrapper over the default settings on each call.
        /// </summary>
        protected AppSettings GetSettings()
        {
            return new AppSettings(Properties.Settings.Default);
        }
        /// <summary>
        /// Runs once per process, before the type is first used, which keeps service configuration
        /// and resource registration from happening twice. It needs Application.Current to exist
        /// already.
        /// </summary>
        static ViewModelLocator()
        {
            // Initialize Logger
            Logger logger = NLog.LogManager.Setup().
                                LoadConfigurationFromFile("nlog.config").GetLogger("TimeClockAdminLogger");
            logger.Debug("Initializing ...");

            // Ioc.Default accepts only one configuration, so this must stay the single place
            // services are registered.
            Ioc.Default.ConfigureServices(
                    new ServiceCollection()
                    // Logger for all services and viewModels
                    .AddSingleton<ILogger>(logger)
                    .AddSingleton<IDeviceDataService, DeviceDataService>()
                    .AddSingleton<IDialogService, WpfDialogService>()
                    .AddSingleton<INavigationService, NavigationService>()
                    .AddSingleton<MainViewModel>()
                    // Status viewModels
                    .AddSingleton<DeviceConnectionViewModel>()
                    .AddSingleton<DeviceInfoViewModel>()
                    // Configuration viewModels
                    .AddSingleton<DeviceSettingsViewModel>()
                    .AddSingleton<DeviceNetworkViewModel>()
                    .AddSingleton<DateTimeViewModel>()
                    .AddSingleton<DeviceCardFormatsViewModel>()
                    .AddSingleton<BellScheduleViewModel>()
                    .AddTransient<AddBellScheduleViewModel>()
                    .AddSingleton<WorkCodesViewModel>()
                    .AddSingleton<AddWorkCodeViewModel>()
                    .AddSingleton<DeviceUsersViewModel>()
                    .AddSingleton<AddUserViewModel>()
                    .AddSingleton<AdminLogsViewModel>()
                    .AddSingleton<AttLogsViewModel>()
                    .AddSingleton<AdminToolsViewModel>()
                    .AddSingleton<OptionCompareViewModel>()
                    .BuildServiceProvider());

            // Needs Application.Current, so this type must not be touched before the WPF
            // application exists. Resources.Add throws on a duplicate key, and a static
            // constructor that throws leaves the type unusable.
            SetResources();
        }

        public MainViewModel Main => Ioc.Default.GetService<MainViewModel>();
        public DeviceConnectionViewModel DeviceConnection => Ioc.Default.GetService<DeviceConnectionViewModel>();
        public DeviceInfoViewModel DeviceInfo => Ioc.Default.GetService<DeviceInfoViewModel>();
        public DeviceSettingsViewModel DeviceSettings => Ioc.Default.GetService<DeviceSettingsViewModel>();
        public DeviceNetworkViewModel DeviceNetwork => Ioc.Default.GetService<DeviceNetworkViewModel>();
        public DateTimeViewModel DateTime => Ioc.Default.GetService<DateTimeViewModel>();
        public DeviceCardFormatsViewModel DeviceCardFormats => Ioc.Default.GetService<DeviceCardFormatsViewModel>();
        public BellScheduleViewModel BellSchedule => Ioc.Default.GetService<BellScheduleViewModel>();
        /// <summary>
        /// The only transient registration, so each read of this property returns a new view model;
        /// every other property returns the same shared instance.
        /// </summary>
        public AddBellScheduleViewModel AddBellSchedule => Ioc.Default.GetService<AddBellScheduleViewModel>();
        public WorkCodesViewModel WorkCodes => Ioc.Default.GetService<WorkCodesViewModel>();
        public AddWorkCodeViewModel AddWorkCode => Ioc.Default.GetService<AddWorkCodeViewModel>();
        public DeviceUsersViewModel DeviceUsers => Ioc.Default.GetService<DeviceUsersViewModel>();
        public AddUserViewModel AddUser => Ioc.Default.GetService<AddUserViewModel>();
        public AdminLogsViewModel AdminLogs => Ioc.Default.GetService<AdminLogsViewModel>();
        public AttLogsViewModel AttendanceLogs => Ioc.Default.GetService<AttLogsViewModel>();
        public AdminToolsViewModel AdminTools => Ioc.Default.GetService<AdminToolsViewModel>();
        public OptionCompareViewModel OptionCompare => Ioc.Default.GetService<OptionCompareViewModel>();

        /// <summary>
        /// Copies twelve resource strings into application resources under the same key names; each
        /// key is added once, from the static constructor.
        /// </summary>
        private static void SetResources()
        {
            Application.Current.Resources.Add("AboutLink", Properties.Resources.AboutLink);
            Application.Current.Resources.Add("ContactUsLink", Properties.Resources.ContactUsLink);
            Application.Current.Resources.Add("FeatureRequestLink", Properties.Resources.FeatureRequestLink);
            Application.Current.Resources.Add("HeaderTitle", Properties.Resources.HeaderTitle);
            Application.Current.Resources.Add("HelpLink", Properties.Resources.HelpLink);
            Application.Current.Resources.Add("ManagerType", Properties.Resources.ManagerType);
            Application.Current.Resources.Add("NetworkLabel", Properties.Resources.NetworkLabel);
            Application.Current.Resources.Add("ProductMainSiteLink", Properties.Resources.ProductMainSiteLink);
            Application.Current.Resources.Add("promo", Properties.Resources.promo);
            Application.Current.Resources.Add("PromoSiteLink", Properties.Resources.PromoSiteLink);
            Application.Current.Resources.Add("UpdateLink", Properties.Resources.UpdateLink);
            Application.Current.Resources.Add("MtcLink", Properties.Resources.MtcLink);
        }

        /// <summary>
        /// The access levels that the views offer; DeviceUserPrivilege fills the list once.
        /// </summary>
        public static List<DeviceUserPrivilege> AccessLevelList => DeviceUserPrivilege.AccessLevelList;
    }
}
