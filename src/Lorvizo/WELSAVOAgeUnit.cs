namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 年龄单位
    /// </summary>
    public enum WELSAVOAgeUnit
    {
        /// <summary>
        /// 年
        /// </summary>
        Year = 0,
        /// <summary>
        /// 岁月 YY/MM
        /// </summary>
        YearAndMonth = 1,
        /// <summary>
        /// 月周 MM/WW
        /// </summary>
        MonthAndWeek = 2,
        /// <summary>
        /// 周天 WW/DD
        /// </summary>
        WeekAndDay = 3
    }
}
