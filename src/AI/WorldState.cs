using System.Collections;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// A table of properties with one slot per PROPERTY_KEY; an empty slot is null. Setting a
    /// property always replaces its slot with a new one, and a copy copies every property, so
    /// states handed from node to node never share a property.
    /// </summary>
    public class WorldState
    {
        WorldStateProperty[] properties;

        public WorldState()
        {
            properties = new WorldStateProperty[(int)PROPERTY_KEY.Count];
        }

        public WorldState(WorldState other) : this()
        {
            for (int i = 0; i < properties.Length; i++)
            {
                if (other.properties[i] != null)
                    properties[i] = new WorldStateProperty(other.properties[i]);
            }
        }

        public void SetProperty(PROPERTY_KEY key, PROPERTY_TYPE type, bool value)
        {
            NewProperty(key, type).boolValue = value;
        }

        /// <summary>
        /// The property holds for the given object.
        /// </summary>
        public void SetProperty(PROPERTY_KEY key, PROPERTY_TYPE type, GameObject value)
        {
            WorldStateProperty property = NewProperty(key, type);
            property.contextualData = value;
            property.boolValue = true;
        }

        /// <summary>
        /// The property holds at the given position.
        /// </summary>
        public void SetProperty(PROPERTY_KEY key, PROPERTY_TYPE type, Vector3 value)
        {
            WorldStateProperty property = NewProperty(key, type);
            property.position = value;
            property.boolValue = true;
        }

        /// <summary>
        /// The property takes its value from the goal's property at variableKey.
        /// </summary>
        public void SetProperty(PROPERTY_KEY key, PROPERTY_TYPE type, PROPERTY_KEY variableKey)
        {
            NewProperty(key, type).variableWorldStatekey = variableKey;
        }

        /// <summary>
        /// Stores a copy of property under key.
        /// </summary>
        public void SetProperty(PROPERTY_KEY key, WorldStateProperty property)
        {
            WorldStateProperty copy = new WorldStateProperty(property);
            copy.key = key;
            properties[(int)key] = copy;
        }

        WorldStateProperty NewProperty(PROPERTY_KEY key, PROPERTY_TYPE type)
        {
            WorldStateProperty property = new WorldStateProperty(key, type);
            properties[(int)key] = property;
            return property;
        }

        public WorldStateProperty GetProperty(PROPERTY_KEY key)
        {
            return GetWorldStateProperty((int)key);
        }

        public WorldStateProperty GetWorldStateProperty(PROPERTY_KEY key)
        {
            return GetWorldStateProperty((int)key);
        }

        /// <summary>
        /// Null for an empty slot or an index outside the table.
        /// </summary>
        public WorldStateProperty GetWorldStateProperty(int index)
        {
            return (index >= 0 && index < properties.Length) ? properties[index] : null;
        }

        /// <summary>
        /// Bit i is set when key i holds a property.
        /// </summary>
        public BitArray GetFlags()
        {
            BitArray flags = new BitArray(properties.Length);
            for (int i = 0; i < properties.Length; i++)
                flags.Set(i, properties[i] != null);
            return flags;
        }
    }
}
