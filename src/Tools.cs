/*
 * Static helpers: a float compare with a tolerance, millisecond time text, removal of a
 * transform's children, and a chain of Instantiate overloads. Each overload fills in a default
 * (zero local position, identity rotation, unit scale) and passes on to the last one, which clones
 * the prefab, reparents the clone and sets its local transform.
 */
using UnityEngine;

namespace XUtils
{
    /// <summary>
    /// Small helpers for numbers, time text and cloning prefabs under a parent.
    /// </summary>
    public static class Tools
    {
        public static bool FloatEqual(float a, float b, float tolerance)
        {
            // The bound is inclusive: a difference equal to the tolerance counts as equal, and a
            // tolerance of 0 demands an exact match.
            return Mathf.Abs(a - b) <= tolerance;
        }

        /// <summary>
        /// Milliseconds as "mm:ss.fff", e.g. 83500 gives "01:23.500" and 0 gives "00:00.000".
        /// </summary>
        public static string convertToMinuteTime(int milliseconds)
        {
            // Minutes do not wrap at an hour, so 3,600,000 gives "60:00.000".
            return string.Format("{0:00}:{1:00}.{2:000}", milliseconds / 60000, milliseconds / 1000 % 60, milliseconds % 1000);
        }

        public static void DestroyChildren(Transform parent)
        {
            // Object.Destroy takes effect at the end of the frame, so the children are still
            // counted in childCount right after this returns.
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static GameObject instantiateUI(GameObject prefab, Transform parent)
        {
            return instantiateUI(prefab, parent, Vector3.zero);
        }

        public static GameObject instantiateUI(GameObject prefab, Transform parent, Vector3 localPosition)
        {
            return Instantiate(prefab, parent, localPosition);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent, Vector3 localPosition)
        {
            return Instantiate(prefab, parent, localPosition, Quaternion.identity, Vector3.one);
        }

        public static GameObject Instantiate(GameObject prefab, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
        {
            // Parenting after cloning keeps the world pose, but the three lines below then
            // overwrite the local values. A null parent leaves the clone at the scene root, where
            // its local values are world values.
            GameObject obj = Object.Instantiate(prefab);
            obj.transform.SetParent(parent);
            obj.transform.localPosition = localPosition;
            obj.transform.localRotation = localRotation;
            obj.transform.localScale = localScale;
            return obj;
        }
    }
}
