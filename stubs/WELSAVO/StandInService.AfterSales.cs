// Stand-in for the helper process WELSAVO.exe, written for this project: its own service, after-sales part.
using MelmeNix.AfterSales;
using WELSAVOStandIn.Services;

namespace WELSAVOStandIn
{
    public partial interface IStandInService
    {
        /// <summary>The server gives the device a master (userId null: the master leaves); 700 follows.</summary>
        void SetAfterSalesMaster(string userId, string userName);
    }

    public partial class StandInService
    {
        public void SetAfterSalesMaster(string userId, string userName)
        {
            AfterSalesService.SetMaster(userId == null ? null : new WELSAVOMasterInfo(userId, userName));
        }
    }
}
