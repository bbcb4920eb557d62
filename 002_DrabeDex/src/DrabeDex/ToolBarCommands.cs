using System;

namespace DrabeDex
{
    public class ToolBarCommands : ListaComandos
    {
        #region Constantes
        /// <summary>
        /// IDs are not in toolbar order: CMD_QUITARTARA is 3 but is added last in Initialize.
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
        /// IDs without a case are ignored, so nothing is added for them.
        /// </summary>
        private void AddComando(int id)
        {
                Comando _comand;

                switch (id)
                {
                    case CMD_TARA:
                        _comand = new Comando(id, "", "Img_BotTara");
                        // Each command gets its own SelectionGroup (0, 1, 3, 4, 5), and none can
                        // be selected as an item.
                        _comand.SelectionGroup = 0;
                        _comand.CanSelectItem = false;
                         this.Add(_comand);
                        break;
                    case CMD_CEROINICIAL:
                        _comand = new Comando(id, "", "Img_BotCeroInicial");
                        _comand.SelectionGroup = 1;
                        _comand.CanSelectItem = false;
                       this.Add(_comand);
                        break;
                    case CMD_K:
                        _comand = new Comando(id, "", "Img_k");
                        _comand.SelectionGroup = 3;
                        _comand.CanSelectItem = false;
                        this.Add(_comand);
                        break;
                    case CMD_TNUMERICA:
                        _comand = new Comando(id, "", "Img_BotTaraNumerica");
                        _comand.SelectionGroup = 4;
                        _comand.CanSelectItem = false;
                        this.Add(_comand);
                        break;
                    case CMD_QUITARTARA:
                        _comand = new Comando(id, "", "Img_QuitarTara");
                        _comand.SelectionGroup = 5;
                        _comand.CanSelectItem = false;
                        this.Add(_comand);
                        break;
                    default:
                        break;
                }
        }
        #endregion

        #region Public
        /// <summary>
        /// Returns the first command with a matching Id, or null when none matches.
        /// </summary>
        public Comando GetCommand(Int16 idcommand)
        {
            foreach (Comando _c in this)
            {
                if (_c.Id == idcommand)
                    return _c;
            }
            return null;
        }
        public void Initialize()
        {
            // Clearing first lets Initialize run again without duplicating commands; the list
            // order follows these calls, not the ID values.
            this.Clear();

            AddComando(CMD_TARA);
            AddComando(CMD_TNUMERICA);
            AddComando(CMD_CEROINICIAL);
            AddComando(CMD_K);
            AddComando(CMD_QUITARTARA);
        }

        #endregion
    }
}
