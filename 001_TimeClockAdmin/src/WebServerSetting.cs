using Galderex.Devices.ZK;

namespace TimeClockAdmin
{
    /// <summary>
    /// Device web server settings
    /// </summary>
    public class WebServerSetting
    {
        /// <summary>
        /// Shows whether the Web Server is enabled
        /// 网络服务器是否启用
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// Shows whether the SSL secure protocol is enabled
        /// 是否启用了SSL安全协议
        /// </summary>
        public bool SslEnabled { get; set; }
        /// <summary>
        /// Get or set the Web Server mode: IP mode / URL Mode
        /// 设置WEB服务器模式：IP/HostName
        /// </summary>
        public WebServerMode ServerMode { get; set; }
        /// <summary>
        /// Get or set the Web Server IP
        /// 设置Web Server IP
        /// </summary>
        public string ServerIp { get; set; }
        /// <summary>
        /// Get or set the Web Server domain name
        /// 设置Web Server域名
        /// </summary>
        public string ServerUrl { get; set; }
        /// <summary>
        /// Get or set the Web Server port
        /// 设置WEB服务器端口
        /// </summary>
        public int ServerPort { get; set; }
        /// <summary>
        /// Shows whether the proxy server is enabled
        /// 是否启用代理服务器
        /// </summary>
        public bool ProxyServerEnabled { get; set; }
        /// <summary>
        /// Get or set the proxy server IP
        /// 设置代理服务器IP
        /// </summary>
        public string ProxyServerIp { get; set; }
        /// <summary>
        /// Get or set the proxy server port
        /// 设置代理服务器端口
        /// </summary>
        public int ProxyServerPort { get; set; }

        /// <summary>
        /// Create a copy of the current setting
        /// </summary>
        public WebServerSetting Clone()
        {
            // Field-by-field copy. A property added to this class must also be added here, in
            // Update and in Equals, or copies and comparisons will differ.
            return new WebServerSetting
            {
                Enabled = this.Enabled,
                ServerMode = this.ServerMode,
                ServerIp = this.ServerIp,
                ServerUrl = this.ServerUrl,
                ServerPort = this.ServerPort,
                SslEnabled = this.SslEnabled,
                ProxyServerEnabled = this.ProxyServerEnabled,
                ProxyServerIp = this.ProxyServerIp,
                ProxyServerPort = this.ProxyServerPort
            };
        }

        /// <summary>
        /// Copy data from another WebServerSetting 
        /// </summary>
        /// <param name="otherSetting"></param>
        public void Update(WebServerSetting otherSetting)
        {
            // A null otherSetting throws NullReferenceException here; unlike Equals, there is no
            // null check.
            this.Enabled = otherSetting.Enabled;
            this.ServerMode = otherSetting.ServerMode;
            this.ServerIp = otherSetting.ServerIp;
            this.ServerUrl = otherSetting.ServerUrl;
            this.ServerPort = otherSetting.ServerPort;
            this.SslEnabled = otherSetting.SslEnabled;
            this.ProxyServerEnabled = otherSetting.ProxyServerEnabled;
            this.ProxyServerIp = otherSetting.ProxyServerIp;
            this.ProxyServerPort = otherSetting.ProxyServerPort;
        }

        /// <summary>
        /// Compare current data with other
        /// </summary>
        /// <param name="otherSetting"></param>
        /// <returns></returns>
        public bool Equals(WebServerSetting otherSetting)
        {
            if (otherSetting == null)
            {
                return false;
            }

            // Strings compare ordinally and case-sensitively, and two nulls are equal. ServerIp
            // and ServerUrl are both compared whatever ServerMode is set.
            return this.Enabled == otherSetting.Enabled
                   && this.ServerMode == otherSetting.ServerMode
                   && this.ServerIp == otherSetting.ServerIp
                   && this.ServerUrl == otherSetting.ServerUrl
                   && this.ServerPort == otherSetting.ServerPort
                   && this.SslEnabled == otherSetting.SslEnabled
                   && this.ProxyServerEnabled == otherSetting.ProxyServerEnabled
                   && this.ProxyServerIp == otherSetting.ProxyServerIp
                   && this.ProxyServerPort == otherSetting.ProxyServerPort;
        }
    }
}
