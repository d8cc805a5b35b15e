/*
 * Splits one line into fields, gives 1-based access to them, and lets glom rejoin a run of fields
 * with the delimiter used for the split.
 */
using System;


namespace BELRENIX.Utility
{
    public class awkRow
    {
        public string line = "";
        public string[] nodes = new string[0];
        public int flds = 0;
        public bool isBlank = true;
        /// <summary>
        /// Holds the last delimiter so glom and copy can reuse it.
        /// </summary>
        protected string[] delim = new string[1] { "" };

        public int row(string buffer, char[] delimiter)
        {
            return row(buffer, new string(delimiter));
        }

        public string get(int nodeSub)
        {
            // nodeSub is 1-based; a column past the last field gives "".
            return (flds < nodeSub) ? "" : nodes[nodeSub - 1].Trim();
        }

        public string getHtml(int nodeSub)
        {
            if (flds < nodeSub) return "&nbsp;";
            if (nodes[nodeSub - 1].Trim().Length < 1) return "&nbsp;";
            return nodes[nodeSub - 1].Trim();
        }

        public virtual int row(string buffer, string delimiter)
        {
            delim[0] = delimiter;
            // The line is trimmed before splitting, so its outer spaces are lost. At most 255
            // fields are produced, the last holding any remainder, and a line that is empty after
            // trimming is marked blank.
            line = buffer.Trim();
            nodes = line.Split(delim, 255, StringSplitOptions.None);
            flds = nodes.Length;
            isBlank = false;
            if (flds < 1 || line.Length < 1) isBlank = true;

            return flds;
        }

        public string glom(int startNode)
        {
            // Joins from startNode to the last field: fields a, b, c split on '=' give glom(2) =
            // "b=c".
            return glom(startNode, flds - startNode + 1, delim[0]);
        }

        public string glom(int startNode, int len)
        {
            return glom(startNode, len, delim[0]);
        }

        public string glom(int startNode, int len, string delimiter)
        {
            int count = 0;
            string gBuff = "";

            if (startNode <= flds)
            {
                for (int i = startNode - 1; count < len && i < flds; count++)
                {
                    if (gBuff.Length > 0) gBuff += delimiter;
                    gBuff += nodes[i++];
                }
            }

            return gBuff;
        }

        public void copy(awkRow src)
        {
            // Re-splits the source's trimmed line with the source's delimiter instead of copying
            // its arrays.
            row(src.line, src.delim[0]);
        }
    }
}
