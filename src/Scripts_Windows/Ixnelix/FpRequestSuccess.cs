/*
 * Callback signature for successful requests, delivering string-keyed result data.
 */
using System.Collections.Generic;

namespace Ixnelix {
    public delegate void FpRequestSuccess (Dictionary<string, object> data);
}
