/*
 * Exception carrying an HTTP status and an error code alongside the message; both codes have
 * private setters and are set only by the first constructor.
 */
using System;

namespace IXBERO.Cloud
{
    public class QuanoTroException : Exception
    {
        public QuanoTroException(string message, int httpCode, int errorCode) : base(message)
        {
            HttpCode = httpCode;
            ErrorCode = errorCode;
        }

        /// <summary>
        /// This and the next constructor leave HttpCode and ErrorCode at zero.
        /// </summary>
        public QuanoTroException(string message) : base(message)
        {
        }

        public QuanoTroException(string message, Exception inner) : base(message, inner)
        {
        }

        public int ErrorCode
        {
            get
            {
                return this._errorCode;
            }

            private set
            {
                this._errorCode = value;
            }
        }

        public int HttpCode
        {
            get
            {
                return this._httpCode;
            }

            private set
            {
                this._httpCode = value;
            }
        }

        private int _errorCode;
        private int _httpCode;
    }
}
