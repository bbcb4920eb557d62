// Stand-in for the licence server, which cannot be had here: it answers every request "refused".
// No key is made and no licence passes.
namespace DRADEVO.Modules.Licencia
{
    public class ServidorLicencias
    {
        public ServidorLicencias(string direccion)
        {
            this.Direccion = direccion;
        }

        /// <summary>
        /// The server's address, from the setting ServidorLicencias.
        /// </summary>
        public string Direccion { get; private set; }

        public bool Validar(string clave, string terminal)
        {
            return false;
        }
    }
}
