/*
 * Callback signature that receives an error as a plain string.
 */
using System;

namespace Ixnelix {
    public delegate void FbRequestError (String error);
}
