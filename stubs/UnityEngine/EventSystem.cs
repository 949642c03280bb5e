// Stand-in for the Unity engine's EventSystem: only the current one, which hosts coroutines; not
// Unity's code.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void Awake()
        {
            current = this;
        }
    }
}
