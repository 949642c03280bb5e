using System.Collections.Generic;
using System.Linq;

namespace SRInputDeviceLib
{
    /// <summary>
    /// Holds the parts a device registers (main input, key codes, cursor, gamepads) in order.
    /// </summary>
    public class SRDevicePartManager
    {
        readonly List<object> m_deviceParts = new List<object>();

        public void AddDevicePart(object part)
        {
            m_deviceParts.Add(part);
        }

        public T GetDevicePartByType<T>()
        {
            return m_deviceParts.OfType<T>().FirstOrDefault();
        }

        public List<T> GetDevicePartsByType<T>()
        {
            return m_deviceParts.OfType<T>().ToList();
        }
    }
}
