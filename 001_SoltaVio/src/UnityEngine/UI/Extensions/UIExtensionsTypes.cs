/*
 * Shared UI extension types: gradient direction and mode enums, a box-selection contract and
 * navigation modes.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public enum GradientDir
    {
        Vertical,
        Horizontal,
        DiagonalLeftToRight,
        DiagonalRightToLeft,
    }

    public enum GradientMode
    {
        Global,
        Local,
    }

    public interface IBoxSelectable
    {
        bool selected { get; set; }

        bool preSelected { get; set; }

        /// <summary>
        /// The name matches Component.transform, so a MonoBehaviour implementer meets this member
        /// without extra code.
        /// </summary>
        Transform transform { get; }
    }

    public enum NavigationMode
    {
        Auto,
        Manual,
    }
}
