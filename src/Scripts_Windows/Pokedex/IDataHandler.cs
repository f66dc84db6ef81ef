/*
 * Generic contract for a source that returns its items as a list.
 */
using System.Collections.Generic;

namespace Farmland.Pokedex {
    public interface IDataHandler<T> {
        List<T> FetchData ();
    }
}
