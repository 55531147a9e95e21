/*
 * Builds the application's dependency-injection container once, in the static constructor. Each
 * view model is then exposed as a property that resolves it from Ioc.Default, so XAML bindings can
 * reach it through a locator instance. The static constructor also copies text and link strings
 * from the project resources into the application's resource dictionary and fills the static list
 * of device access levels. This setup runs the first time the class is used, so
 * Application.Current must already exist by then. Most registrations are singletons, so every
 * locator instance hands out the same objects.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using TimeClock.Data;
using TimeClock.Model.Edit;
using TimeClock.Model.eSSL;
using TimeClock.Model.Validators;
using TimeClock.ViewModels.CustomValidations;
using TimeClockAdmin.Model;
using TimeClockAdmin.Services;
using TimeClockAdmin.ViewModels;


namespace TimeClockAdmin.ViewModel
{
    public class ViewModelLocator : ObservableRecipient
    {
        static ViewModelLocator()
        {
            // Ioc.Default can be configured only once, and the static constructor ensures that by
            // running once. AddBellScheduleViewModel is the only transient registration; every
            // other service is a shared singleton. The logger is created here, so NLog names it
            // after this class.
            Ioc.Default.ConfigureServices(
                new ServiceCollection()
                // Logger for all services and viewModels
                .AddSingleton<ILogger>(LogManager.GetCurrentClassLogger())
                .AddSingleton<IDeviceDataService, DeviceDataService>()
                .AddSingleton<IDialogService, WpfDialogService>()
                .AddSingleton<INavigationService, NavigationService>()
                .AddSingleton<MainViewModel>()
                // Status viewModels
                .AddSingleton<DeviceConnectionViewModel>()
                .AddSingleton<DeviceInfoViewModel>()
                // Configuration viewModels
                .AddSingleton<DeviceSettingsViewModel>()
                .AddSingleton<DateTimeViewModel>()
                .AddSingleton<DeviceNetworkViewModel>()
                .AddSingleton<BellScheduleViewModel>()
                .AddTransient<AddBellScheduleViewModel>()
                .AddSingleton<WorkCodesViewModel>()
                .AddSingleton<AddWorkCodeViewModel>()
                .AddSingleton<DeviceUsersViewModel>()
                .AddSingleton<AddUserViewModel>()
                .AddSingleton<AdminLogsViewModel>()
                .AddSingleton<AttLogsViewModel>()
                .AddSingleton<AdminToolsViewModel>()
                .AddSingleton<DeviceCardFormatsViewModel>()
                .AddSingleton<OptionCompareViewModel>()
        .BuildServiceProvider());

            // Runs after the container is built. Each key is added with Add, so a key already
            // present in the application's resources makes this throw.
            SetResources();

            // Device privilege codes offered for users are 0 to 4 and 14; the boolean argument is
            // false only for 3 and 14, the two admin levels.
            AccessLevelList = new List<DeviceUserPrivilege>();
            AccessLevelList.Add(new DeviceUserPrivilege(0, "User", true));
            AccessLevelList.Add(new DeviceUserPrivilege(1, "Enroller / User Defined 1", true));
            AccessLevelList.Add(new DeviceUserPrivilege(2, "User Defined 2", true));
            AccessLevelList.Add(new DeviceUserPrivilege(3, "Admin", false));
            AccessLevelList.Add(new DeviceUserPrivilege(4, "User Defined 4", true));
            AccessLevelList.Add(new DeviceUserPrivilege(14, "Admin 14", false));
        }
        /// <summary>
        /// Wraps the default settings object in a new AppSettings on every call.
        /// </summary>
        protected TimeClock.ViewModels.AppSettings GetSettings()
        {
            return new TimeClock.ViewModels.AppSettings(Properties.Settings.Default);
        }
        /// <summary>
        /// Filled in the static constructor and shared by every locator instance.
        /// </summary>
        public static List<DeviceUserPrivilege> AccessLevelList { get; private set; }
        /// <summary>
        /// Gets the MainViewModel instance in a non-static way.
        /// </summary>
        public MainViewModel Main => Ioc.Default.GetService<MainViewModel>();
        /// <summary>
        /// Each of these properties resolves from the container on every read and returns null if
        /// the type is not registered.
        /// </summary>
        public DeviceConnectionViewModel DeviceConnection => Ioc.Default.GetService<DeviceConnectionViewModel>();
        public DeviceInfoViewModel DeviceInfo => Ioc.Default.GetService<DeviceInfoViewModel>();

        // Configuration
        public DeviceSettingsViewModel DeviceSettings => Ioc.Default.GetService<DeviceSettingsViewModel>();
        public DeviceNetworkViewModel DeviceNetwork => Ioc.Default.GetService<DeviceNetworkViewModel>();
        public DateTimeViewModel DateTime => Ioc.Default.GetService<DateTimeViewModel>();
        public DeviceCardFormatsViewModel DeviceCardFormats => Ioc.Default.GetService<DeviceCardFormatsViewModel>();
        public BellScheduleViewModel BellSchedule => Ioc.Default.GetService<BellScheduleViewModel>();
        /// <summary>
        /// Registered as transient, so every read of this property creates a new instance.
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
        /// Copies string resources into Application.Current.Resources under the same names, so XAML
        /// can refer to them as resources.
        /// </summary>
        static void SetResources()
        {
            System.Windows.Application.Current.Resources.Add("AboutLink", Properties.Resources.AboutLink);
            System.Windows.Application.Current.Resources.Add("ContactUsLink", Properties.Resources.ContactUsLink);
            System.Windows.Application.Current.Resources.Add("FeatureRequestLink", Properties.Resources.FeatureRequestLink);
            System.Windows.Application.Current.Resources.Add("HeaderTitle", Properties.Resources.HeaderTitle);
            System.Windows.Application.Current.Resources.Add("HelpLink", Properties.Resources.HelpLink);
            System.Windows.Application.Current.Resources.Add("ManagerType", Properties.Resources.ManagerType);
            System.Windows.Application.Current.Resources.Add("NetworkLabel", Properties.Resources.NetworkLabel);
            System.Windows.Application.Current.Resources.Add("ProductMainSiteLink", Properties.Resources.ProductMainSiteLink);
            System.Windows.Application.Current.Resources.Add("promo", Properties.Resources.promo);
            System.Windows.Application.Current.Resources.Add("PromoSiteLink", Properties.Resources.PromoSiteLink);
            System.Windows.Application.Current.Resources.Add("UpdateLink", Properties.Resources.UpdateLink);
            System.Windows.Application.Current.Resources.Add("MtcLink", Properties.Resources.MtcLink);
        }
    }
}
