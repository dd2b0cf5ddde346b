/*
 * Keeps a growable stack of PooledItem objects, pinning each one as it is pushed and unpinning all
 * of them on Clear. An item whose pin count is not zero is skipped, so the same item is not held
 * twice and items pinned elsewhere are left alone.
 */
using System;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 414, 3021

internal struct ItemStack
{
    #region Implementation

    private int count;
    private PooledItem[] items;

    internal int GetCount()
    {
        return count;
    }
    internal void Push(PooledItem item)
    {
        if (item.GetPinCount() == 0)
        {
            int capacity = items != null ? items.Length : 0;
            if (count == capacity)
            {
                // Capacity doubles with a floor of 4: 0, 4, 8, 16.
                PooledItem[] grown = new PooledItem[Math.Max(capacity * 2, 4)];
                if (capacity != 0)
                {
                    ArrayCopy.Copy(items, grown, capacity);
                }
                items = grown;
            }
            items[count++] = item;
            item.Pin();
        }
    }
    internal void Clear()
    {
        while (count != 0)
        {
            //unpin objects
            count--;
            PooledItem item = items[count];
            // Slots are cleared so the array keeps no reference to released items.
            items[count] = null;
            item.Unpin();
        }
    }

    #endregion
}
