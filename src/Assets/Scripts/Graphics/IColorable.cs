/*
 * Anything whose Unity Color can be read and set, as IAnimation is.
 */
using UnityEngine;

namespace Assets.Scripts.Graphics
{
    public interface IColorable
    {
        Color Color { get; set; }
    }
}
