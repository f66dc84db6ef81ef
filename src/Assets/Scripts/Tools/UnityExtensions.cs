using System;
using Farmland.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ExtensionMethods
{
    public static class UnityExtensions
    {
        /// <summary>
        /// The find in child.
        /// </summary>
        /// <param name="transform"> The transform. </param>
        /// <param name="name"> The name. </param>
        /// <returns> The Transform. </returns>
        public static Transform FindInChild(this Transform transform, string name)
        {
            if (transform == null)
            {
                return null;
            }

            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            Transform result = transform.Find(name);
            if (result != null)
            {
                return result;
            }
            for (var i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                result = FindInChild(child, name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// The find in childs.
        /// </summary>
        /// <param name="transform"> The transform. </param>
        /// <param name="name"> The name. </param>
        /// <returns> The Transform. </returns>
        public static Transform FindInChilds(this Transform transform, string name)
        {

            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            List<string> lvName = name.Split('*').ToList();

            Transform target = transform;
            while (lvName.Count > 0)
            {
                string child = lvName[0];
                lvName.RemoveAt(0);

                target = FindInChild(target, child);
                if (target == null)
                {
                    return null;
                }
            }

            return target;
        }


        /// <summary>
        /// The find parent.
        /// </summary>
        /// <param name="transform"> The transform. </param>
        /// <param name="name"> The name. </param>
        /// <param name="contains"> The contains. </param>
        /// <returns> The Transform. </returns>
        public static Transform FindParent(this Transform transform, string name, bool contains = false)
        {

            Transform target = transform;
            while (target != null)
            {
                if (contains)
                {
                    if (target.name.Contains(name))
                    {
                        return target;
                    }
                }
                else
                {
                    if (target.name == name)
                    {
                        return target;
                    }
                }

                target = target.parent;
            }

            return null;
        }

        /// <summary>
        /// The clamp.
        /// </summary>
        /// <param name="value"> The value. </param>
        /// <param name="min"> The min. </param>
        /// <param name="max"> The max. </param>
        /// <returns> The Vector3. </returns>
        public static Vector3 Clamp(this Vector3 value, Vector3 min, Vector3 max)
        {
            value.x = Mathf.Clamp(value.x, min.x, max.x);
            value.y = Mathf.Clamp(value.y, min.y, max.y);
            value.z = Mathf.Clamp(value.z, min.z, max.z);
            return value;
        }

        /// <summary>
        /// The divide.
        /// </summary>
        /// <param name="a"> The. </param>
        /// <param name="b"> The. </param>
        /// <returns> The Vector3. </returns>
        public static Vector3 Divide(this Vector3 a, Vector3 b)
        {
            // A component of b whose magnitude is within float.Epsilon leaves that component of a
            // unchanged instead of dividing.
            a.x = Mathf.Abs(b.x) > float.Epsilon ? a.x / b.x : a.x;
            a.y = Mathf.Abs(b.y) > float.Epsilon ? a.y / b.y : a.y;
            a.z = Mathf.Abs(b.z) > float.Epsilon ? a.z / b.z : a.z;
            return a;
        }

        /// <summary>
        /// The mod range.
        /// </summary>
        /// <param name="a"> The. </param>
        /// <param name="x"> The x. </param>
        /// <param name="y"> The y. </param>
        /// <param name="z"> The z. </param>
        /// <returns> The Vector3. </returns>
        public static Vector3 ModRange(this Vector3 a, float x, float y, float z)
        {
            // The int cast truncates toward zero. With x = 180, a.x = 270 gives (450/360) → 1, so
            // the result is 270 − 360 = −90.
            a.x = a.x - (2f * x) * (int)((a.x + x) / (2f * x));
            a.y = a.y - (2f * y) * (int)((a.y + y) / (2f * y));
            a.z = a.z - (2f * z) * (int)((a.z + z) / (2f * z));
            return a;
        }

        /// <summary>
        /// The invoke safe.
        /// </summary>
        /// <param name="callback"> The callback. </param>
        public static void InvokeSafe(this Action callback)
        {
            if (callback == null)
            {
                return;
            }

            callback.Invoke();
        }

        /// <summary>
        /// The invoke safe.
        /// </summary>
        /// <param name="callback"> The callback. </param>
        public static void InvokeSafe<T>(this Action<T> callback, T obj)
        {
            if (callback == null)
            {
                return;
            }

            callback.Invoke(obj);
        }
    }
}
