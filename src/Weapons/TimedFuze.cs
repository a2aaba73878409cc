/*
 * Declares TimedFuze in the Weapons namespace as a Fuze subclass with no members of its own.
 */
using UnityEngine;

namespace Weapons {
public class TimedFuze : Fuze {
}
}
