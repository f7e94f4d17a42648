/*
 * Declares a vCloud test run: create the service for a host and port, then execute, skip, retry or
 * stop test items, then close it. Status and finish events report progress.
 */
using System;
using System.Collections.Generic;

namespace MelmeNix.Test
{
    public interface IFISTest
    {
        event EventHandler<FISVCloudServiceTestResult> TestStatusChanged;
        event EventHandler TestFinished;
        IEnumerable<string> CreateFISVCloudService(string vCloudHost, int vCloudPort);
        void Excute(bool lorvizoEnabled, bool liveVideoEnabled, string deviceAccount);
        void SkipCurrentItemTest();
        void Retry();
        void StopTest();
        void CloseFISVCloudService();
    }
}
