namespace MelmeNix.Vid.Visuals
{
    /// <summary>
    /// 双超中用到的单位
    /// </summary>
    public enum WELSAVOAlsarenUnit
    {
        /// <summary>
        /// Units are grouped in tens by kind: 10s are distance, 20s time, 30s angle, and so on.
        /// </summary>
        None = 0,
        percent = 1,
        /// <summary>
        /// 距离的单位
        /// </summary>
        cm = 10,
        /// <summary>
        /// The numbers inside a group are set by hand, so new members need explicit values to avoid
        /// clashes.
        /// </summary>
        mm = 11,
        inch = 12,
        ft = 13,
        /// <summary>
        /// 时间的单位
        /// </summary>
        s = 20,
        minute = 21,
        hour = 22,
        day = 23,
        week = 24,
        week_day = 25,
        /// <summary>
        /// Tick and msec are time units like s, at 26 and 27.
        /// </summary>
        Tick = 26,
        msec = 27,
        /// <summary>
        /// 角度单位
        /// </summary>
        degree = 30,
        radian = 31,
        /// <summary>
        /// 质量单位
        /// </summary>
        g = 40,
        mg = 41,
        ng = 42,
        kg = 43,
        oz = 44,
        lb = 45,
        /// <summary>
        /// 面积单位
        /// </summary>
        cm2 = 50,
        mm2 = 51,
        m2 = 52,
        /// <summary>
        /// 体积单位
        /// </summary>
        cm3 = 60,
        mm3 = 61,
        ml = 62,
        L = 63,
        /// <summary>
        /// 速度单位
        /// </summary>
        cms = 70,
        mms = 71,
        /// <summary>
        /// Here ms is a speed, 72, not milliseconds; milliseconds is msec.
        /// </summary>
        ms = 72,
        /// <summary>
        /// 加速度单位
        /// </summary>
        cms2 = 80,
        mms2 = 81,
        /// <summary>
        /// 流速（流量）单位
        /// </summary>
        cm3s = 90,
        mls = 91,
        /// <summary>
        /// 流速（流量）单位
        /// </summary>
        mlmin = 92,
        Lmin = 93,
        /// <summary>
        /// Density units start at 100; 110 is pressure in mmHg.
        /// </summary>
        gcm3 = 100,
        gml = 101,
        ngml = 102,
        mmHg = 110,
        /// <summary>
        /// 电压单位
        /// </summary>
        mV = 120,
        /// <summary>
        /// 频率单位
        /// </summary>
        Hz = 130,
        /// <summary>
        /// HR is 132, in the frequency block next to Hz and KHz.
        /// </summary>
        KHz = 131,
        /// <summary>
        /// 心率单位
        /// </summary>
        HR = 132,
        /// <summary>
        /// 体表面积归一化单位
        /// </summary>
        cm3m2 = 140,
        mlm2 = 141,
        cm3sm2 = 150,
        mlsm2 = 151,
        /// <summary>
        /// 152 is not used, so the 150 block jumps from 151 to 153.
        /// </summary>
        cm3minm2 = 153,
        mlminm2 = 154,
        Lminm2 = 155,
        circs = 160,
        mlbeat = 170,
        /// <summary>
        /// These pressure and compliance units start at 180.
        /// </summary>
        mm2pa = 180,
        d1mpa = 181,
        kpa = 182,
        /// <summary>
        /// 内压增加率和减少率
        /// </summary>
        mmHgs = 190,
        gm2 = 200,
        /// <summary>
        /// 已废弃
        /// </summary>
        cm2m2 = 210
    }
}
