/*
 * A generic circular queue that recycles T0 objects: when full it grows and fills new slots with
 * fresh instances, and AcquireSlot returns the object already at the tail rather than storing a
 * caller value. head is the front, tail the next free slot and Count the number in use.
 * AdvanceIndex walks from head until it wraps onto tail.
 */
using System;
using System.Windows;

internal struct RingBuffer<T0> where T0:new()
{
    T0[] items;
    int head;
    int tail;
    internal int Count;
    private static readonly T0[] EmptyItems = new T0[0];
    internal T0[] GetItems()
    {
        return items;
    }
    internal int GetHead()
    {
        return head;
    }
    internal bool IsEmpty()
    {
        return this.Count == 0;
    }
    internal void Clear()
    {
        this.items = RingBuffer<T0>.EmptyItems;
        this.Count = 0;
    }
    internal bool AdvanceIndex(ref int index)
    {
        index++;
        if (index == this.items.Length)
        {
            index = 0;
        }
        return index != this.tail;
    }
    internal void RotateTo(int index)
    {
        // Moves the back item into index and shifts the items between one step toward the tail;
        // with head 0 and A B C at slots 0 to 2, RotateTo(1) yields A C B.
        int slot = this.tail - 1;
        T0[] array = this.items;
        if (slot < 0)
        {
            slot = array.Length - 1;
        }
        T0 backItem = array[slot];
        while (true)
        {
            int previous = slot - 1;
            if (previous < 0)
            {
                previous = array.Length - 1;
            }
            array[slot] = array[previous];
            if (previous == index)
            {
                break;
            }
            slot = previous;
        }
        array[index] = backItem;
    }
    internal T0 PeekFront()
    {
        return this.items[this.head];
    }
    internal T0 PeekBack()
    {
        int back = this.tail - 1;
        if (back < 0)
        {
            back = this.items.Length - 1;
        }
        return this.items[back];
    }
    internal T0 Dequeue()
    {
        int front = this.head++;
        if (this.head == this.items.Length)
        {
            this.head = 0;
        }
        this.Count--;
        return this.items[front];
    }
    internal T0 AcquireSlot()
    {
        int count = this.Count;
        int capacity = this.items.Length;
        if (count == capacity)
        {
            // Growth yields at least three slots: count 0 gives 3, count 4 gives max(7, 9) = 9.
            T0[] grown = new T0[capacity = Math.Max(count + 3, (count * 2) + 1)];
            int remaining = count;
            int head = this.head;
            // Copies in at most two runs, head to array end then from 0, so the live items land in
            // order from index 0.
            while (remaining > 0)
            {
                int length = Math.Min(this.items.Length - head, remaining);
                Array.Copy(this.items, head, grown, count - remaining, length);
                remaining -= length;
                head = 0;
            }
            for (int slot = count; slot < capacity; slot++)
            {
                grown[slot] = new T0();
            }
            this.items = grown;
            this.head = 0;
            this.tail = count;
        }
        // The returned object keeps whatever state its previous use left, since Dequeue does not
        // reset slots.
        T0 item = this.items[this.tail++];
        if (this.tail == capacity)
        {
            this.tail = 0;
        }
        this.Count++;
        return item;
    }
}
