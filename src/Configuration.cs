/*
 * Reads paths from the current AppDomain's setup information and one value from appSettings.
 * AssemblyPath is the folder ComponentFactory scans for parts.
 */
using System;

namespace Sparrow
{
    public class Configuration
    {
        public static bool IsWebApplication
        {
            get
            {
                // A web application is recognised only by its configuration file name ending in
                // \web.config; the match is case-sensitive.
                return AppDomain.CurrentDomain.SetupInformation.ConfigurationFile.EndsWith(@"\web.config");
            }
        }

        public static string ApplicationPath
        {
            get
            {
                return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
        }

        public static string AssemblyPath
        {
            get
            {
                if (IsWebApplication)
                {
                    // Plain string concatenation of the bin folder onto the application base.
                    return AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\bin";
                }

                return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            }
        }

        /// <summary>
        /// The start of every root router's Url, from the appSettings key "RootRouter".
        /// </summary>
        public static string RootRouter
        {
            get
            {
                return System.Configuration.ConfigurationManager.AppSettings["RootRouter"];
            }
        }
    }
}
