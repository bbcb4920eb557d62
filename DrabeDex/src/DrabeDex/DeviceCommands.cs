namespace DrabeDex
{
    /// <summary>
    /// The device bar of the toolbar. MainWindow handles the ids: 100 prints (a blank label on the
    /// packing printer, a feed on the receipt printer) and 101 opens the cash drawer.
    /// </summary>
    public class DeviceCommands : ListaComandos
    {
        public const int CMD_PRINT = 100;
        public const int CMD_DRAWER = 101;

        public DeviceCommands()
        {
            Comando comando = new Comando(CMD_PRINT, "Print", "Img_Print");
            comando.CanSelectItem = false;
            this.Add(comando);

            comando = new Comando(CMD_DRAWER, "Drawer", "Img_Drawer");
            comando.CanSelectItem = false;
            this.Add(comando);
        }
    }
}
