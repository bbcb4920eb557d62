/*
 * Right-aligned, normal-style field that uses the accumulated-field template. It stores three
 * percentage thresholds (green, yellow and orange) and a colour string, which starts at the yellow
 * constant.
 */
using System;
using System.Windows;

namespace Informes
{
	public class FormatoCampoAcumulado : FormatoCampo
	{
		
		public FormatoCampoAcumulado(double width, int numCaracteres, 
		                             string valor, decimal maxPorcentajeVerde,
		                             decimal maxPorcentajeAmarillo,decimal maxPorcentajeNaranja)
			: base(width, numCaracteres, TextAlignment.Right, enumEstiloCampo.Normal, valor)
		{
			Body.Template = TemplatesCampos.GetTemplateCampoAcumulado;
			MaxPorcentajeAmarillo = maxPorcentajeAmarillo;
			MaxPorcentajeVerde = maxPorcentajeVerde;
			MaxPorcentajeNaranja = maxPorcentajeNaranja;
			// PropiedadColor holds a hex colour string; the constructor sets it to COLOR_AMARILLO
			// whatever the thresholds are.
			PropiedadColor = COLOR_AMARILLO;
		}
		
		public decimal MaxPorcentajeVerde{
			get;set;
		}
		public decimal MaxPorcentajeAmarillo{
			get;set;
		}
		public decimal MaxPorcentajeNaranja{
			get;set;
		}
		public string PropiedadColor{
			get;set;
		}
		private const String COLOR_VERDE = "#B200AA0E";
		private const String COLOR_AMARILLO = "#B2FFFF00";
		private const String COLOR_NARANJA = "#BFFD711C";
		private const String COLOR_ROJO = "#BFFF0000";
		public override object Clone()
		{
			// MemberwiseClone makes a shallow copy: thresholds and colour are copied, while
			// reference-typed members inherited from the base are shared with the original.
			return MemberwiseClone();
		}
		
	}
}
