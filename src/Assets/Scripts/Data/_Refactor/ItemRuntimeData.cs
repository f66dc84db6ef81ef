/*
 * Mutable per-item state paired with ItemConfigData, holding only the count.
 */
namespace Farmland.Data
{
    public class ItemRuntimeData
    {
        public int m_cnt;

        public ItemRuntimeData()
        {
        }
    }
}
