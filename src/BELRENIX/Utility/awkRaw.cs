/*
 * Keeps the untrimmed input line in raw, since awkRow stores only the trimmed line.
 */
namespace BELRENIX.Utility
{
    public class awkRaw : awkRow
    {
        public string raw="";
        public override int row(string buffer, string delimiter)
        {
            raw = buffer;

            return base.row (buffer, delimiter);
        }
    }
}
