namespace MelmeNix.AfterSales
{
    /// <summary>
    /// 附加参数类
    /// </summary>
    public class WELSAVOAdditionParameter
    {
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// TypeName：String,Json,MultilineText,int
        /// </summary>
        public string TypeName { get; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// WELSAVOAdditionParameter
        /// </summary>
        /// <param name="name">Name</param>
        /// <param name="typeName">TypeName：String,Json,MultilineText,int</param>
        /// <param name="value">Value</param>
        public WELSAVOAdditionParameter(string name, string typeName, string value)
        {
            // Value stays a string whatever TypeName says. Each task must parse it itself
            // according to TypeName.
            Name = name;
            TypeName = typeName;
            Value = value;
        }
    }
}
