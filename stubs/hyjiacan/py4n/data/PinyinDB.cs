// Stand-in for the rest of the vendored hyjiacan.py4n library's PinyinDB (a partial class beside
// src's part): the instance, the map and the built-in data (PinyinDB.Data.cs).
using System.Collections.Generic;

namespace hyjiacan.py4n.data
{
    internal sealed partial class PinyinDB
    {
        private static PinyinDB instance;
        private readonly Dictionary<char, string[]> map;
    }
}
