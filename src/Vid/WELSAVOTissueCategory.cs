/*
 * Collects the strings used as VID tag group names, element names and position values for carotid,
 * breast, liver and thyroid scans.
 */
namespace MelmeNix.Vid
{
    /// <summary>
    /// 此类中统一定义km5和kl8相关的Category的Name
    /// </summary>
    public static class WELSAVOTissueCategory
    {
        #region 颈动脉
        /// <summary>
        /// The carotid position values equal the member names of WELSAVOCarotidType and
        /// WELSAVOCarotidDirection, so calling ToString on those enums yields these exact strings.
        /// </summary>
        public const string CarotidVidTagGroupName = "Carotid";
        /// <summary>
        /// This constant, the other PostionName constants and the shared Position constant all hold
        /// the same text.
        /// </summary>
        public const string CarotidVidTagElementPostionName = "Position";
        public const string LeftCarotidName = "Left";
        public const string RightCarotidName = "Right";
        public const string TopToBottomCarotidName = "TopToBottom";
        public const string BottomToTopCarotidName = "BottomToTop";
        #endregion

        #region 乳腺
        public const string BreastVidTagVIDGroupName = "Breast";
        public const string BreastVidTagElementPostionName = "Position";
        /// <summary>
        /// These repeat the carotid Left and Right values, so only the group name tells a breast
        /// position from a carotid one.
        /// </summary>
        public const string LeftBreastName = "Left";
        public const string RightBreastName = "Right";
        #endregion

        #region 肝脏
        public const string LiverVidTagVIDGroupName = "Liver";
        public const string LiverVidTagElementPostionName = "Position";
        /// <summary>
        /// The stored text keeps the Name suffix, while both right-lobe values drop it, so always
        /// compare against the constants.
        /// </summary>
        public const string LeftLobeName = "LeftLobeName";
        public const string RightLobeOfUnderName = "RightLobeOfUnder";
        public const string RightLobeOfInterName = "RightLobeOfInter";
        #endregion

        #region 肝脏外扫查(最外层：乳腺)
        public const string BreastVidTagElementQuadrantName = "Quadrant";
        public const string BreastOuterUpperName = "OuterUpper";
        public const string BreastInnerUpperName = "InnerUpper";
        public const string BreastOuterLowerName = "OuterLower";
        public const string BreastInnerLowerName = "InnerLower";
        /// <summary>
        /// This is the thyroid group name, even though it sits in the breast quadrant region.
        /// </summary>
        public const string ThyroidVIDGroupName = "Thyroid";
        #endregion

        #region 甲状腺
        public const string ThyroidVidTagElementPostionName = "Position";
        public const string LeftThyroidName = "LeftThyroid";
        public const string MiddleThyroidName = "MiddleThyroid";
        public const string RightThyroidName = "RightThyroid";
        #endregion

        #region 所有VIDTag共有的
        public const string Position = "Position";
        #endregion
    }
}
