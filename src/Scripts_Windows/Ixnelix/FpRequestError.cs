/*
 * Callback signature that receives failure details as an IxnelixError rather than a string.
 */
namespace Ixnelix {
    public delegate void FpRequestError (IxnelixError error);
}
