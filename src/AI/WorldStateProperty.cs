using UnityEngine;

namespace AI
{
    /// <summary>
    /// One slot of a WorldState. A Variable property either names another key of the goal
    /// (variableWorldStatekey, in preconditions and effects) or carries the object it is about.
    /// </summary>
    public class WorldStateProperty
    {
        public PROPERTY_KEY key;
        public PROPERTY_TYPE type;
        public bool boolValue;
        public GameObject contextualData;
        public Vector3 position;
        public PROPERTY_KEY variableWorldStatekey;

        public WorldStateProperty(PROPERTY_KEY key, PROPERTY_TYPE type)
        {
            this.key = key;
            this.type = type;
            variableWorldStatekey = PROPERTY_KEY.InvalidKey;
        }

        public WorldStateProperty(WorldStateProperty other)
        {
            key = other.key;
            type = other.type;
            boolValue = other.boolValue;
            contextualData = other.contextualData;
            position = other.position;
            variableWorldStatekey = other.variableWorldStatekey;
        }

        /// <summary>
        /// True when this property does not yet satisfy the other one: the planner asks it of a
        /// node's current property against its goal property.
        /// </summary>
        public bool Compare(WorldStateProperty other)
        {
            return type != other.type || boolValue != other.boolValue || contextualData != other.contextualData || position != other.position;
        }
    }
}
