/*
 * Each config type T has its own static path, initially app_config.xml in the user directory; Load
 * reads a T from that path and Save writes this instance back to it.
 */
namespace QuaveZa.IO
{
    public class AppConfigBase<T> : DeepCloneable<T> where T : AppConfigBase<T>, new()
    {
        private static string configFilePath = (string)PathOp.UserDirectory["app_config.xml"];

        public static T Load()
        {
            return IOUtility.LoadFrom<T>(ConfigFilePath);
        }

        public void Save()
        {
            IOUtility.SaveTo<T>((T)this, ConfigFilePath);
        }

        public static string ConfigFilePath
        {
            get { return AppConfigBase<T>.configFilePath; }
            // Changing it redirects every later Load and Save for this T.
            protected set { AppConfigBase<T>.configFilePath = value; }
        }
    }
}
