/*
 * Exposes public methods that take a single string, suitable for UI events, and forward an
 * animator parameter to every Animator in the array. Each string is split on ',' or ';' into a key
 * and a value. The key must come first. The value is converted to the parameter's type before
 * being applied to all animators.
 */
using UnityEngine;

namespace Ixvavo
{
    // Note: This script is created for demonstration purpose.
    public class AnimatorController : MonoBehaviour
    {
        public Animator[] animators;
        // Enable / Disable objects
        public void SwapVisibility(GameObject obj)
        {
            obj.SetActive(!obj.activeSelf);
        }

        public void SetFloat(string parameter = "key,value")
        {
            string[] values = parameter.Split(new[] { ',', ';' });
            string key = values[0];
            // Invariant culture makes "speed,1.5" give 1.5 on every device locale. Without it, a
            // comma-decimal locale would read the text differently.
            float value = (float)System.Convert.ToDouble(values[1], System.Globalization.CultureInfo.InvariantCulture);
            Debug.Log(key + " " + value);
            foreach(var item in animators)
                item.SetFloat(key, value);
        }
        public void SetInt(string parameter = "key,value")
        {
            string[] values = parameter.Split(new[] { ',', ';' });
            string key = values[0];
            // Unlike SetFloat, this converts with the current culture.
            int value = System.Convert.ToInt32(values[1]);
            Debug.Log(key + " " + value);
            foreach (var item in animators)
                item.SetInteger(key, value);
        }
        public void SetBool(string parameter = "key,value")
        {
            string[] values = parameter.Split(new[] { ',', ';' });
            string key = values[0];
            // Accepts "true" or "false" in any letter case. Other text throws.
            bool value = System.Convert.ToBoolean(values[1]);
            Debug.Log(key + " " + value);
            foreach (var item in animators)
                item.SetBool(key, value);
        }
        public void SetTrigger(string parameter = "key,value")
        {
            // Only the key is used, so "jump" or "jump,anything" both fire the trigger.
            string[] values = parameter.Split(new[] { ',', ';' });
            string key = values[0];
            Debug.Log(key);
            foreach (var item in animators)
                item.SetTrigger(key);
        }
    }
}
