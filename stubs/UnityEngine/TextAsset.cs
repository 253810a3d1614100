// Stand-in for UnityEngine.TextAsset (Unity engine): the contents of a text or binary resource file.
using System.Text;

namespace UnityEngine
{
    /// <summary>A resource file's bytes, and the same bytes read as UTF-8 text.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }

        /// <summary>The bytes as UTF-8, without a leading byte-order mark.</summary>
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
    }
}
