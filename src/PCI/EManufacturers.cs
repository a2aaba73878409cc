/*
 * Names three manufacturers, each tied to a fixed hexadecimal identifier value.
 */
namespace PCI
{
    public enum EManufacturers
    {
        AMD         = 0x1002,
        NVIDIA      = 0x10de,
        INTEL       = 0x163c,
    }
}
