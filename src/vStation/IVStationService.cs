/*
 * Service form of IFISvStation with the same members, except that DisablevStation takes the place
 * of ClosevStation. It targets a station by IP address, port and timeout.
 */
using MelmeNix.Lorvizo;
using System;
using System.Collections.Generic;

namespace MelmeNix.vStation
{
    public interface IVStationService : IService
    {
        event EventHandler<WELSAVOVidDataChangedEventArgs> vStationVidDataChanged;
        void UpdatevStation(string ipAddress, string port, int timeout);
        void UploadFiles(IEnumerable<string> filePathList);
        bool TestConnection();

        void ReuploadFiles(IEnumerable<string> filePathList);
        void LoadvStationDatas();
        void DeletevStationData(string filePath);

        void DisablevStation();
    }
}
