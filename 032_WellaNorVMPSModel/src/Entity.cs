/*
 * Serializable model for an infrastructure entity and its typed links to other entities. An Entity
 * can be built from a VirtualMachine or Host object, copying that object's ID and Name and setting
 * Type to match.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// A directed, typed link from one Entity to another.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class EntityRelationship
    {
        [DataMember]
        public RelationType Type { get; set; }

        [DataMember]
        public Entity From { get; set; }

        [DataMember]
        public Entity To { get; set; }

    }

    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Entity : VrmEntity, IHasProperties
    {
        [DataMember]
        public EntityType Type { get; set; }

        /// <summary>
        /// A public field rather than a property, with no initializer, so it stays null until
        /// assigned.
        /// </summary>
        [DataMember]
        public List<EntityRelationship> Relationships;

        [DataMember]
        public PropertyList Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        /// <summary>
        /// Appends to whichever list Properties currently holds.
        /// </summary>
        public void AddProperty( NameValue property)
        {
            this.properties.Add(property);
        }

        private PropertyList properties = new PropertyList();

        public Entity()
        {
        }

        public Entity(VrmEntityBase other)
        {
            // Only VirtualMachine and Host are supported; any other type throws
            // ApplicationException with the type, ID and name in the message, and nothing is
            // copied.
            if (other is VirtualMachine)
            {
                this.Type = EntityType.VirtualMachine;
            }
            else if (other is Host)
            {
                this.Type = EntityType.Host;
            }
            else
            {
                throw new ApplicationException(string.Format(
                    "Entity conversion not supported for object type {0} id {1} name {2}",
                    other.GetType(), other.ID, other.Name)
                    );
            }
            this.ID = other.ID;
            this.Name = other.Name;
        }
    }
}
