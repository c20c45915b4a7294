// Stand-in for the program's own hidden string table. The strings that the code looks up by
// number (command prefixes, RFID command text, the network status query) are not in this
// source; none is decoded or worked out here. Get returns a marker that names the number.
namespace StringTable
{
    public static class StringTable
    {
        public static string Get(int id)
        {
            return "[" + id + "]";
        }
    }
}
