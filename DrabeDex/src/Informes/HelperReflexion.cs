using System.Reflection;

namespace Informes
{
    public class HelperReflexion
    {
        /// <summary>
        /// Sets the public instance property of that name on the object, whatever its type.
        /// </summary>
        public void SetValueByPropertyName(object objeto, string nombrePropiedad, object valor)
        {
            PropertyInfo propiedad = objeto.GetType().GetProperty(nombrePropiedad);
            propiedad.SetValue(objeto, valor, null);
        }
    }
}
