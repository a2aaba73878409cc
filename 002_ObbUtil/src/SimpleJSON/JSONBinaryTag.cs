// Stand-in for SimpleJSON's binary tags: the byte written before each value by Serialize.
namespace SimpleJSON {
    public enum JSONBinaryTag {
        Array = 1,
        Class = 2,
        Value = 3,
        IntValue = 4,
        DoubleValue = 5,
        BoolValue = 6,
        FloatValue = 7,
    }
}
