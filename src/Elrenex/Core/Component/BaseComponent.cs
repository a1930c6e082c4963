/*
 * Abstract Unity base for components. It gives every instance an Id, generating one in Awake only
 * when none was set or loaded.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Elrenex._App.Core.Generators;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;
using Elrenex.Core.Models.Project;

namespace Elrenex.Core.Component
{
    [DataContract]
    public abstract class BaseComponent : MonoBehaviour, IComponent, IConfigableComponent
    {
        static readonly ShortUUIDGenerator IdGenerator =  new ShortUUIDGenerator("c");

        GameObject m_gameObject ;

        /// <summary>
        /// The SerializeField on the backing field lets Unity save the Id, and DataMember puts it
        /// in JSON.
        /// </summary>
        [field: SerializeField] [DataMember] 
        public virtual string Id { set;get; }

         
        // MonoBehaviour Component Life Cycle  

        protected virtual void Awake()
        {
            // A non-empty Id from a saved scene or from JSON is kept. Subclasses that override
            // Awake must call base.Awake to get a generated Id.
            if (string.IsNullOrEmpty(Id))
            {
                Id = IdGenerator.NextSeq(); 
            }
        }

        protected void Start()
        {

        }
    }

}
