/*
 * Command list with two entries, delete product and cancel, identified by CMD_DELETE and
 * CMD_CANCEL.
 */
namespace DrabeDex
{
    public class DeleteCommands : ListaComandos
    {
        public const int CMD_DELETE = 0;
        public const int CMD_CANCEL = 1;

        public DeleteCommands()
        {
            this.Add(new Comando(CMD_DELETE, "Delete Product"));
            this.Add(new Comando(CMD_CANCEL, "Cancel"));
        }
    }
}
