/*
 * Observable list of Comando that adds lookup and removal by Id, each scanning in order and acting
 * on the first match.
 */
using System.Collections.ObjectModel;

namespace DrabeDex
{
    public class ListaComandos : ObservableCollection<Comando>
    {
        public Comando GetComandoByID(int id)
        {
            foreach(Comando comando in this)
            {
                if(comando.Id == id)
                {
                   return comando;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first match, and with no match the list is left unchanged.
        /// </summary>
        public void RemoveComandoById(int id)
        {
            for (int i = 0; i < this.Count; i++)
            {
                var comando = this[i];
                if (comando.Id == id)
                {
                    this.RemoveAt(i);
                    break;
                }
            }
        }
    }
}
