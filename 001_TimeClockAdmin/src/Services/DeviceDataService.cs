/*
 * Puts one ZK time-clock device object behind async calls for the admin program. Through it the
 * program reads device info and settings, changes options, network, Wi-Fi and web server setup,
 * date and time, users, biometrics, bells, work codes, logs, files and firmware. Nearly every
 * public method moves its blocking device calls onto the thread pool with Task.Factory.StartNew,
 * connects with the shared Connection, does its work and disconnects, most often in a finally
 * block. All methods share the single _Device built in the constructor, and Connection must be set
 * before any of them runs. Network, Wi-Fi and web server writes set RebootRequired, which Reboot
 * clears once the device reboot call returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using Galderex.Devices.ZK;
using Galderex.Devices.ZK.CardFormat;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System.Threading.Tasks;
using TimeClockAdmin.DTO;
using TimeClockAdmin.Model;

namespace TimeClockAdmin.Services;

/// <summary>
/// Apart from RebootRequired and the DeviceUsers property, no state is kept between calls; each
/// async operation opens and closes its own connection on the shared device object.
/// </summary>
public class DeviceDataService : DataServiceBase, IDeviceDataService
{
    private readonly ILogger _Logger;
    /// <summary>
    /// Created once per service and reused by every call; each operation connects it, uses it and
    /// disconnects it again rather than holding a connection open.
    /// </summary>
    private readonly IDevice _Device;
    
    private DeviceUserModelList deviceUsers;
    public DeviceUserModelList DeviceUsers { get => deviceUsers; set => deviceUsers=value; }

    /// <summary>
    /// Builds the ZKDevice here from the same logger rather than taking one in, so the device
    /// object lives exactly as long as this service.
    /// </summary>
    public DeviceDataService(ILogger logger)
    {
        _Logger = logger;
        _Device = new ZKDevice(_Logger);
    }

    /// <summary>
    /// Set to true by the Ethernet, Wi-Fi, Wi-Fi credential and web server writers only after all
    /// their writes succeed, and cleared by Reboot; a new service starts with false.
    /// </summary>
    public bool RebootRequired { get; private set; }
    
    public List<ZKDateFormat> DateFormatList => ZKDateFormat.GetAllDateFormats();

    /// <summary>
    /// Passed to every Connect call; only GetDateAndTimeInfoAsync checks it for null before use,
    /// and the other methods hand it to the device as it is.
    /// </summary>
    public IConnection Connection { get; set; }
    
    /// <summary>
    /// Needs no connection. Any exception from the search is swallowed and turns into an empty
    /// collection, so an empty result can mean either that no device answered or that the search
    /// failed.
    /// </summary>
    public async Task<ObservableCollection<string>> SearchDevicesAsync() 
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                return new ObservableCollection<string>(_Device.SearchDevice());
            }
            catch
            {
                return new ObservableCollection<string>();
            }
        });
    }
    
    /// <summary>
    /// Clears RebootRequired only when the reboot call returns normally; if Connect or Reboot
    /// throws, the flag keeps its value and the exception reaches the caller after Disconnect runs.
    /// </summary>
    public async Task Reboot()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.Reboot();
                RebootRequired = false;
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Switches the device back on, the same step that UpdateDeviceUsersAsync and
    /// UpdateWorkCodesAsync take in their finally blocks after disabling it for a batch.
    /// </summary>
    public async Task EnableDevice()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.Enable();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Reads identity, capacity, option and network data over one connection into a new
    /// DeviceInfoModel. After the identity block, each read has its own try/catch, so a failing or
    /// unsupported read affects only its own field and the rest are still read. The model is filled
    /// by the background task and returned once that task completes.
    /// </summary>
    public async Task<DeviceInfoModel> GetDeviceInfoAsync()
    {
        // Created outside the task so the lambda can fill it and the method can return it after
        // the await.
        var info = new DeviceInfoModel();
        await Task.Factory.StartNew(() =>
        {
            try
            {
                // The identity properties read next are valid only after ConnectAndInitialize.
                // This call and those reads are not guarded, so a failure here ends the read.
                _Device.ConnectAndInitialize(Connection);
                info.SerialNumber = _Device.SerialNumber;
                info.ZkModel = _Device.ZKDeviceModel;
                info.DeviceName = _Device.DeviceName;
                info.DeviceGeneration = _Device.DeviceGeneration;
                info.FirmwareVersion = _Device.FirmwareVersion;
                info.SDKVersion = _Device.SDKVersion;
                info.PlatformVersion = _Device.PlatformVersion;

                info.HasCardReader = _Device.HasCardReader;
                info.HasFaceReader = _Device.HasFaceReader;
                info.HasPalmReader = _Device.HasPalmReader;
                info.HasFingerprintReader = _Device.HasFingerprintReader;

                info.FaceAlgVersion = _Device.FaceAlgVersion;
                info.PalmAlgVersion = _Device.PalmAlgVersion;
                info.FingerprintAlgVersion = _Device.FingerprintAlgVersion;

                // Failed count reads are set to null explicitly, which keeps them apart from a
                // real count of zero.
                try
                {
                    info.TotalUsers = _Device.GetUserCount();
                }
                catch
                {
                    info.TotalUsers = null;
                }
                try
                {
                    info.MaximumUsers = _Device.GetMaxUserAllowed();
                }
                catch
                {
                    info.MaximumUsers = null;
                }

                try
                {
                    // TemplateLimits is read again for faces below; a failure on either read nulls
                    // only its own field.
                    info.MaximumFingerprints = _Device.TemplateLimits.FingerprintCount;
                }
                catch
                {
                    info.MaximumFingerprints = null;
                }
                try
                {
                    // The fingerprint total comes from the FPCount system option as text.
                    // int.Parse throws on a null, empty or non-numeric reply, and the catch turns
                    // that into null; a reply of "120" gives 120. FaceCount below is read the same
                    // way.
                    info.TotalFingerprints = int.Parse(_Device.GetSysOption("FPCount"));
                }
                catch
                {
                    info.TotalFingerprints = null;
                }
                try
                {
                    info.MaximumFaces = _Device.TemplateLimits.FaceCount;
                }
                catch
                {
                    info.MaximumFaces = null;
                }
                try
                {
                    info.TotalFaces = int.Parse(_Device.GetSysOption("FaceCount"));
                }
                catch
                {
                    info.TotalFaces = null;
                }
            
                try
                {
                    // Reads whose catch is left empty keep whatever value DeviceInfoModel gives
                    // the field by default, unlike the counts above, which are set to null.
                    info.MaxIdLength = _Device.GetMaxUserIdLength();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.AlphanumericIdEnabled = _Device.GetAlphanumericIdEnabled();
                }
                catch
                {
                    // empty
                }
            
                try
                {
                    info.TotalLogs = _Device.GetAttLogCount();
                }
                catch
                {
                    info.TotalLogs = null;
                }
                try
                {
                    info.TotalSuperLogs = _Device.GetSuperLogCount();
                }
                catch
                {
                    // empty
                }
            
                try
                {
                    info.MaximumLogs = _Device.GetMaxAttLogAllowed();
                }
                catch
                {
                    info.MaximumLogs = null;
                }

                try
                {
                    info.Volume = _Device.GetVolume();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.MustInputUserID = _Device.GetUserMustInputEnrollID();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.PowerButtonEnabled = _Device.GetPowerButtonEnabled();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.Language = _Device.GetLanguage();
                }
                catch
                {
                    // empty
                }

                try
                {
                    info.PunchStateMode = _Device.GetPunchStateModeOption();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.PunchStateTimeout = _Device.GetPunchStateTimeoutOption();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.PunchStateRequired = _Device.GetPunchStateRequiredOption();
                }
                catch
                {
                    // empty
                }
            
                try
                {
                    info.F1Key = _Device.GetF1KeyMapping();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.F2Key = _Device.GetF2KeyMapping();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.F3Key = _Device.GetF3KeyMapping();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.F4Key = _Device.GetF4KeyMapping();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.F5Key = _Device.GetF5KeyMapping();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.F6Key = _Device.GetF6KeyMapping();
                }
                catch
                {
                    // empty
                }

                try
                {
                    info.FingerprintThreshold1toN = _Device.GetFingerprintThreshold1toN();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.FingerprintThreshold1to1 = _Device.GetFingerprintThreshold1to1();
                }
                catch
                {
                    // empty
                }
                try
                {
                    // Reads FPSensitivity as text, parses it to an int, casts that to the ZK
                    // sensitivity enum and maps it to the program's enum;
                    // SetFingerprintSensorSensitivity writes the same option the other way. A
                    // non-numeric reply throws in int.Parse and leaves the field at its default.
                    info.FingerprintSensitivity = Mapper.FromZkEnum((ZKFingerprintSensorSensitivity)int.Parse(_Device.GetSysOption("FPSensitivity")));
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.PalmThreshold1toN = _Device.GetPalmThreshold1toN();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.PalmThreshold1to1 = _Device.GetPalmThreshold1to1();
                }
                catch
                {
                    // empty
                }

                try
                {
                    // Stored as the number's string form, so a baud rate of 115200 becomes
                    // "115200".
                    info.BaudRate = _Device.GetBaudRate().ToString();
                }
                catch
                {
                    // empty
                }
            
                try
                {
                    info.CardReaderType = Mapper.FromZkEnum(_Device.GetCardReaderType());
                }
                catch
                {
                    // empty
                }

                try
                {
                    info.PalmEnabled = _Device.GetPalmEnabled();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.FingerprintEnabled = _Device.GetFingerprintEnabled();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.FaceEnabled = _Device.GetFaceEnabled();
                }
                catch
                {
                    // empty
                }

                try
                {
                    info.BellEnabled = _Device.IsBellEnabled();
                }
                catch
                {
                    // empty
                }
                try
                {
                    info.BellDelay = _Device.GetBellDelay();
                }
                catch
                {
                    // empty
                }

                try
                {
                    // Unlike the other option reads, a failure here writes an explicit 0 rather
                    // than null or leaving the default.
                    info.MinTimeBetweenRegistrations = _Device.GetMinTimeBetweenRegistrations();
                } 
                catch
                {
                    info.MinTimeBetweenRegistrations = 0;
                }

                // These helpers never call Connect; they read through the connection opened above,
                // which is why they run inside this task before the finally block disconnects. If
                // GetWiFiSettings throws, GetWebServerSettings is not reached.
                info.EthernetNetworkSettings = GetEthernetNetworkSettings();
                info.WiFiNetworkSettings = GetWiFiNetworkSettings();
                info.WiFiSettings = GetWiFiSettings();
                info.WebServerSettings = GetWebServerSettings();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
        return info;
    }

    /// <summary>
    /// Reads Ethernet settings from an already connected device and never calls Connect itself, so
    /// the caller must hold a connection, as GetDeviceInfoAsync does. Each field falls back on
    /// failure: the IP type to its enum default, text fields to an empty string and the port to
    /// 4370.
    /// </summary>
    public NetworkSetting GetEthernetNetworkSettings()
    {
        var net = new NetworkSetting();
        try
        {
            net.IpType = _Device.GetEthernetIpType();
        }
        catch
        {
            net.IpType = default(IpType);
        }
        try
        {
            net.Ip = _Device.GetEthernetIPAddress();
        }
        catch
        {
            net.Ip = "";
        }
        try
        {
            // Port, DNS1 and DNS2 come from the same getters for Ethernet and Wi-Fi, so both
            // settings objects carry the same values for them.
            net.Port = _Device.GetPort();
        }
        catch
        {
            net.Port = 4370;
        }
        try
        {
            net.Gateway = _Device.GetEthernetGateway();
        }
        catch
        {
            net.Gateway = "";
        }
        try
        {
            net.NetMask = _Device.GetEthernetNetMask();
        }
        catch
        {
            net.NetMask = "";
        }
        try
        {
            net.Dns1 = _Device.GetDns1();
        }
        catch
        {
            net.Dns1 = "";
        }
        try
        {
            net.Dns2 = _Device.GetDns2();
        }
        catch
        {
            net.Dns2 = "";
        }
        try
        {
            net.MacAddress = _Device.GetMACAddress();
        }
        catch
        {
            net.MacAddress = "";
        }

        return net;
    }

    /// <summary>
    /// Mirrors GetEthernetNetworkSettings for the Wi-Fi interface and needs the same open
    /// connection. It reads no MAC address, so MacAddress keeps whatever value a new NetworkSetting
    /// starts with.
    /// </summary>
    public NetworkSetting GetWiFiNetworkSettings()
    {
        var net = new NetworkSetting();
        try
        {
            net.IpType = _Device.GetWiFiIpType();
        }
        catch
        {
            net.IpType = default(IpType);
        }
        try
        {
            net.Ip = _Device.GetWiFiIPAddress();
        }
        catch
        {
            net.Ip = "";
        }
        try
        {
            net.Port = _Device.GetPort();
        }
        catch
        {
            net.Port = 4370;
        }
        try
        {
            net.Gateway = _Device.GetWiFiGateway();
        }
        catch
        {
            net.Gateway = "";
        }
        try
        {
            net.NetMask = _Device.GetWiFiNetMask();
        }
        catch
        {
            net.NetMask = "";
        }
        try
        {
            net.Dns1 = _Device.GetDns1();
        }
        catch
        {
            net.Dns1 = "";
        }
        try
        {
            net.Dns2 = _Device.GetDns2();
        }
        catch
        {
            net.Dns2 = "";
        }

        return net;
    }

    /// <summary>
    /// Needs an open connection like the network readers. Enabled falls back to false, and SSID and
    /// password fall back to empty strings, when their reads fail.
    /// </summary>
    public WiFiSetting GetWiFiSettings()
    {
        var wifi = new WiFiSetting();
        // This read has no fallback. If it throws, GetWiFiSettings and the GetDeviceInfoAsync that
        // calls it fail.
        wifi.Installed = _Device.GetWiFiInstalled();
        try
        {
            wifi.Enabled = _Device.GetWiFiEnabled();
        }
        catch
        {
            wifi.Enabled = false;
        }
        try
        {
            wifi.SSID = _Device.GetWiFiSSID();
        }
        catch
        {
            wifi.SSID = "";
        }
        try
        {
            wifi.Password = _Device.GetWiFiPassword();
        }
        catch
        {
            wifi.Password = "";
        }
        
        return wifi;
    }

    /// <summary>
    /// Fills every field through ExecuteInTry, so each failed read takes the default given beside
    /// it: false for flags, null for addresses and the URL, 0 for ports and WebServerMode.Unknow
    /// for the mode. A mode read as Unknow and saved back through SetWebServerSettings takes its
    /// else branch and clears the web server setting.
    /// </summary>
    public WebServerSetting GetWebServerSettings()
    {
        var web = new WebServerSetting()
        {
            Enabled = ExecuteInTry(() => _Device.GetWebServerEnabled(), false),
            SslEnabled = ExecuteInTry(() => _Device.GetSslEnabled(), false),
            ServerMode = ExecuteInTry(() => _Device.GetWebServerMode(), WebServerMode.Unknow),
            ServerIp = ExecuteInTry(() => _Device.GetServerIp(), null),
            ServerUrl = ExecuteInTry(() => _Device.GetServerUrl(), null),
            ServerPort = ExecuteInTry(() => _Device.GetServerPort(), 0),
            ProxyServerEnabled = ExecuteInTry(() => _Device.GetProxyServerEnabled(), false),
            ProxyServerIp = ExecuteInTry(() => _Device.GetProxyServerIp(), null),
            ProxyServerPort = ExecuteInTry(() => _Device.GetProxyServerPort(), 0),
        };  

        return web;
    }

    /// <summary>
    /// Runs the read and returns its value, or the given default when it throws; the exception is
    /// dropped without logging. With no default passed, T's own default is used, such as null for a
    /// string or 0 for an int.
    /// </summary>
    private T ExecuteInTry<T>(Func<T> tryAction, T defaultValue = default)
    {
        try
        {
            return tryAction.Invoke();
        }
        catch
        {
            return defaultValue;
        }
    }
    
    /// <summary>
    /// Reads four settings over one connection and collects every failure message instead of
    /// stopping at the first. If any read failed, it throws one exception that lists them all,
    /// after disconnecting, so the caller gets either a fully read model or an exception. If the
    /// volume and the 1:1 threshold reads both fail, the message holds two lines, one for each.
    /// </summary>
    public async Task<DeviceSettingsModel> GetDeviceSettingsAsync()
    {
        var settings = new DeviceSettingsModel();
        await Task.Factory.StartNew(() =>
        {
            string errors = string.Empty;
                
            _Device.Connect(Connection);
            try
            {
                settings.Volume = _Device.GetVolume();
            }
            catch (Exception ex)
            {
                errors += $"{ex.Message}\n";
            }
            
            try
            {
                settings.MustInputUserID = _Device.GetUserMustInputEnrollID();
            }
            catch (Exception ex)
            {
                errors += $"{ex.Message}\n";
            }
            
            try
            {
                settings.Threshold1to1 = _Device.GetFingerprintThreshold1to1();
            }
            catch (Exception ex)
            {
                errors += $"{ex.Message}\n";
            }
            try
            {
                settings.Threshold1toN = _Device.GetFingerprintThreshold1toN();
            }
            catch (Exception ex)
            {
                errors += $"{ex.Message}\n";
            }
            
            _Device.Disconnect();

            // errors gains text only inside a catch, always ending in a newline, so it stays empty
            // exactly when every read succeeded.
            if (!string.IsNullOrWhiteSpace(errors))
            {
                throw new Exception($"Some error occurred while retrieving _Device settings:\n{errors}");
            }
        });
        return settings;
    }

    /// <summary>
    /// This and the setters that follow share one pattern: connect, make one device call, then
    /// disconnect in finally. An exception from Connect or from the setter reaches the caller
    /// through the awaited task.
    /// </summary>
    public async Task SetDeviceVolume(int volume)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetVolume(volume);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Maps the program's card reader type to the ZK enum before writing; GetDeviceInfoAsync maps
    /// the other way when reading.
    /// </summary>
    public async Task SetCardReaderType(CardReaderType type)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetCardReaderType(Mapper.ToZkEnum(type));
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    public async Task SetPalmReaderEnabled(bool enabled)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetPalmEnabled(enabled);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetFingerprintReaderEnabled(bool enabled)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetFingerprintEnabled(enabled);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetFaceReaderEnabled(bool enabled)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetFaceEnabled(enabled);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetMustInputUserId(bool must)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetUserMustInputEnrollID(must);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Takes the ZK language enum directly, with no Mapper step, unlike the card reader and
    /// sensitivity setters.
    /// </summary>
    public async Task SetDeviceLanguage(ZKLanguage lang)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetLanguage(lang);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetFingerprintThreshold1to1(int threshold)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetFingerprintThreshold1to1(threshold);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetFingerprintThreshold1toN(int threshold)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetFingerprintThreshold1toN(threshold);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Writes the sensitivity through the generic FPSensitivity system option as the integer value
    /// of the mapped ZK enum. This is the same option GetDeviceInfoAsync parses when reading it
    /// back.
    /// </summary>
    public async Task SetFingerprintSensorSensitivity(FingerprintSensorSensitivity sensitivity)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetSysOption("FPSensitivity", ((int)Mapper.ToZkEnum(sensitivity)).ToString());
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetPalmThreshold1to1(int threshold)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetPalmThreshold1to1(threshold);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    public async Task SetPalmThreshold1toNAsync(int threshold)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetPalmThreshold1toN(threshold);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Sends the mode's Value, the timeout and the required flag in one device call, so all three
    /// are written together.
    /// </summary>
    public async Task SetPunchStateAsync(PunchStateTypeModel punchState, int timeout, bool required)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetPunchStateOptions(punchState.Value, timeout, required);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetMaxUserIdLength(long length)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetMaxUserIdLength(length);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetPowerButtonEnabled(bool enable)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetPowerButtonEnabled(enable);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetMinTimeBetweenRegistrations(int minTimeBetweenRegistrations)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetMinTimeBetweenRegistrations(minTimeBetweenRegistrations);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Returns the admin log list as the device object hands it back; no filtering or mapping
    /// happens here.
    /// </summary>
    public async Task<List<ZKAdminLog>> DownloadSuperLogsAsync()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetAllSuperLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task ClearSuperLogsAsync()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.DeleteAllSuperLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Does the same as GetAllAttendanceLogsAsync further down, and ClearAttendanceLogsAsync
    /// likewise matches DeleteAttendanceLogsAsync.
    /// </summary>
    public async Task<List<ZKAttendanceLog>> DownloadAttendanceLogsAsync()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetAllAttendanceLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task ClearAttendanceLogsAsync()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.DeleteAllAttendanceLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Reads the clock, the date format and the 12/24-hour setting over one connection, and records
    /// for each part whether it was read. Failures do not throw; their messages go into info.Errors
    /// and the matching Retrieved flag is set to false, so the caller gets a partly filled model.
    /// Connection is checked for null before any thread-pool work starts, so that error is raised
    /// on the calling side.
    /// </summary>
    public async Task<DeviceDateTimeModel> GetDateAndTimeInfoAsync()
    {
        if (Connection == null)
        {
            throw new Exception("_Device connection was not set");
        }
        
        var info = new DeviceDateTimeModel();
        await Task.Factory.StartNew(() =>
        {
            _Device.Connect(Connection);

            try
            {
                info.DateAndTime = _Device.GetDateTime();
                // The flag is set only after GetDateTime returns, so a false flag always comes
                // with a message in Errors.
                info.DateAndTimeRetrieved = true;
            }
            catch (Exception ex)
            {
                info.DateAndTimeRetrieved = false;
                // Appending to a null string in C# treats it as empty, so the first failure
                // message starts the text whatever Errors held before.
                info.Errors += $"{ex.Message}\n";
            }
            try
            {
                info.DateFormat = _Device.GetDateFormat();
                info.DateFormatRetrieved = true;
            }
            catch (Exception ex)
            {
                info.DateFormatRetrieved = false;
                info.Errors += $"{ex.Message}\n";
            }
            try
            {
                // The device stores an AM/PM flag, so the 24-hour value is its negation: AM/PM on
                // gives TimeFormat24 false. Set24HrFormat applies the same inversion when writing.
                info.TimeFormat24 = !_Device.GetAMPMSetting();
                info.TimeFormatRetrieved = true;
            }
            catch (Exception ex)
            {
                info.TimeFormatRetrieved = false;
                info.Errors += $"{ex.Message}\n";
            }

            _Device.Disconnect();
        });
        return info;
    }
    
    public async Task<DateTime> GetDateAndTimeAsync() 
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetDateTime();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Writes the given time twice over the same connection, then reads the clock back and returns
    /// the device's own value rather than dt.
    /// </summary>
    public async Task<DateTime> SetDateAndTimeAsync(DateTime dt) 
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetDateTime(dt);
                _Device.SetDateTime(dt);
                return _Device.GetDateTime();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Runs the synchronous writer on the thread pool; the Wi-Fi network, Wi-Fi credential and web
    /// server Async wrappers below do the same.
    /// </summary>
    public async Task SetDeviceEthernetNetworkSettingsAsync(NetworkSetting settings)
    {
        await Task.Factory.StartNew(() =>
        {
            SetDeviceEthernetNetworkSettings(settings);
        });
    }

    /// <summary>
    /// For a static address it writes DNS, gateway, mask and IP before the IP type; for any other
    /// type only the type is written, and this call leaves the stored addresses untouched. A blank
    /// DNS1 is skipped. RebootRequired is set only after every write has succeeded.
    /// </summary>
    private void SetDeviceEthernetNetworkSettings(NetworkSetting settings)
    {
        _Device.Connect(Connection);

        try
        {
            if (settings.IpType == IpType.Static)
            {
                if (!string.IsNullOrWhiteSpace(settings.Dns1))
                {
                    _Device.SetDns1(settings.Dns1);
                }
                // DNS2 is written only on ZKTechnologyNew devices. On other devices it is
                // skipped silently, not reported.
                if (!string.IsNullOrWhiteSpace(settings.Dns2) && _Device.DeviceGeneration == ZKDeviceGeneration.ZKTechnologyNew)
                {
                    _Device.SetDns2(settings.Dns2);
                }
                _Device.SetEthernetGateway(settings.Gateway);
                _Device.SetEthernetNetMask(settings.NetMask);
                _Device.SetEthernetIPAddress(settings.Ip);
            }

            // Written last in both cases, after any address fields.
            _Device.SetEthernetIpType(settings.IpType);

            RebootRequired = true;
        }
        finally
        {
            _Device.Disconnect();
        }
    }
    
    public async Task SetDeviceWiFiNetworkSettingsAsync(NetworkSetting settings)
    {
        await Task.Factory.StartNew(() =>
        {
            SetDeviceWiFiNetworkSettings(settings);
        });
    }
    
    /// <summary>
    /// Takes the same steps as the Ethernet writer, but with the Wi-Fi gateway, mask, address and
    /// type setters; DNS1 and DNS2 go through the same SetDns1 and SetDns2 calls that the Ethernet
    /// writer uses.
    /// </summary>
    private void SetDeviceWiFiNetworkSettings(NetworkSetting settings)
    {
        _Device.Connect(Connection);

        try
        {
            if (settings.IpType == IpType.Static)
            {
                if (!string.IsNullOrWhiteSpace(settings.Dns1))
                {
                    _Device.SetDns1(settings.Dns1);
                }
                if (!string.IsNullOrWhiteSpace(settings.Dns2) && _Device.DeviceGeneration == ZKDeviceGeneration.ZKTechnologyNew)
                {
                    _Device.SetDns2(settings.Dns2);
                }
                _Device.SetWiFiGateway(settings.Gateway);
                _Device.SetWiFiNetMask(settings.NetMask);
                _Device.SetWiFiIPAddress(settings.Ip);
            }

            _Device.SetWiFiIpType(settings.IpType);

            RebootRequired = true;
        }
        finally
        {
            _Device.Disconnect();
        }
    }

    public async Task SetDeviceWiFiSettingsAsync(WiFiSetting settings)
    {
        await Task.Factory.StartNew(() =>
        {
            SetDeviceWiFiSettings(settings);
        });
    }

    /// <summary>
    /// Enabled and SSID are always written. The password is written only when it is not blank, so a
    /// save with an empty password leaves the device's stored password untouched by this call.
    /// </summary>
    private void SetDeviceWiFiSettings(WiFiSetting settings)
    {
        _Device.Connect(Connection);

        try
        {
            _Device.SetWiFiEnabled(settings.Enabled);
            _Device.SetWiFiSSID(settings.SSID);
            if (!string.IsNullOrWhiteSpace(settings.Password))
            {
                _Device.SetWiFiPassword(settings.Password);
            }

            RebootRequired = true;
        }
        finally
        {
            _Device.Disconnect();
        }
    }

    public async Task SetWebServerSettingsAsync(WebServerSetting settings)
    {
        await Task.Factory.StartNew(() =>
        {
            SetWebServerSettings(settings);
        });
    }

    /// <summary>
    /// Enables or disables the server first, then writes the address by mode: IP and port for Ip,
    /// URL and port for Url, and a clear for any other mode. SSL and the proxy flag, IP and port
    /// are always written, even when the proxy is off, so a null proxy IP from an earlier failed
    /// read is sent back as it is.
    /// </summary>
    private void SetWebServerSettings(WebServerSetting settings)
    {
        _Device.Connect(Connection);

        try
        {
            _Device.SetWebServerEnabled(settings.Enabled);

            if (settings.ServerMode == WebServerMode.Ip)
            {
                _Device.SetWebServerIpAndPort(settings.ServerIp, settings.ServerPort);
            }
            else if (settings.ServerMode == WebServerMode.Url)
            {
                _Device.SetWebServerUrlAndPort(settings.ServerUrl, settings.ServerPort);
            }
            else
            {
                _Device.ClearWebServer();
            }

            _Device.SetSslEnabled(settings.SslEnabled);

            _Device.SetProxyServerEnabled(settings.ProxyServerEnabled);
            _Device.SetProxyServerIp(settings.ProxyServerIp);
            _Device.SetProxyServerPort(settings.ProxyServerPort);

            RebootRequired = true;
        }
        finally
        {
            _Device.Disconnect();
        }
    }
    
    public async Task SetDateFormat(ZKDateFormat dateFormat)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetDateFormat(dateFormat);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// The parameter is inverted before writing: passing true for 24-hour time writes AM/PM off.
    /// </summary>
    public async Task Set24HrFormat(bool timeFormat24Hours)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetAMPMSetting(!timeFormat24Hours);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Reads all users over one connection and maps them into a new DeviceUserModelList for the
    /// caller.
    /// </summary>
    public async Task<DeviceUserModelList> GetDeviceUsersAsync()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                var users = _Device.GetAllUsers();
                return new DeviceUserModelList(Mapper.ToDeviceUsersModel(users));
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Does not connect and does not use the thread pool; it returns whatever progress string the
    /// shared device object gives at the moment of the call.
    /// </summary>
    public string GetDeviceUserDownloadProgress()
    {
        return _Device.GetAllUsersProgress();
    }
    
    /// <summary>
    /// Disables the device for the whole batch and re-enables it in finally, so the device is
    /// switched back on even if a write fails part way. New users are added and existing ones
    /// updated; if one call throws, the users after it are not sent.
    /// </summary>
    public async Task UpdateDeviceUsersAsync(DeviceUserModelList deviceUsers)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.Disable();

                foreach (var user in deviceUsers)
                {
                    if (user.IsNew)
                    {
                        _Device.AddUser(user.DeviceUser);
                    }
                    else
                    {
                        _Device.UpdateUser(user.DeviceUser);
                    }
                }
            }
            finally
            {
                _Device.Enable();
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Deletes the selected users from the device and removes them from the list. It walks a clone
    /// so that removing from deviceUsers inside the loop does not change the sequence being
    /// enumerated. Users marked new skip the device call and are only removed from the list. It
    /// needs a SynchronizationContext on the calling thread, since every removal goes through Send
    /// on the captured one.
    /// </summary>
    public async Task DeleteDeviceUsersAsync(DeviceUserModelList deviceUsers)
    {
        // The list may be bound to a view, so it is changed only on the thread that called.
        var context = SynchronizationContext.Current;
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);

                var selectedUsers = deviceUsers.Clone().Where(u => u.Selected);
                foreach (var user in selectedUsers)
                {
                    if (!user.IsNew)
                    {
                        _Device.DeleteUser(user.DeviceUser);
                    }

                    // Send blocks this worker until the removal has run on the caller's context,
                    // so each user leaves the list right after its device delete, in order.
                    context.Send(_ => deviceUsers.Remove(user), null);
                }
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Adds one user without disabling the device, unlike the batch update above.
    /// </summary>
    public async Task AddDeviceUserAsync(DeviceUserModel deviceUser)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.AddUser(deviceUser.DeviceUser);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Waits 500 ms before connecting. The token is passed only to the enroll call, not to the
    /// delay, so a cancellation during the wait does not cut the wait short.
    /// </summary>
    public async Task AddFingerprintAsync(DeviceUserModel deviceUser, int fingerprintNum, CancellationToken cancellationToken)
    {
        await Task.Delay(500);
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.EnrollFingerprint(deviceUser.DeviceUser, fingerprintNum, false, cancellationToken);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Uses the same 500 ms wait and token handling as AddFingerprintAsync, for a palm;
    /// AddFaceAsync below does the same for a face.
    /// </summary>
    public async Task AddPalmAsync(DeviceUserModel deviceUser, CancellationToken cancellationToken)
    {
        await Task.Delay(500);
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.EnrollPalm(deviceUser.DeviceUser, cancellationToken);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task AddFaceAsync(DeviceUserModel deviceUser, CancellationToken cancellationToken)
    {
        await Task.Delay(500);
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.EnrollFace(deviceUser.DeviceUser, cancellationToken);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Opens its own connection for this one read, while GetDeviceInfoAsync reads the same value
    /// alongside its other reads.
    /// </summary>
    public async Task<bool> IsBellEnabled()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.IsBellEnabled();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task EnableBell()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.EnableBell();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task DisableBell()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.DisableBell();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task<int> GetBellDelay()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetBellDelay();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// The value goes to the device unchanged; no range check happens here.
    /// </summary>
    public async Task SetBellDelay(int seconds)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetBellDelay(seconds);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Copies each device schedule field by field into a new BellSchedule and maps its type.
    /// Enabled is copied as the device reports it, but MapingBellSchedule writes true, so a
    /// schedule read as disabled and saved back through AddBellScheduleAsync is stored as enabled.
    /// </summary>
    public async Task<ObservableCollection<BellSchedule>> GetBellSchedule()
    {
        return await Task.Factory.StartNew(() =>
        {
            var bellSchedules = new ObservableCollection<BellSchedule>();
            try
            {
                _Device.Connect(Connection);
                var schedules = _Device.GetAllBellSchedules();

                foreach (var s in schedules)
                {
                    bellSchedules.Add(new BellSchedule()
                    {
                        Monday = s.Monday,
                        Tuesday = s.Tuesday,
                        Wednesday = s.Wednesday,
                        Thursday = s.Thursday,
                        Friday = s.Friday,
                        Saturday = s.Saturday,
                        Sunday = s.Sunday,
                        Index = s.Index,
                        Enabled = s.Enabled,
                        Time = s.Time,
                        InternalRingToneNum = s.InternalRingToneNum,
                        Type = Mapper.FromZkEnum(s.Type),
                        InternalBellDelay = s.InternalBellDelay,
                        ExternalBellDelay = s.ExternalBellDelay
                    });
                }

                return bellSchedules;
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Copies the device's card formats into an ObservableCollection in the order the device object
    /// returns them.
    /// </summary>
    public async Task<ObservableCollection<ZKCardFormat>> GetCardFormats()
    {
        return await Task.Factory.StartNew(() =>
        {
            var cardFormats = new ObservableCollection<ZKCardFormat>();
            try
            {
                _Device.Connect(Connection);
                var formats = _Device.GetAllCardFormats();

                foreach (var f in formats)
                {
                    cardFormats.Add(f);
                }

                return cardFormats;
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Maps the schedule, including its Index, and writes it with one SetBellSchedule call.
    /// </summary>
    public async Task AddBellScheduleAsync(BellSchedule bellSchedule)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetBellSchedule(MapingBellSchedule(bellSchedule));
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Snapshots the selected schedules with ToList before the loop, so removing them from
    /// bellSchedules inside it does not disturb the enumeration. Unlike the user and work code
    /// deletes, there is no IsNew check, and every selected schedule is sent to the device for
    /// deletion. Like them, it needs a SynchronizationContext on the calling thread for Send.
    /// </summary>
    public async Task DeleteBellSchedulesAsync(IList<BellSchedule> bellSchedules)
    {
        var context = SynchronizationContext.Current;
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                foreach (var bell in bellSchedules.Where(b => b.Selected).ToList())
                {
                    _Device.DeleteBellSchedule(MapingBellSchedule(bell));

                    context.Send(_ => bellSchedules.Remove(bell), null);
                }
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Converts the program's schedule back to the ZK type field by field and maps Type through
    /// Mapper; both the add and the delete paths use it.
    /// </summary>
    private static ZKBellSchedule MapingBellSchedule(BellSchedule bellSchedule)
    {
        return new ZKBellSchedule()
        {
            Index = bellSchedule.Index,
            // The program has no per-bell switch, so every bell it writes is stored on.
            Enabled = true,
            Time = bellSchedule.Time,
            Monday = bellSchedule.Monday,
            Tuesday = bellSchedule.Tuesday,
            Wednesday = bellSchedule.Wednesday,
            Thursday = bellSchedule.Thursday,
            Friday = bellSchedule.Friday,
            Saturday = bellSchedule.Saturday,
            Sunday = bellSchedule.Sunday,
            InternalBellDelay = bellSchedule.InternalBellDelay,
            InternalRingToneNum = bellSchedule.InternalRingToneNum,
            ExternalBellDelay = bellSchedule.ExternalBellDelay,
            Type = Mapper.ToZkEnum(bellSchedule.Type)
        };
    }
    
    /// <summary>
    /// Reads the three work code options over one connection, and each falls back on failure: false
    /// for the flags and 0 for the timeout. A failed read therefore cannot be told apart from a
    /// real false or 0 in the returned tuple.
    /// </summary>
    public async Task<(bool workCodeRequired, int workCodeInputTimeout, bool workCodeMustBeDefined)> GetWorkCodeSettings()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                bool workCodeRequired;
                try
                {
                    workCodeRequired = _Device.GetWorkCodeRequired();
                }
                catch
                {
                    workCodeRequired = false;
                }
                int workCodeInputTimeout;
                try
                {
                    workCodeInputTimeout = _Device.GetWorkCodeInputScreenTimeout();
                }
                catch
                {
                    workCodeInputTimeout = 0;
                }

                bool workCodeMustBeDefined;
                try
                {
                    workCodeMustBeDefined = _Device.GetWorkCodeMustBeDefined();
                }
                catch
                {
                    workCodeMustBeDefined = false;
                }

                return (workCodeRequired, workCodeInputTimeout, workCodeMustBeDefined);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    public async Task SetWorkCodeRequired(bool enabled)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetWorkCodeRequired(enabled);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    public async Task SetWorkCodeInputTimeout(int workCodeInputTimeout)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetWorkCodeInputScreenTimeout(workCodeInputTimeout);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    public async Task SetWorkCodeMustBeDefined(bool enabled)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetWorkCodeMustBeDefined(enabled);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task<IList<WorkCodeModel>> GetWorkCodes()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return Mapper.ToWorkCodeModel(_Device.GetAllWorkCodes());
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Works like DeleteDeviceUsersAsync: it walks a clone of the selected codes, deletes from the
    /// device only those not marked new, and removes each from the list through the caller's
    /// synchronization context.
    /// </summary>
    public async Task DeleteWorkCodesAsync(WorkCodeModelList workCodes)
    {
        var context = SynchronizationContext.Current;
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);

                var selectedWorkCodes = workCodes.Clone().Where(u => u.Selected);
                foreach (var wc in selectedWorkCodes)
                {
                    if (!wc.IsNew)
                    {
                        _Device.DeleteWorkCode(wc.WorkCode);
                    }

                    context.Send(_ => workCodes.Remove(wc), null);
                }
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }
    
    /// <summary>
    /// Updating reuses AddWorkCodeAsync, so a single work code is written the same way whether it
    /// is new or edited.
    /// </summary>
    public async Task UpdateWorkCodeAsync(WorkCodeModel wc)
    {
        await AddWorkCodeAsync(wc);
    }

    /// <summary>
    /// Disables the device for the batch and re-enables it in finally. Only codes flagged Modified
    /// are written, but MakeBackup runs for every code the loop reaches, written or not; if a write
    /// throws, that code and the ones after it get no MakeBackup.
    /// </summary>
    public async Task UpdateWorkCodesAsync(WorkCodeModelList workCodes)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.Disable();

                foreach (var workCode in workCodes)
                {
                    if (workCode.Modified)
                    {
                        _Device.AddWorkCode(workCode.WorkCode);
                    }

                    workCode.MakeBackup();
                }
            }
            finally
            {
                _Device.Enable();
                _Device.Disconnect();
            }
        });
    }

    public async Task AddWorkCodeAsync(WorkCodeModel wc)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.AddWorkCode(wc.WorkCode);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// This setter and those for F2 to F6 differ only in which key mapping they write; each opens
    /// its own connection.
    /// </summary>
    public async Task SetF1KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF1KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetF2KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF2KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetF3KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF3KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetF4KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF4KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetF5KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF5KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task SetF6KeyAsync(FKey fKey)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetF6KeyMapping(fKey);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task<List<ZKAttendanceLog>> GetAllAttendanceLogsAsync()
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetAllAttendanceLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    public async Task DeleteAttendanceLogsAsync()
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.DeleteAllAttendanceLogs();
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Reads any system option by name as raw text; the value is not parsed or checked here.
    /// </summary>
    public async Task<string> GetOptionAsync(string optionName)
    {
        return await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                return _Device.GetSysOption(optionName);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Writes a raw option string as given; elsewhere in this class the same generic option calls
    /// handle FPCount, FaceCount and FPSensitivity.
    /// </summary>
    public async Task SetOptionAsync(string optionName, string optionValue)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.SetSysOption(optionName, optionValue);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Runs on the calling thread, unlike the async methods, so the caller stays blocked for the
    /// whole download; Disconnect runs whether or not the download succeeds.
    /// </summary>
    public void DownloadFile(string deviceFileName, string savePath)
    {
        try
        {
            _Device.Connect(Connection);
            _Device.DownloadFile(deviceFileName, savePath);
        }
        finally
        {
            _Device.Disconnect();
        }
    }

    /// <summary>
    /// The file name goes to the device object as given; the connect and disconnect pattern matches
    /// the async setters.
    /// </summary>
    public async Task UploadFile(string fileName)
    {
        await Task.Factory.StartNew(() =>
        {
            try
            {
                _Device.Connect(Connection);
                _Device.UploadFile(fileName);
            }
            finally
            {
                _Device.Disconnect();
            }
        });
    }

    /// <summary>
    /// Uploads the firmware and reboots the device, all on the calling thread. Disconnect is called
    /// only when something throws, before the exception is rethrown; on success the method returns
    /// straight after Reboot without calling it. Unlike Reboot, it leaves RebootRequired unchanged.
    /// </summary>
    public void UploadFirmware(string fileName)
    {
        try
        {
            _Device.Connect(Connection);
            _Device.UploadFirmware(fileName);
            _Device.Reboot();
        }
        catch
        {
            _Device.Disconnect();
            throw;
        }
    }
}
