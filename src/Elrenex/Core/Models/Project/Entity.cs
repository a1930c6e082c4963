using System;
using System.Collections.Generic;
using System.Linq;
using Elrenex.Core.Component;

namespace Elrenex.Core.Models.Project
{
    /// <summary>
    /// 实体对象
    /// </summary>
    [Serializable]
    public class Entity
    {
        /// <summary>
        /// Children reference their parent through parentId, which is what stays of the hierarchy
        /// once the tree is flattened.
        /// </summary>
        public string id;


        public string parentId;

        /// <summary>
        /// 实体是否是组类型
        /// </summary>
        public bool IsGroup;

        /// <summary>
        /// 物体名称
        /// </summary>
        public string name;

        /// <summary>
        /// 物体类型
        /// </summary>
        public string type;

        /// <summary>
        /// 物体对应资源key
        /// </summary>
        public string key;

        /// <summary>
        /// 物件上的资源列表
        /// </summary>
        public List<Elrenex.Core.Component.IComponent> components = new ();

        /// <summary>
        /// 标签列表
        /// </summary>
        public List<string> tags = new List<string>();

        public List<Entity> children = new List<Entity>(); //组内的直接子物件列表

        /// <summary>
        /// Returns the first component of type T; if none is found, a reference type gives null and
        /// a value type throws on the cast.
        /// </summary>
        public T GetComponent<T>()
        {
            
            // The order of the list decides which match wins when several components are of type
            // T.
            var found = components.FirstOrDefault((v) => v is T);
            
            return (T) found;
        }

        /// <summary>
        /// GetProperty(Type) here always returns null, so T must be a nullable or reference type or
        /// the cast throws.
        /// </summary>
        public T GetProperty<T>()
        {
            return (T) GetProperty(typeof(T));
        }

        public object GetProperty(Type type)
        {
            // Always null for every type.
            return null;
        }

        /// <summary>
        /// A shallow copy: the lists are new, but the child entities and components are the same
        /// instances. IsGroup is copied as well.
        /// </summary>
        public Entity Clone()
        {
            return new Entity
            {
                id = id,
                parentId = parentId,
                IsGroup = IsGroup,
                key = key,
                name = name,
                type = type,
                tags = tags.ToList(),
                children = children.ToList(),
          components = components .ToList()
    };
        }

    }
}
