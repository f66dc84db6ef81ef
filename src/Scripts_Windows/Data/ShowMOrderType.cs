/*
 * Two order display states; Complete is zero, the default value.
 */
namespace Farmland.Data
{
        enum ShowMOrderType
        {
                    //已解决的订单
                    Complete = 0,
                    //订单
                    Enough = 1,
        }
}
