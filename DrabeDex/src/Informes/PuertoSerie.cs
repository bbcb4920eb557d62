/*
 * Serial port wrapper around SerialPort. Abrir configures the port and starts two background
 * threads. Leer polls for incoming bytes, joins each burst and raises OnEntradaDatos with the
 * bytes decoded as ASCII. The private Escribir thread sends one queued buffer per cycle from a
 * queue filled by the public Escribir overloads, and it closes the port once the queue is empty if
 * auto-close was requested. Cerrar and the threads coordinate through volatile flags.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Informes
{
	public class PuertoSerie: Puerto
	{
		private const int BITS_POR_SEGUNDO 	= 9600;
		private const int BITS_DE_DATOS 		= 8;
		private const Parity PARIDAD 	= Parity.None;
		private const StopBits BITS_PARADA 	= StopBits.One;
		private const string NOMBRE_PUERTO	= "COM1";
		private const int PERIODO_LEER		= 100; //ms
		private const int PERIODO_ESCRIBIR	= 100; //ms
		
		#region Campos
		/// <summary>
		/// When true, the writer thread calls Cerrar as soon as it finds the queue empty.
		/// </summary>
		private volatile bool FAutoCerrarPuerto;
		private int FBitsPorSegundo;
		private int FBitsDeDatos;
		private System.IO.Ports.Parity FParidad;
		private System.IO.Ports.StopBits FBitsParada;
		
		private System.IO.Ports.SerialPort FConexion;
		/// <summary>
		/// Stop requests read by the threads. Each thread clears its own flag on exit, so a later
		/// Abrir starts with clean flags.
		/// </summary>
		private volatile bool FFinalizarThreadLeer;
		private volatile bool FFinalizarThreadEscribir;
		// Callers enqueue while the writer thread dequeues, so the queue is a concurrent one.
		private ConcurrentQueue<byte[]> FColaDatosEscribir;
		#endregion
		
		#region Propiedades
		public int BitsPorSegundo
		{
			get { return FBitsPorSegundo; }
			set { FBitsPorSegundo = value; }
		}
		
		public int BitsDeDatos
		{
			get { return FBitsDeDatos; }
			set { FBitsDeDatos = value; }
		}
		
		public System.IO.Ports.Parity Paridad
		{
			get { return FParidad; }
			set { FParidad = value; }
		}
		
		public System.IO.Ports.StopBits BitsParada
		{
			get { return FBitsParada; }
			set { FBitsParada = value; }
		}
		
		public System.IO.Ports.SerialPort Conexion
		{
			get { return FConexion; }
			set { FConexion = value; }
		}
		#endregion
		
		public PuertoSerie()
		{
			Conexion = new System.IO.Ports.SerialPort();
			FColaDatosEscribir = new ConcurrentQueue<byte[]>();
			// With 15000 ms timeouts, a blocked read or write throws after 15 seconds instead of
			// hanging its thread.
			Conexion.WriteTimeout = 15000;
			Conexion.ReadTimeout = 15000;
		}
		
		#region Eventos
		public event EntradaDatosEventHandler OnEntradaDatos;
		
    	public event System.EventHandler OnDatosEnviados;
    	
    	public override event ErrorDispositivoEventHandler OnError;
    	#endregion
		
		#region Funciones X
		public override bool Abrir(string NombrePuerto)
		{
			bool abrir = false;
			this.NombrePuerto = NombrePuerto;
			// If the port is already open, nothing is reconfigured and the method returns false,
			// although NombrePuerto has already been overwritten.
			if (Estado != enumEstadoPuerto.Abierto)
			{
				// A fresh object has BitsPorSegundo 0, so all four settings become 9600, 8 data
				// bits, no parity and one stop bit. This also replaces any data bits, parity or
				// stop bits set on their own.
				if (BitsPorSegundo < 1)
				{
					ValoresPorDefecto();
				}
				Conexion.Handshake = System.IO.Ports.Handshake.XOnXOff;
				Conexion.DtrEnable = true;
				Conexion.RtsEnable = true;
				Conexion.PortName = NombrePuerto;
				Conexion.BaudRate = BitsPorSegundo;
				Conexion.DataBits = BitsDeDatos;
				Conexion.StopBits = BitsParada;
				Conexion.Parity = Paridad;
				Conexion.ReadBufferSize = 10000;
    		
    			try
				{
					// A name not listed by the system returns false without raising OnError.
					if (ExistePuerto(Conexion.PortName))
					{
						Conexion.Open();
						Estado = enumEstadoPuerto.Abierto;
						// The threads start only after Open succeeds, so they never run against a
						// port that failed to open.
						HiloLeer = new Thread(Leer);
						HiloLeer.IsBackground = true;
						HiloLeer.Start();
						HiloEscribir = new Thread(Escribir);
						HiloEscribir.IsBackground = true;
						HiloEscribir.Start();
						abrir = true;
					}
					else
					{
						abrir = false;
					}
				}
				catch (Exception e)
				{
					if (OnError != null)
					{
						OnError(this, new ErrorDispositivoEventArgs("sPuertoSerie " + NombrePuerto, e.Message));
					}
					abrir = false;
				}
			}
			return abrir;
		}
		
		public bool ExistePuerto(string portName)
		{
			foreach (string item in System.IO.Ports.SerialPort.GetPortNames())
			{
				// Case-insensitive comparison, so "com3" matches "COM3".
				if (item.ToUpper() == portName.ToUpper())
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Stores the settings and then delegates. Defaults are applied only if the given baud rate
		/// is below 1.
		/// </summary>
		public bool Abrir(string NombrePuerto, int BitsPorSegundo, int BitsDeDatos, System.IO.Ports.StopBits BitsParada, System.IO.Ports.Parity Paridad)
		{
			this.NombrePuerto = NombrePuerto;
			this.BitsPorSegundo = BitsPorSegundo;
			this.BitsDeDatos = BitsDeDatos;
			this.BitsParada = BitsParada;
			this.Paridad = Paridad;
			return Abrir(NombrePuerto);
		}
		
		public override bool Cerrar()
		{
			bool cerrar = false;
			// With data still queued, closing is deferred: the writer thread closes the port once
			// the queue drains, and this call returns false.
			if (FColaDatosEscribir.Count > 0)
			{
				FAutoCerrarPuerto = true;
			}
			else
			{
				try
				{
					// The flags are set before Close so that both loops end on their next check.
					FFinalizarThreadLeer = true;
					FFinalizarThreadEscribir = true;
					Conexion.Close();
					Estado = enumEstadoPuerto.Cerrado;
					cerrar = true;
				}
				catch (Exception e)
				{
					if (OnError != null)
					{
						OnError(this, new ErrorDispositivoEventArgs("PuertoSerie " + NombrePuerto, e.Message));
					}
					cerrar = false;
				}
			}
			return cerrar;
		}
		
		public override void Leer()
		{
			byte[] datosEntrada = new byte[] { };
			
			if (!Conexion.IsOpen)
				return;
			
			while (true)
			{
				try
				{
					// Bytes are drained in bursts. The 10 ms pause and the recheck merge data
					// arriving in pieces into one event, for example two 8-byte chunks arriving 5
					// ms apart.
					while (Conexion.IsOpen && Conexion.BytesToRead > 0)
					{
						Proceso = enumProcesoPuerto.Leyendo;
						while (Conexion.BytesToRead > 0)
						{
							//Tengo que leer byte a byte, porque el metodo Read, necesita el 
							//número de bytes a leer, y no lo puedo conocer a prioris
							HelperNumerico.AddBytesToArray(ref datosEntrada, new byte[] { (byte)Conexion.ReadByte() });
							
							if (FFinalizarThreadLeer)
								break;
						}
						Thread.Sleep(10);
						//Es posible que se reciban datos durante la espera, así que
						//vuelvo a comprobar si hay datos para leer sin salir
						
						if (FFinalizarThreadLeer)
							break;
					}
					
					// If no handler is attached, the buffer is not cleared and keeps growing until
					// one is. ASCII decoding turns bytes above 127 into '?'.
					if (datosEntrada.Length > 0 && OnEntradaDatos != null)
					{
						byte[] byteRecibidos = new byte[datosEntrada.Length];
						// The bytes are copied and the buffer is reset before the event, so a
						// handler that takes time does not hold back new input.
						Array.Copy(datosEntrada, byteRecibidos, datosEntrada.Length);
						datosEntrada = new byte[] { };
						
						//Produczco un evento
						OnEntradaDatos(this, new EntradaDatosEventArgs(Encoding.ASCII.GetString(byteRecibidos)));
					}
					
					Proceso = enumProcesoPuerto.Esperando;
					Thread.Sleep(PERIODO_LEER);
					if (FFinalizarThreadLeer)
					{
						FFinalizarThreadLeer = false;
						break;
					}
				}
				catch (Exception e)
				{
					// Errors are reported and the loop carries on, so an exception never ends the
					// reading thread; it still waits its period and stops when asked.
					if (OnError != null)
					{
						OnError(this, new ErrorDispositivoEventArgs("PuertoSerie", e.Message));
					}
					Thread.Sleep(PERIODO_LEER);
					if (FFinalizarThreadLeer)
					{
						FFinalizarThreadLeer = false;
						break;
					}
            	}
			}
		}
		
		public override void Escribir(string datos, bool autoCerrarPuerto)
		{
			Escribir(Encoding.ASCII.GetBytes(datos), autoCerrarPuerto);
		}
		
		public override void Escribir(int caracterAscii, bool autoCerrarPuerto)
		{
			// Convert.ToByte throws OverflowException for values outside 0..255.
			byte[] datos = new byte[] { Convert.ToByte(caracterAscii) };
			Escribir(datos, autoCerrarPuerto);
		}
		
		public override void Escribir(Byte[] datos, bool autoCerrarPuerto)
		{
			// The flag is overwritten on each call, so the last caller's choice applies to the
			// whole queue.
			FAutoCerrarPuerto = autoCerrarPuerto;
			FColaDatosEscribir.Enqueue(datos);
			// Opening a closed port starts the writer thread, which then sends what was queued.
			if (Estado == enumEstadoPuerto.Cerrado)
			{
				Abrir(NombrePuerto);
			}
		}
		
		private void Escribir()
		{
			do
			{
				byte[] datos;
				// One buffer is sent per 100 ms cycle, so ten queued buffers take about one second
				// to go out.
				if (FColaDatosEscribir.TryDequeue(out datos))
				{
					
					if (Estado == enumEstadoPuerto.Cerrado)
					{
						if (!Abrir(NombrePuerto))
						{
							if (OnError != null)
							{
								OnError(this, new ErrorDispositivoEventArgs("PuertoSerie", "NoEscribirPuerto"));
							}
						}
					}
					
					if (Estado == enumEstadoPuerto.Abierto)
					{
						Proceso = enumProcesoPuerto.Escribiendo;
						try
						{
							Conexion.Write(datos, 0, datos.Length);
						}
						catch
						{
							if (OnError != null)
							{
								OnError(this, new ErrorDispositivoEventArgs("PuertoSerie", "NoEscribirPuerto"));
							}
						}
						Proceso = enumProcesoPuerto.Esperando;
						if (OnDatosEnviados != null)
						{
							OnDatosEnviados(this, new EventArgs());
						}
						
					}
				}
				else
				{
					// Auto-close happens only on a cycle that finds the queue empty, so every
					// queued buffer is attempted first.
					if (FAutoCerrarPuerto)
					{
						FAutoCerrarPuerto = false;
						Cerrar();
					}
				}
				Thread.Sleep(PERIODO_ESCRIBIR);
			}
			while (!FFinalizarThreadEscribir);
			FFinalizarThreadEscribir = false;
		}
		
		private void ValoresPorDefecto()
		{
			// These are the same defaults Abrir applies when no valid baud rate has been set.
			BitsPorSegundo = BITS_POR_SEGUNDO;
			BitsDeDatos = BITS_DE_DATOS;
			Paridad = PARIDAD;
			BitsParada = BITS_PARADA;
		}
		#endregion
	}
}
