/*
 * Keeps a static list of export providers that starts with one ExportProvider, and exposes element
 * zero as Default.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace Sparrow.IoC
{
    public static class ExportProviders
    {
        static ExportProviders()
        {
            Providers = new List<IExportProvider>();
            Providers.Add(new ExportProvider());
        }

        public static IExportProvider Default
        {
            get { return Providers[0]; }
            // Replaces the first entry rather than adding one; both accessors throw if Providers
            // was set to an empty list.
            set { Providers[0] = value; }
        }

        public static List<IExportProvider> Providers { get; set; }
    }
}
