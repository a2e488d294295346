/*
 * Single-method contract for removing the currently selected staged options item.
 */
namespace Zenmevel.Core.OptionsWindow
{
    public interface IStagedOptionsItemRemover
    {
        void RemoveSelectedItem();
    }
}
