/*
 * Declares the client-facing teaching contract. It covers student login and logoff, upload, retry
 * and deletion of capture data by file path, events for account state and capture data changes,
 * and queries for a unique code and the current student.
 */
using MelmeNix.Lorvizo;
using MelmeNix.Vid;
using System;
using System.Collections.Generic;

namespace MelmeNix.Teaching
{
    public interface IFISTeaching : IDisposable
    {
        event EventHandler<WELSAVOStudentAccountState> StudentAccountStateChanged;
        event EventHandler<WELSAVOVidDataChangedEventArgs> CaptureDataChanged;
        void UploadCaptureData(string filePath);
        void ReUploadCaptureData(IEnumerable<string> captureDataFilePathList);
        WELSAVOStudentAccountState StudentLogin(string accountName, string password);
        void DeleteCaptureData(string filePath);
        void StudentLogOff();

        string GetUniqueCode();

        WELSAVOStudentInfo GetCurrentStudentInfo();
    }
}
