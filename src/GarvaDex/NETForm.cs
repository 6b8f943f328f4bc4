/*
 * Builds a WWWForm whose checksummed fields also append their text values to a buffer, in call
 * order and with no separator. AddChecksum adds a CHECKSUM field holding MD5.Get of that buffer.
 * Plain AddField calls stay out of the sum, and AddChecksum belongs after the last checksummed
 * field.
 */
using System.Text;
using UnityEngine;

namespace GarvaDex
{
    /// <summary>
    /// A form whose fields also fold into a running checksum, sent last as CHECKSUM.
    /// </summary>
    public class NETForm : WWWForm
    {
        private readonly StringBuilder folded = new StringBuilder();

        public void AddFieldWithChecksum(string fieldName, string value)
        {
            AddField(fieldName, value);
            // Values run together, so fields "1" and "23" sum the same as "12" and "3".
            folded.Append(value);
        }

        public void AddFieldWithChecksum(string fieldName, int value)
        {
            AddFieldWithChecksum(fieldName, value.ToString());
        }

        public void AddFieldWithChecksum(string fieldName, long value)
        {
            AddFieldWithChecksum(fieldName, value.ToString());
        }

        public void AddFieldWithChecksum(string fieldName, bool value)
        {
            AddFieldWithChecksum(fieldName, value ? "1" : "0");
        }

        public void AddChecksum()
        {
            AddField("CHECKSUM", MD5.Get(folded.ToString()));
        }
    }
}
