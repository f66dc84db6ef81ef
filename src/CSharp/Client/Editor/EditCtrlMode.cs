/*
 * Declares the three editor control modes: selecting, editing a cell and locking a cell.
 */
namespace Farmland
{
    public enum EditCtrlMode
    {
        CM_Select,
        CM_EditCell,
        CM_LockCell
    }
}
