using System;

namespace Informes
{
    /// <summary>
    /// Marks a device property as a configuration parameter, identified by Id (the key used in
    /// Dispositivo.Parametros).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParametroAttribute : Attribute
    {
        public int Id { get; set; }
    }
}
