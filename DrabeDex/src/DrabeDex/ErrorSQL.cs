/*
 * Translates a numeric SQL Server error number into a TipoErrorSQL category, so callers can react
 * to a few kinds of failure instead of raw codes. The lookup is one stateless switch. Many
 * distinct numbers fall into the same category, and any number not listed yields ErrorNoDefinido.
 */
namespace DrabeDex
{
    /// <summary>
    /// Algunos códigos de error 
    /// https://msdn.microsoft.com/en-us/library/cc645603%28v=sql.105%29.aspx
    /// </summary>
    public static class ErrorSQL
    {
        /// <summary>
        /// Pure function with no shared state, so it can be called from any thread. Adding a new
        /// code means adding one case that returns an existing or new TipoErrorSQL value.
        /// </summary>
        public static TipoErrorSQL GetTipoErrorByErrorNumber(int sqlErrorNumber)
        {
            // Each case returns directly, so no fall-through between cases is possible. Order does
            // not matter because each number appears only once.
            switch (sqlErrorNumber)
            {
                // error: 2 (0x2) ID: 4060 (0xfdc) 
                // La cadena de conexión utilizada no es una cadena de inicio de sesión de base de datos estándar de SQL Server.]~SqlError:
                case 4060:
                    return TipoErrorSQL.ErrorIdentificacionBaseDatos;

                // error: 2 (0x2) ID: 18456 (0x4818) 
                case 18456:
                    // Shares the ErrorIdentificacionBaseDatos category with 4060 above and 18452
                    // further down.
                    return TipoErrorSQL.ErrorIdentificacionBaseDatos;

                // error: 2 (0x2) ID: 40 (0x28) 
                // No se pudo abrir una conexión con SQL Server
                case 40:
                    // Connection-type failures are collected under ErrorConexion from several
                    // numbers: 40, 21670, 53, 10054, 2, 109, 64, -1, 17829, 17830, 17142 and 1231.
                    return TipoErrorSQL.ErrorConexion;

                case 18461:
                    // NoHayPermisoCreacion is the widest category here, reached from 18461, 18451,
                    // 229, 262, 230, 8189, 300, 6004, 7666, 10011, 14126, 7610, 7416 and 297.
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 5170:
                    return TipoErrorSQL.NombreFicheroDatosNoValido;

                case 1801:
                    return TipoErrorSQL.LaBaseDatosYaExiste;

                case 1802:
                    return TipoErrorSQL.NombreFicheroDatosYaExiste;

                case 15063:
                    return TipoErrorSQL.LoginAsignadoOtroUsuario;

                case 21820:
                    // 21820 and 15240 both map to NoHayPermisoAccesoFicheroDatos.
                    return TipoErrorSQL.NoHayPermisoAccesoFicheroDatos;

                case 21670:
                    return TipoErrorSQL.ErrorConexion;

                case 15240:
                    return TipoErrorSQL.NoHayPermisoAccesoFicheroDatos;

                case 5105:
                    // 5105, 5111, 5121 and 5133 all map to NoExistePathFicheroDatos.
                    return TipoErrorSQL.NoExistePathFicheroDatos;

                case 5111:
                    return TipoErrorSQL.NoExistePathFicheroDatos;

                case 5121:
                    return TipoErrorSQL.NoExistePathFicheroDatos;

                case 5133:
                    return TipoErrorSQL.NoExistePathFicheroDatos;

                case 18451:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 229:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 262:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 1038:
                    return TipoErrorSQL.NombreBaseDatosNoValido;

                case 2627:
                    // 2627 is the only number that yields PrimaryKeyDuplicada.
                    return TipoErrorSQL.PrimaryKeyDuplicada;

                case 53:
                    return TipoErrorSQL.ErrorConexion;

                case 10054:
                    return TipoErrorSQL.ErrorConexion;

                case 230:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 8189:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 2 :
                    return TipoErrorSQL.ErrorConexion;

                case 300:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 109:
                    return TipoErrorSQL.ErrorConexion;

                case 64:
                    return TipoErrorSQL.ErrorConexion;

                // A negative number is also listed, so callers passing -1 get ErrorConexion rather
                // than ErrorNoDefinido.
                case -1:
                    return TipoErrorSQL.ErrorConexion;

                case 17829:
                    return TipoErrorSQL.ErrorConexion;

                case 17830:
                    return TipoErrorSQL.ErrorConexion;

                case 17142:
                    return TipoErrorSQL.ErrorConexion;

                case 1231:
                    return TipoErrorSQL.ErrorConexion;

                case 6004:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 7666:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 10011:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 14126:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 18452:
                    return TipoErrorSQL.ErrorIdentificacionBaseDatos;

                case 7610:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 7416:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                case 297:
                    return TipoErrorSQL.NoHayPermisoCreacion;

                default:
                    // Any unlisted value, including 0, ends here. Callers must therefore treat
                    // ErrorNoDefinido as "unknown" rather than "no error".
                    return TipoErrorSQL.ErrorNoDefinido;
            }
        }
    }
}
