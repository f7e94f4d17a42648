using System;

namespace MelmeNix.Connect
{
    /// <summary>
    /// 服务器信息
    /// </summary>
    public class WELSAVOServerInfo : IEquatable<WELSAVOServerInfo>
    {
        /// <summary>
        /// 服务器相关的域名或IP地址
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 服务器相关的端口
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 该信息是否为默认的服务器
        /// </summary>
        public bool IsDefault { get; }

        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName => IsDefault ? "FenritorServer" : $"{Host}:{Port}";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="host">服务器相关的域名或IP地址</param>
        /// <param name="port">服务器相关的端口</param>
        /// <param name="isDefault">该信息是否为默认的服务器</param>
        public WELSAVOServerInfo(string host, int port, bool isDefault = false)
        {
            // Host and Port stay settable after construction, but IsDefault is fixed here and is
            // part of equality.
            Host = host;
            Port = port;
            IsDefault = isDefault;
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Always returns host and port, even for the default server whose DisplayName differs.
            return $"{Host}:{Port}";
        }

        /// <summary>
        /// 是否同等对象
        /// </summary>
        /// <param name="other">另一个对象</param>
        /// <returns></returns>
        public bool Equals(WELSAVOServerInfo other)
        {
            // Equals compares Host, Port and IsDefault, so "a:80" marked default and "a:80" not
            // marked default are unequal. GetHashCode and object.Equals are not overridden here,
            // so hashed collections and untyped comparisons do not use this rule.
            if (other == null)
            {
                return false;
            }
            if (other.Host == Host && other.Port == Port && other.IsDefault == IsDefault)
            {
                return true;
            }
            return false;
        }
    }
}
