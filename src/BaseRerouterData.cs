/*
 * Declares an empty, serializable abstract base class that only subclasses can construct.
 */
using System.Xml.Serialization;

[System.Serializable]
public abstract class BaseRerouterData {
  protected BaseRerouterData() {}
}
