/*
 * Holds the toolbar's command list, with one Comando for each of the five CMD_ constants. Each
 * Comando gets an image key and a selection group, and CanSelectItem is set to false. The
 * constructor calls Initialize, which clears the list and adds the commands in a fixed order
 * through AddComando. GetCommand looks a command up by id with a linear scan and returns null when
 * no command matches.
 */
using System;

namespace DrabeDex
{
    public class ToolBarCommands : ListaComandos
    {
        #region Constantes
        /// <summary>
        /// Ids do not follow the order in which commands are added: CMD_QUITARTARA is 3 but is
        /// added last, so look commands up by Id, not by position.
        /// </summary>
        public const Int16 CMD_TARA = 1;
        public const Int16 CMD_TNUMERICA = 2;
        public const Int16 CMD_CEROINICIAL = 4;
        public const Int16 CMD_K = 5;
        public const Int16 CMD_QUITARTARA = 3;
        #endregion

        #region Constructor
        public ToolBarCommands()
        {
            Initialize();
        }
        #endregion

        #region Private
        /// <summary>
        /// An id that matches no case is ignored and adds nothing.
        /// </summary>
        private void AddComando(int id)
        {
                Comando comando;

                switch (id)
                {
                    case CMD_TARA:
                        comando = new Comando(id, "", "Img_BotTara");
                        // Each command gets a different selection group (0, 1, 3, 4, 5), and no
                        // command here uses group 2.
                        comando.SelectionGroup = 0;
                        comando.CanSelectItem = false;
                         this.Add(comando);
                        break;
                    case CMD_CEROINICIAL:
                        comando = new Comando(id, "", "Img_BotCeroInicial");
                        comando.SelectionGroup = 1;
                        comando.CanSelectItem = false;
                       this.Add(comando);
                        break;
                    case CMD_K:
                        comando = new Comando(id, "", "Img_k");
                        comando.SelectionGroup = 3;
                        comando.CanSelectItem = false;
                        this.Add(comando);
                        break;
                    case CMD_TNUMERICA:
                        comando = new Comando(id, "", "Img_BotTaraNumerica");
                        comando.SelectionGroup = 4;
                        comando.CanSelectItem = false;
                        this.Add(comando);
                        break;
                    case CMD_QUITARTARA:
                        comando = new Comando(id, "", "Img_QuitarTara");
                        comando.SelectionGroup = 5;
                        comando.CanSelectItem = false;
                        this.Add(comando);
                        break;
                    default:
                        break;
                }
        }
        #endregion

        #region Public
        public Comando GetCommand(Int16 idcommand)
        {
            // Returns the first command whose Id matches, in enumeration order.
            foreach (Comando comando in this)
            {
                if (comando.Id == idcommand)
                    return comando;
            }
            return null;
        }
        public void Initialize()
        {
            // Clearing first lets Initialize be called again without adding the commands a second
            // time.
            this.Clear();

            // The order of these calls sets the enumeration order: TARA, TNUMERICA, CEROINICIAL,
            // K, QUITARTARA.
            AddComando(CMD_TARA);
            AddComando(CMD_TNUMERICA);
            AddComando(CMD_CEROINICIAL);
            AddComando(CMD_K);
            AddComando(CMD_QUITARTARA);
        }

        #endregion
    }
}
