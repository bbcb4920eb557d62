using System;
using Microsoft.Win32;

namespace DrabeDex
{
	public class RegistroSistema
	{
		public bool ExisteEntrada(string fullName, RegistryKey rootKey){
			if (String.IsNullOrEmpty(fullName))
				return false;
			// Each backslash-separated segment must equal a subkey name exactly, including case.
			// An empty segment, as from a trailing backslash, makes the check fail.
			string[] entradas = fullName.Split(new string[]{"\\"},StringSplitOptions.None);
			RegistryKey entradaActual = rootKey;
			foreach (string item in entradas) {			
				entradaActual = FindRegistryKey(entradaActual, item);
				if (entradaActual == null)
					return false;
			}
			return true;
		}
		
		private RegistryKey FindRegistryKey(RegistryKey rootKey, string keyName){
			foreach (string item in rootKey.GetSubKeyNames()) {
				if (item == keyName)
					return rootKey.OpenSubKey(keyName);
			}
			return null;
		}
		
	}
}
