/*
 * Unity component holding an addressable catalog URL and key, with serialized backing fields; only
 * one is allowed per GameObject.
 */
using UnityEngine;

namespace Elrenex.Core.Models
{
    [DisallowMultipleComponent]
    public class AddressableInfo : MonoBehaviour
    {
        [field: SerializeField]
        public string CatalogUrl { set; get;  }
        [field: SerializeField]
        public string Key { set; get;  }


    }
}
