/*
 * Declares an inspector attribute that carries a readonly float minimum for serialized fields.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Moments
{
    // Attributes
    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;
        public MinAttribute(float min)
        {
            this.min = min;
        }
    }
}
