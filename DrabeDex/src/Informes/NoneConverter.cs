using System;
using System.Globalization;
using System.Windows.Data;

namespace Informes
{
	/// <summary>
	/// Identity value converter for WPF bindings: both directions return the input unchanged and
	/// ignore the type, parameter and culture.
	/// </summary>
	public class NoneConverter : IValueConverter
	{
	
		public object Convert(object o, Type type, object parameter, CultureInfo culture)
		{
			return o;
		}
	
		
		public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
		{
			return o;
		}
	
		
	}
}
