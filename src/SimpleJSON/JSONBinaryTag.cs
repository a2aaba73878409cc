// Stand-in for SimpleJSON's binary tags: the byte written before each value by Serialize.
namespace SimpleJSON {
    public enum JSONBinaryTag {
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
