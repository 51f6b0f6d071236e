using System.Reflection;

namespace Zalnodor.DataManager
{
    /// <summary>
    /// 実行中のアセンブリの製品名・バージョン・著作権表示
    /// </summary>
    public static class AssemblyInfoAccesser
    {
        private static Assembly Assembly
        {
            get { return typeof(AssemblyInfoAccesser).Assembly; }
        }

        public static string ProductName
        {
            get
            {
                object[] attrs = Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                return attrs.Length > 0 ? ((AssemblyProductAttribute)attrs[0]).Product : Assembly.GetName().Name;
            }
        }

        /// <summary>
        /// バージョン (取れなければ null)
        /// </summary>
        public static string Version
        {
            get
            {
                System.Version version = Assembly.GetName().Version;
                return version != null ? version.ToString() : null;
            }
        }

        public static string Copyright
        {
            get
            {
                object[] attrs = Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                return attrs.Length > 0 ? ((AssemblyCopyrightAttribute)attrs[0]).Copyright : string.Empty;
            }
        }
    }
}
