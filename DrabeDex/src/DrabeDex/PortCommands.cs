/*
 * Fills a command list with choices for serial port setup: either the machine's port names or a
 * fixed set of baud rates. Each choice becomes a Comando whose number is its position in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace DrabeDex
{
    public class PortCommands : ListaComandos
    {
        private List<string> GetPorts()
        {
            string[] stringPortNames = SerialPort.GetPortNames();
            List<string> ports = stringPortNames.ToList<string>();
            // Default string sort, so "COM10" comes before "COM2". The index assigned below
            // follows this sorted order.
            ports.Sort();
            return ports;
        }

        public void SetCommandsPortNumber()
        {
            this.Clear();
            List<String> ports = GetPorts();

            int index = 0;
            foreach (string port in ports)
            {
                Comando comando = new Comando(index, port);
                Add(comando);
                index++;
            }
        }

        public void SetCommandsBauds()
        {
            this.Clear();

            this.Add(new Comando(0, "2400"));
            this.Add(new Comando(1, "9600"));
            this.Add(new Comando(2, "19200"));
            this.Add(new Comando(3, "38400"));
            this.Add(new Comando(4, "57600"));
            this.Add(new Comando(5, "115200"));
        }
    }
}
