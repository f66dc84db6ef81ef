/*
 * Declares the three states a cell can take: free, unavailable or occupied.
 */
namespace Farmland
{
    public enum CellType
    {
        free,
        unavailable,
        occupied
    }
}
