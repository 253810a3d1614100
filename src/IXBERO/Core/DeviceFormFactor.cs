/*
 * Names the two device sizes the game tells apart: phone and tablet.
 */
namespace IXBERO.Core
{
    public enum DeviceFormFactor
    {
        Phone,
        Tablet
    }
}
