/*
 * Unity component holding a group's name; only one is allowed per GameObject.
 */
using UnityEngine;

namespace Elrenex.Core.Models
{
    [DisallowMultipleComponent]
    public class GroupInfo : MonoBehaviour
    {
        [field: SerializeField]
        public string Name { set; get; }
    }
}
