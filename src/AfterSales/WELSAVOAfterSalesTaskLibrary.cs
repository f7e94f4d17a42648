/*
 * Holds the host-supplied task instances that WELSAVOAfterSales searches by interface for each
 * maintenance request. CheckAfterSalesCommands verifies that every task interface declared in this
 * assembly has at least one registered instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MelmeNix.AfterSales
{
    /// <summary>
    /// WELSAVOAfterSalesTask存储类
    /// </summary>
    internal class WELSAVOAfterSalesTaskLibrary
    {
        /// <summary>
        /// 售后任务集合
        /// </summary>
        public static IEnumerable<IFISAfterSalesTask> AfterSalesCommands { get; private set; }

        /// <summary>
        /// 注册资源。
        /// </summary>
        /// <param name="welsavoAfterSalesCommands">注册资源</param>
        public static void Register(IEnumerable<IFISAfterSalesTask> welsavoAfterSalesCommands)
        {
            // Keeps the sequence as given; a later call replaces it.
            AfterSalesCommands = welsavoAfterSalesCommands;
        }
        /// <summary>
        /// 检查所有注册的售后任务实例是否实现了需要实现的功能
        /// </summary>
        public static void CheckAfterSalesCommands()
        {
            // Null until Register has been called.
            if (AfterSalesCommands == null)
                throw new NotImplementedException("AfterSalesCommands not implemented");

            var type = typeof(IFISAfterSalesTask);
            // Collects each interface in this assembly that derives from IFISAfterSalesTask,
            // excluding the base interface itself.
            var interfaces = Assembly.GetExecutingAssembly().GetTypes().Where(x => type.IsAssignableFrom(x) && x != type && x.IsInterface);
            foreach (var interfaceType in interfaces)
            {
                // Every interface an instance implements counts, so one class may cover several.
                if (!AfterSalesCommands.Any(c => interfaceType.IsInstanceOfType(c)))
                {
                    // The first uncovered interface found aborts the check with its name.
                    throw new NotImplementedException(interfaceType.Name + " not implemented");
                }
            }
        }
    }
}
