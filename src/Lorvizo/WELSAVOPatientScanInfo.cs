namespace MelmeNix.Lorvizo
{
    /// <summary>
    /// 患者扫描信息
    /// </summary>
    public class WELSAVOPatientScanInfo
    {
        /// <summary>
        /// 患者ID
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// 名字
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// 姓
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 身份证号
        /// </summary>
        public string IdentityCard { get; set; }

        /// <summary>
        /// 医保编码
        /// </summary>
        public string InsuranceCode { get; set; }

        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// 性别：true-男，false-女
        /// </summary>
        public bool? IsMale { get; set; }

        /// <summary>
        /// 身高，单位cm
        /// </summary>
        public float? Height { get; set; }

        /// <summary>
        /// 体重，单位kg
        /// </summary>
        public float? Weight { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 妇产科信息
        /// </summary>
        public WELSAVOPatientOBScanInfo PatientObInfo { get; set; }

        /// <summary>
        /// 妇科信息
        /// </summary>
        public WELSAVOPatientGYNScanInfo PatientGynInfo { get; set; }

        /// <summary>
        /// 泌尿科信息
        /// </summary>
        public WELSAVOPatientURScanInfo PatientUrInfo { get; set; }

        /// <summary>
        /// 兽用信息
        /// </summary>
        public WELSAVOAnimalDetail AnimalDetail { get; set; }

        /// <summary>
        /// 心脏彩超信息
        /// </summary>
        public WELSAVOPatientHeartInfo PatientHeartInfo { get; set; }

        /// <summary>
        /// 患者年龄单位
        /// </summary>
        public WELSAVOAgeUnit? AgeUnit { get; set; }

        /// <summary>
        /// 年龄年
        /// </summary>
        public int AgeYears { get; set; }

        /// <summary>
        /// 年龄月
        /// </summary>
        public int AgeMonths { get; set; }

        /// <summary>
        /// 年龄周
        /// </summary>
        public int AgeWeeks { get; set; }

        /// <summary>
        /// 年龄天
        /// </summary>
        public int AgeDays { get; set; }

        /// <summary>
        /// 年龄字符串
        /// </summary>
        public string Age { get; set; }

        /// <summary>
        /// 操作员，机构里的用户姓名
        /// </summary>
        public string Operator { get; set; }

        /// <summary>
        /// 主治医生，医护工作者（机构里的用户）
        /// </summary>
        public string AttendingDoctor { get; set; }

        /// <summary>
        /// 推荐医生
        /// </summary>
        public string RefDr { get; set; }
    }
}
