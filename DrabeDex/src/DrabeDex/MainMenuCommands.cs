/*
 * Builds the fixed main-menu list of six commands, each with a title, an image resource key and
 * selection turned off. Initialize clears the list and adds them in the order Sale, Packing,
 * Documents, Network, Special Options and scale configuration, and the constructor calls it once.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrabeDex
{
    public class MainMenuCommands : ListaComandos
    {
        public const int CMD_SALE           = 1;
        public const int CMD_PACKING        = 2;
        public const int CMD_DOCUMENTS      = 3;
        public const int CMD_NETWORK        = 4;
        public const int CMD_SPECIALOPTIONS = 5;
        public const int CMD_SCALECONFIG   = 6;

        public MainMenuCommands()
        {
            Initialize();
        }

        /// <summary>
        /// Each known id gets its own title and image key; an id with no case adds nothing.
        /// </summary>
        private void AddComando(int id)
        {
            switch (id)
            {
                case CMD_NETWORK:
                    Comando cmdNetwork = new Comando(id, "Network", "Img_MainNetwork");
                    cmdNetwork.CanSelectItem = false;
                    this.Add(cmdNetwork);
                    break;
                case CMD_SCALECONFIG:
                    Comando cmdConfiguration = new Comando(id, "Configuration", "Img_MainCalibration");
                    cmdConfiguration.CanSelectItem = false;
                    this.Add(cmdConfiguration);
                    break;
                case CMD_SPECIALOPTIONS:
                    Comando cmdSpecialOptions = new Comando(id, "Special Options", "Img_MainConfig");
                    cmdSpecialOptions.CanSelectItem = false;
                    this.Add(cmdSpecialOptions);
                    break;
                case CMD_DOCUMENTS:
                    Comando cmdDocuments = new Comando(id, "Documents", "Img_MainDocuments");
                    cmdDocuments.CanSelectItem = false;
                    this.Add(cmdDocuments);
                    break;
                case CMD_SALE:
                    Comando cmdSale = new Comando(id, "Sale", "Img_MainSale");
                    cmdSale.CanSelectItem = false;
                    this.Add(cmdSale);
                    break;
                case CMD_PACKING:
                    Comando cmdPacking = new Comando(id, "Packing", "Img_MainPacking");
                    cmdPacking.CanSelectItem = false;
                    this.Add(cmdPacking);
                    break;
            }
        }

        public void Initialize()
        {
            // Clearing first lets Initialize be called again without duplicating entries; the
            // calls below fix the order of the list.
            this.Clear();
            AddComando(CMD_SALE);
            AddComando(CMD_PACKING);        
            AddComando(CMD_DOCUMENTS);
            AddComando(CMD_NETWORK);
            AddComando(CMD_SPECIALOPTIONS);
            AddComando(CMD_SCALECONFIG);
        }
    }
}
