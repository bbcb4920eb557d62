using System;
using System.Configuration;

namespace DRADEVO.Modules.Licencia
{
    /// <summary>
    /// Asks the licence server (setting ServidorLicencias) whether a key is valid for this
    /// terminal. Both the licence module and the system test check through here.
    /// </summary>
    public static class ComprobadorLicencia
    {
        public static bool Comprobar(string clave)
        {
            if (string.IsNullOrEmpty(clave))
            {
                return false;
            }

            ServidorLicencias servidor = new ServidorLicencias(ConfigurationManager.AppSettings["ServidorLicencias"]);

            return servidor.Validar(clave, Environment.MachineName);
        }
    }
}
