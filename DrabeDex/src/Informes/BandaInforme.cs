using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Informes;

namespace Informes
{
	public class BandaInforme : IDisposable
	{
		IList<FormatoFila> filas;
		object dataContext;
		/// <summary>
		/// Set while FilasBuilder runs, so that DataContext changes raised during Build do not
		/// start a nested build.
		/// </summary>
		bool isBuilding;
		
		public BandaInforme()
		{
			Inicializar(new List<FormatoFila>());
		}
		
		public BandaInforme(IEnumerable<FormatoFila> filas, object dataContext)
		{
			Inicializar(filas);
			this.DataContext = dataContext;
		}
		
		void Inicializar(IEnumerable<FormatoFila> filas)
		{
			// Copies the sequence into a band-owned list, so later Add calls do not change the
			// caller's collection; a null sequence makes the List constructor throw.
			this.filas = new List<FormatoFila>(filas);
		}
		
		private void SetDataContext(IEnumerable lista)
		{
			// A non-null context is expected to implement ISourceInforme, because its Mappings are
			// copied onto every row.
			if (dataContext ==null || lista == null)
				return;
			
			foreach (FormatoFila item in lista) {
				item.Mappings = (dataContext as ISourceInforme).Mappings;
				// Rows that already have their own context keep it; only unbound rows receive the
				// band's context.
				if (item.DataContext == null)
					item.DataContext = DataContext;
			}
		}
		
		private void UnsetDataContext(IEnumerable lista)
		{
			if (lista == null)
				return;
			
			foreach (FormatoFila item in lista) {
				item.DataContext = null;
			}
		}
		
		public IEnumerable<FormatoFila> Filas{ get{ return filas; }}
		public object DataContext{ 
			get { return dataContext; }
			set {
				// Only rows present at this moment are bound. Rows added later through AddFila are
				// not bound here, unless they carry a context themselves, as AddFilaEtiquetaValor
				// passes one.
				dataContext = value;
				SetDataContext(filas);
			}
		}
		public enumTipoBanda Tipo {get;set;}
		public bool IsVisible {get;set;}
		/// <summary>
		/// Holds the first row created by AddFilaDetalle; later calls never replace it.
		/// </summary>
		public FormatoFila FilaDetalle {get;private set;}
		
		public void AddFilaEnBlanco()
		{
			filas.Add(new FormatoFila{Tipo=enumTipoFormatoFila.EnBlanco});
		}
		
		public void AddFilaSeparacion()
		{
			AddFilaSeparacion(0);
		}
		
		public void AddFilaSeparacion(double margen)
		{
			FormatoFila fila = new FormatoFila(new List<FormatoCampo>(){new FormatoCampo{NumCaracteres=42,
			                                   TextAlignment = TextAlignment.Center}});
			// The margin travels in Tag as a boxed double. The row has a single centred field of
			// 42 characters.
			fila.Tag = margen;
			fila.Tipo = enumTipoFormatoFila.Separacion;
			filas.Add(fila);
		}
		
		public void AddFilaSeparacionGuiones()
		{
			string guiones = "";
			// Builds a line of 84 dashes and adds it as one centred row in normal style.
			for (int i = 0; i < 84; i++) {
				guiones += "-";
			}
			AddFila(guiones, TextAlignment.Center, enumEstiloCampo.Normal);
		}
		
		public void AddImagen(System.Windows.Media.Imaging.BitmapImage imagen,double maxHeight)
		{
			// Tag carries the maximum image height for whoever renders the row.
			filas.Add(new FormatoFila{Tipo = enumTipoFormatoFila.Imagen,
			                       	  Imagen = imagen,
			                          Tag = maxHeight});
		}
		
		public FormatoFila AddFila()
		{
			FormatoFila fila = new FormatoFila();
			filas.Add(fila);
			return fila;
		}
		
		public FormatoFila AddFila(FormatoFila fila)
		{
			filas.Add(fila);
			return fila;
		}
		
		public FormatoFila AddFila(string texto, TextAlignment alignment, enumEstiloCampo estilo)
		{
			FormatoFila fila = new FormatoFila();
			fila.AddCampo(texto, alignment, estilo);
			filas.Add(fila);
			return fila;
		}		

		/// <summary>
		/// The detail row is not added to filas. Only the first call stores and watches it; any
		/// later call returns a new row that is neither stored nor watched.
		/// </summary>
		public FormatoFila AddFilaDetalle()
		{
			FormatoFila fila = new FormatoFila();
			if (FilaDetalle == null)
			{
				FilaDetalle = fila;
				fila.PropertyChanged += new PropertyChangedEventHandler(fila_PropertyChanged);
			}
			return fila;
		}

		void fila_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A rebuild runs only when the detail row's DataContext changes to an IEnumerable and
			// no build is already under way.
			if (e.PropertyName == "DataContext" && isBuilding == false && 
			    (sender as FormatoFila).DataContext is IEnumerable)
			{
				FilasBuilder builder = new FilasBuilder();
				isBuilding = true;
				builder.Build(this, (sender as FormatoFila));
				isBuilding = false;
			}
		}
		
		public FormatoFila AddFilaEtiquetaValor(string texto, string valor)
		{
			FormatoCampo etiqueta = new FormatoCampo{Width= double.NaN,
				Valor = texto
				};
			FormatoCampo campoValor = new FormatoCampo{Width= double.NaN,
				Valor = valor};
			return AddFila(new FormatoFila(new List<FormatoCampo>(){etiqueta,campoValor}, DataContext));
		}
		
		public FormatoFila GetFila(int numFila)
		{
			// Uses the List indexer, so an index outside 0..Count-1 throws
			// ArgumentOutOfRangeException.
			return filas[numFila];
		}
		
		public void RemoveFilasDetalle()
		{
			// Matches are collected first, because removing from filas inside its own foreach
			// would throw InvalidOperationException.
			List<FormatoFila> filasARemover = new List<FormatoFila>();
			foreach (FormatoFila fila in filas) 
			{
				if (fila.IsAutoGenerada)
					filasARemover.Add(fila);
			}
			
			foreach (FormatoFila item in filasARemover) 
			{
				filas.Remove(item);
			}
		}
		
		public void Dispose()
		{
			
		}
	}
	
	public class BandaInformeCabecera : BandaInforme
	{
		public void AddTitulo(string titulo)
		{
			AddFila(titulo, TextAlignment.Left, enumEstiloCampo.Titulo);
		}
		
		public void AddFecha()
		{
			// Takes DateTime.Today when the row is added, not when the report is printed.
			AddFila(new FormatoFila(new List<FormatoCampo>(){new FormatoCampoFecha(400,42,
			                                                enumEstiloCampo.Normal, DateTime.Today)}));
		}
		
		public void AddFiltro(string texto)
		{
			AddFila(texto, TextAlignment.Left, enumEstiloCampo.Normal);
		}
		
	}
}
