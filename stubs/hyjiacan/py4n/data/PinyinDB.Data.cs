// Stand-in data for hyjiacan.py4n's PinyinDB: one line a character, the character then its
// readings (lower case, tone number), comma-separated. Built from Unihan's kMandarin readings.
namespace hyjiacan.py4n.data
{
    internal sealed partial class PinyinDB
    {
        private const string DATA = "";
    }
}
