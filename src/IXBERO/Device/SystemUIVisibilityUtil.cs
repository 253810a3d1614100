namespace IXBERO.Device
{
    public static class SystemUIVisibilityUtil
    {
        /// <summary>
        /// Re-applies the phone's full-screen mode, e.g. after a resume.
        /// </summary>
        public static void FixSystemUIVisibility()
        {
            // The device is not rebuilt: a desktop has no system bars to hide.
        }
    }
}
