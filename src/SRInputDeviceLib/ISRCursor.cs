/*
 * Declares an empty cursor contract and the class the container resolves for it.
 */
using Autofac;

namespace SRInputDeviceLib
{
    public interface ISRCursor
    {
    }

    [Register(typeof(ISRCursor))]
    public class SRCursor : ISRCursor
    {
    }
}
