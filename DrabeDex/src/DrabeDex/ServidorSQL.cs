/*
 * Describes a SQL Server instance whose equality and hash rest only on NombreInstancia, compared
 * ordinally and case-sensitively, so two entries differing just in Version or IsLocal count as
 * duplicates.
 */
using System;

namespace DrabeDex
{
    public class ServidorSQL : IEquatable<ServidorSQL>
    {
        public String NombreInstancia { get; set; }
        public String Version { get; set; }
        public Boolean IsLocal { get; set; }

        public bool Equals(ServidorSQL other)
        {
            return other != null && NombreInstancia.Equals(other.NombreInstancia);
                
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ServidorSQL);
        }

        public override int GetHashCode()
        {
            return NombreInstancia.GetHashCode();
        }
    }
}
