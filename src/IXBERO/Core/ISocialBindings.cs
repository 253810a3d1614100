using System;

namespace IXBERO.Core
{
    /// <summary>
    /// The platform's social features.
    /// </summary>
    public interface ISocialBindings
    {
        /// <summary>
        /// Offers the text and the image (PNG bytes) to the phone's sharing; shared tells whether
        /// the player shared them.
        /// </summary>
        void Share(string text, byte[] image, Action<bool> shared);
    }
}
