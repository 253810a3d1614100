// Stand-in for UnityEngine.WWWForm (Unity engine): form fields sent as an application/x-www-form-urlencoded body.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>Fields for a POST; <see cref="data"/> is the url-encoded UTF-8 body.</summary>
    public class WWWForm
    {
        private readonly StringBuilder _body = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (_body.Length > 0)
            {
                _body.Append('&');
            }
            _body.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? string.Empty));
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(_body.ToString()); }
        }

        internal Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
