/*
 * Drives ControllerLicencia through test doubles registered in Container.Instance. One is a view
 * that records the last instance built and the message shown. The other is a security service with
 * no stored licence that records any key saved. The test expects a key to be refused with a
 * message, with nothing saved and the controller still open, and Cancelar to close it with result
 * false.
 */
using System;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Modules.Licencia;
using Xunit;

namespace Tests.PelbeRenScale
{
    public class LicenceTests
    {
        private class View : IViewLicencia
        {
            /// <summary>
            /// The controller builds the view through the container, and the constructor sets this
            /// field so the test can reach that instance.
            /// </summary>
            public static View Last;

            public View()
            {
                Last = this;
            }

            public event EventHandler OnAceptar;

            public event EventHandler OnCancelar;

            public string Clave { get; set; }

            public string Mensaje { get; private set; }

            public void Mostrar()
            {
            }

            public void MostrarMensaje(string mensaje)
            {
                this.Mensaje = mensaje;
            }

            public void Aceptar()
            {
                this.OnAceptar(this, EventArgs.Empty);
            }

            public void Cancelar()
            {
                this.OnCancelar(this, EventArgs.Empty);
            }
        }

        private class Seguridad : IDataServiceSeguridad
        {
            public static string Guardada;

            public string GetLicencia()
            {
                return null;
            }

            public void GuardarLicencia(string clave)
            {
                Guardada = clave;
            }
        }

        [Fact]
        public void EveryKeyIsRefusedAndOnlyCancelCloses()
        {
            Container.Instance.RegisterType<IViewLicencia>(typeof(View));
            Container.Instance.RegisterType<IDataServiceSeguridad>(typeof(Seguridad));

            ControllerLicencia controller = new ControllerLicencia();
            View view = View.Last;
            // This stays null until OnClosed fires, so null after Aceptar means the controller has
            // not closed.
            object result = null;
            controller.OnClosed += (sender, e) => result = e.Result;
            controller.Execute(null);

            view.Clave = "PELBE-0001-ABCD";
            view.Aceptar();
            Assert.Null(result);
            Assert.Equal("Licencia no válida.", view.Mensaje);
            Assert.Null(Seguridad.Guardada);

            view.Cancelar();
            Assert.Equal(false, result);
        }
    }
}
