/*
 * Declares four sealed PropertyAttribute types that hold the data given at the field's
 * declaration: a name with a writable dirty flag, a float lower bound, a method name, and an empty
 * group marker.
 */
using UnityEngine.Rendering;

namespace UnityEngine.PostProcessing
{
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        /// <summary>
        /// Unlike name, this field is writable, so code reading the attribute can set and clear it.
        /// </summary>
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        /// <summary>
        /// Only stores the bound; nothing here clamps values.
        /// </summary>
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
    }

    public sealed class TrackballAttribute : PropertyAttribute
    {
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
    }

    public sealed class TrackballGroupAttribute : PropertyAttribute
    {
        public TrackballGroupAttribute()
        {}
    }
}
