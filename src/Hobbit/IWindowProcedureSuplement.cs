/*
 * Lets an outside object see each window message before the form handles it.
 */
using System.Windows.Forms;

namespace EvnoRel
{
    public interface IWindowProcedureSuplement
    {
        void WndProc(ref Message message);
    }
}
