/*
 * Callback signature that receives result data as a string-keyed dictionary of objects.
 */
using System;
using System.Collections.Generic;

namespace Ixnelix {
    public delegate void FbRequestSuccess (Dictionary<string, Object> data);
}
