using System;
using System.Reflection;
using System.Windows;

namespace RozRank
{
    public partial class App : Application
    {
        /// <summary>
        /// Registered at startup so the redirect is in place before NPOI first needs the zip
        /// library.
        /// </summary>
        private void AppStartup(object sender, StartupEventArgs e)
        {
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;
        }

        private Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = args.Name;
            if (name.Contains("ICSharpCode.SharpZipLib") && !name.Contains("Version=1.1.0.145"))
            {
                return Assembly.Load("ICSharpCode.SharpZipLib, Version=1.1.0.145, Culture=neutral, PublicKeyToken=1b03e6acf1164f73");
            }
            return null;
        }
    }
}
