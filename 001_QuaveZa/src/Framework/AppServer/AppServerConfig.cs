/*
 * Holds the app server's exit settings: ExitMode defaults to Exit and the delay to 30 seconds.
 * Copies are made through the DeepCloneable base.
 */
namespace QuaveZa.Framework.AppServer
{
    using System;
    using System.Xml.Serialization;

    public class AppServerConfig : DeepCloneable<AppServerConfig>
    {
        private AppServer_ExitMode exitMode = AppServer_ExitMode.Exit;
        private TimeSpan exitDelay = TimeSpan.FromSeconds(30);

        public AppServer_ExitMode ExitMode
        {
            get
            {
                return exitMode;
            }

            set
            {
                exitMode = value;
            }
        }

        /// <summary>
        /// XmlSerializer cannot write a TimeSpan's value, so it is skipped here and ExitDelayTicks
        /// carries it as a long through the same field; 30 seconds round-trips as 300000000 ticks.
        /// </summary>
        [XmlIgnore]
        public TimeSpan ExitDelay
        {
            get
            {
                return exitDelay;
            }

            set
            {
                exitDelay = value;
            }
        }

        public long ExitDelayTicks
        {
            get
            {
                return exitDelay.Ticks;
            }
            set
            {
                exitDelay = TimeSpan.FromTicks(value);
            }
        }
    }
}
