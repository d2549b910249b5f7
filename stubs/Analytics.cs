// Stand-in for the analytics service (UnityEngine.Analytics): prints and keeps each custom event;
// nothing leaves the machine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Each event sent, as "name key=value, …".
        /// </summary>
        public static readonly List<string> events = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var line = customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Host.Print("[analytics] " + line);
            events.Add(line);
        }
    }
}
