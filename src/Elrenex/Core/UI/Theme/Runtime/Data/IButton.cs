/*
 * Contract exposing a single sprite as the base image for buttons.
 */
using UnityEngine;

namespace Elrenex.Core.UI.Theme.Runtime.Data
{
    public interface IButton
    {
        public Sprite BaseImage { get; }
    }
}
