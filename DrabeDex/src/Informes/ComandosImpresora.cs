/*
 * Defines a printer command set as named string properties, with ComandosImpresoraEPSON as the
 * concrete set. Each value is text made of comma-separated decimal numbers rather than raw bytes,
 * and several include a literal "n" where a parameter value belongs, so the text still needs
 * converting, and "n" replacing, before it can be sent.
 */
using System;

namespace Informes
{
    /// <summary>
    /// Every member is a read-only abstract property, so a subclass must supply all ten.
    /// </summary>
    public abstract class ComandosImpresora
    {
        public abstract String CMD_INICIALIZAR { get; }
        public abstract String CMD_MAPA_CARACTERES { get; }
        public abstract String CMD_SET_LEFT_MARGIN { get; }
        public abstract String CMD_IMPRIMIR_LOGO { get; }
        public abstract String CMD_MODO_UNDERLINE { get; }
        public abstract String CMD_CORTAR_PAPEL { get; }
        public abstract String CMD_PETICION_ESTADO_IMPRESORA { get; }
        public abstract String CMD_TIPO_FUENTE { get; }
        public abstract String CMD_SIZE_FUENTE { get; }
        public abstract String CMD_ABRIR_CAJON { get; }
    }

    /// <summary>
    /// Each property returns a fixed string and reads no state, so one instance can serve any
    /// number of callers.
    /// </summary>
    public class ComandosImpresoraEPSON : ComandosImpresora
    {
        public override String CMD_INICIALIZAR
        {
            get { return "27, 64 "; }
        }
        public override String CMD_MAPA_CARACTERES
        {
            get { return "27, 116, n"; }
        }
        public override String CMD_SET_LEFT_MARGIN
        {
            get
            {
                return " 29, 76, n, 0";
            }
        }
        public override String CMD_IMPRIMIR_LOGO
        {
            get { return " 28, 112, n, 0"; }
        }
        public override String CMD_MODO_UNDERLINE
        {
            get { return "27, 45, 50"; }
        }
        public override String CMD_CORTAR_PAPEL
        {
            get { return "29, 86, 66, 75"; }
        }
        public override String CMD_PETICION_ESTADO_IMPRESORA
        {
            get { return "16, 4, 1"; }
        }
        public override String CMD_TIPO_FUENTE
        {
            get { return "27, 33, n"; }
        }
        public override String CMD_SIZE_FUENTE
        {
            get { return "29, 33, n"; }
        }
        public override String CMD_ABRIR_CAJON
        {
            get { return "16, 20, 1, 0, 1"; }
        }
    }
}
