using System;
using System.Configuration;
using System.Globalization;
using System.Threading;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// The application language, a culture name kept in the appSettings key "Language" of the
    /// program's own config file. The sales module applies it when it is built, which is why a
    /// change drops it.
    /// </summary>
    public static class Idioma
    {
        public static string Actual
        {
            get { return ConfigurationManager.AppSettings["Language"]; }
        }

        public static void Guardar(string idioma)
        {
            System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            if (config.AppSettings.Settings["Language"] == null)
            {
                config.AppSettings.Settings.Add("Language", idioma);
            }
            else
            {
                config.AppSettings.Settings["Language"].Value = idioma;
            }

            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        /// <summary>
        /// Sets the calling thread's culture; nothing changes while no language is stored.
        /// </summary>
        public static void Aplicar()
        {
            if (string.IsNullOrEmpty(Actual) == false)
            {
                CultureInfo cultura = new CultureInfo(Actual);
                Thread.CurrentThread.CurrentCulture = cultura;
                Thread.CurrentThread.CurrentUICulture = cultura;
            }
        }
    }
}
