/*
 * Maps an animation type enum to an interact animation id hashed from a state name. Enum-based
 * callers get an IInteractAnimId they can pass to hash-keyed lookups such as GetAnimation.
 */
using System.Collections.Generic;

static public class InteractAnimConverter
{
    /// <summary>
    /// The ids are created and hashed once, at type initialization. Several types map to names that
    /// differ from the enum name; for example, Button_Desk uses InteractGeneric.
    /// </summary>
    static private Dictionary<AnimHashes.AnimationType, IInteractAnimId> anims = new Dictionary<AnimHashes.AnimationType, IInteractAnimId>
    {
        {AnimHashes.AnimationType.BookShelf,        new InteractAnimId("InteractBookShelf") },
        {AnimHashes.AnimationType.Hiding_Locker,    new InteractAnimId("Hiding_Locker") },
        {AnimHashes.AnimationType.Plant,            new InteractAnimId("Plant") },
        {AnimHashes.AnimationType.Alcove,           new InteractAnimId("Alcove") },
        {AnimHashes.AnimationType.Item_Locker,      new InteractAnimId("Item_Locker") },
        {AnimHashes.AnimationType.Item_Desk,        new InteractAnimId("Item_Desk") },
        {AnimHashes.AnimationType.Button_Desk,      new InteractAnimId("InteractGeneric") },
        {AnimHashes.AnimationType.Startled,         new InteractAnimId("Startled") },
        {AnimHashes.AnimationType.Button_High,      new InteractAnimId("PressButtonAbove") },
        {AnimHashes.AnimationType.Computer,         new InteractAnimId("UseComputer") },
        {AnimHashes.AnimationType.ChargingStation,  new InteractAnimId("InteractChargingStation") },
    };

    /// <summary>
    /// Returns null for any type not in the table, because TryGetValue leaves the out value at its
    /// default.
    /// </summary>
    static public IInteractAnimId Convert(AnimHashes.AnimationType type)
    {
        anims.TryGetValue(type, out IInteractAnimId ret);
        return ret;
    }
}
