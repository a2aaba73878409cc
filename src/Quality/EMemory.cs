/*
 * Hidden memory size levels, valued 100 to 300 in steps of 100.
 */
namespace Quality
{
    //! Possible memory sizes.
    public enum EMemory
    {
        [Hidden]
        _512MB        = 100,
        [Hidden]
        _1GB          = 200,
        [Hidden]
        _2GB          = 300,
    }
}
