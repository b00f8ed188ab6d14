// Stands in for Unity's API (UnityEngine.UI and UnityEngine.Analytics): the slider's value, and
// analytics events written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        float mValue;
        public float maxValue = 1;

        /// <summary>Kept between 0 and maxValue, as Unity's slider does.</summary>
        public float value { get { return mValue; } set { mValue = System.Math.Clamp(value, 0, maxValue); } }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value)));
        }
    }
}
