/*
 * MonoBehaviour whose async Start has an empty body, so it does nothing.
 */
using Elrenex.Features.Client.StageLight;
using UnityEngine;

namespace Elrenex.Features.Client.StageLight
{
    public class LightGroupTest : MonoBehaviour
    {




        private async void Start()
        {
        }

    }
}
