/*
 * Checks whether a backslash-separated registry path exists under a given root key. ExisteEntrada
 * walks the path one segment at a time, and FindRegistryKey opens each level. Every key opened
 * along the way is closed, while the caller's root key is left open.
 */
using System;
using Microsoft.Win32;

namespace DrabeDex
{
	public class RegistroSistema
	{
		public bool ExisteEntrada(string fullName, RegistryKey rootKey){
			if (String.IsNullOrEmpty(fullName))
				return false;
			// For a path like "Software\\A\\B", the segments are "Software", "A" and "B". Each one
			// must be found beneath the previous one, or the result is false.
			string[] entradas = fullName.Split(new string[]{"\\"},StringSplitOptions.None);
			RegistryKey entradaActual = rootKey;
			foreach (string item in entradas) {			
				RegistryKey siguiente = FindRegistryKey(entradaActual, item);
				// Each key opened here is closed once its subkey is found; the caller's root stays open.
				if (entradaActual != rootKey)
					entradaActual.Close();
				entradaActual = siguiente;
				if (entradaActual == null)
					return false;
			}
			entradaActual.Close();
			return true;
		}
		
		private RegistryKey FindRegistryKey(RegistryKey rootKey, string keyName){
			foreach (string item in rootKey.GetSubKeyNames()) {
				// String == is an ordinal, case-sensitive comparison, so "software" does not match
				// a subkey named "Software".
				if (item == keyName)
					return rootKey.OpenSubKey(keyName);
			}
			return null;
		}
		
	}
}
