/*
 * Abstract device tied to a Puerto. It keeps a port number, and for a PuertoSerie it keeps the
 * port's name in step with that number. DescripcionPuerto builds a display string from the
 * device's interface kind. ControlarErroresPuerto forwards the port's errors to the device's own
 * RaiseError.
 */
namespace Informes
{
	public abstract class DispositivoPuerto: Dispositivo
	{
		protected Puerto FPuerto;

		public abstract Puerto Puerto { get; set; }

		private int FNumeroPuerto;

		[Parametro(Id = 2)]
		public int NumeroPuerto {
			get { return FNumeroPuerto; }
			set {
				FNumeroPuerto = value;
				// For example, NumeroPuerto = 3 on a PuertoSerie sets NombrePuerto to "COM3";
				// other port types keep their name.
				if (Puerto is PuertoSerie)
					Puerto.NombrePuerto = "COM" + FNumeroPuerto;
				SendPropertyChanged("NumeroPuerto");
			}
		}
	
		public string DescripcionPuerto
		{
			get 
			{
				// A port number of 0 means the port is not configured for serial, parallel and
				// USB. For WinSpool, an empty Name means not configured.
				switch ((enumInterfazDispositivo)Interfaz) 
				{
					case enumInterfazDispositivo.Serie:
						if (NumeroPuerto == 0)
							return "NoConfigurado";
						else
							return "PuertoSerie :  COM " + NumeroPuerto.ToString();
					case enumInterfazDispositivo.Paralelo:
						if (NumeroPuerto == 0)
							return "NoConfigurado";
						else
							return "PuertoParalelo :  LPT " + NumeroPuerto.ToString();
					case enumInterfazDispositivo.Usb:
						if (NumeroPuerto == 0)
							return "NoConfigurado";
						else
							return "PuertoUSB :  USB " + NumeroPuerto.ToString();
					case enumInterfazDispositivo.Telefonico:
						return "";
					case enumInterfazDispositivo.Teclado:
						return "ConectadoATeclado";
					case enumInterfazDispositivo.WinSpool:
						if (string.IsNullOrEmpty(Name))
							return "NoConfigurado";
						else
							return "";
					case enumInterfazDispositivo.Memoria:
						return "" ;
					case enumInterfazDispositivo.Software:
						return "" ;
					default:
						return "NoConfigurado";
				}
			}
		}
	
		protected void ControlarErroresPuerto()
		{
			if (Puerto != null){
				// Each call attaches another handler, so calling this twice reports every port
				// error twice. Puerto must already be assigned, or nothing is attached.
				Puerto.OnError += delegate(object sender, ErrorDispositivoEventArgs e) {
					RaiseError("Error de dispositivo",e.Message);
				};
			}
		}
	}
}
