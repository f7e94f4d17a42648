using MelmeNix.Lorvizo;
using System;
using System.Collections.Generic;

namespace MelmeNix.vStation
{
    /// <summary>
    /// vStation服务
    /// </summary>
    public interface IFISvStation
    {
        /// <summary>
        /// vStation相关本质数据有更新时的事件
        /// </summary>
        event EventHandler<WELSAVOVidDataChangedEventArgs> vStationVidDataChanged;

        //Request
        /// <summary>
        /// 更新vStation目标服务
        /// </summary>
        /// <param name="ipAddress">ip地址</param>
        /// <param name="port">端口号</param>
        /// <param name="timeOut">超时时间</param>
        void UpdatevStation(string ipAddress, string port, int timeOut);

        /// <summary>
        /// 尝试连接是否可用
        /// </summary>
        /// <returns>连接结果</returns>
        bool TestConnection();

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="filePathList">文件路径列表</param>
        void UploadFiles(IEnumerable<string> filePathList);
        /// <summary>
        /// 重新上传文件
        /// </summary>
        void ReuploadFiles(IEnumerable<string> filePathList);

        /// <summary>
        /// 加载vStation上传的本质数据，会导致FISVidDataChangedEvent事件触发
        /// </summary>
        void LoadvStationDatas();

        /// <summary>
        /// 删除指定的vStation本质数据
        /// </summary>
        /// <param name="filePath">文件路径</param>
        void DeletevStationData(string filePath);

        /// <summary>
        /// 关闭vStation（在退出应用程序前调用）
        /// </summary>
        void ClosevStation();
    }
}
