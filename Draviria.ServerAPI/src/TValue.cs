/*
 * Wraps a single unmanaged IStorageDevice pointer in a struct so it can be passed around as a
 * value.
 */
using Draviria.HiStor.Block;

internal unsafe struct TValue
{
    public IStorageDevice* m_ptr;

    public TValue(IStorageDevice* ptr)
    {
        // The pointer is stored as given, null included, and the struct takes no part in the
        // device's lifetime.
        m_ptr = ptr;
    }
}
