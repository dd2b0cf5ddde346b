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
        ref int local = ref index;
        int num = index + 1;
        local = num;
        if (num == this.items.Length)
        {
            index = 0;
        }
        // Returns false once index reaches tail, which ends a walk from head over the live items.
        return index != this.tail;
    }
    internal void RotateTo(int index)
    {
        // Shifts every item from index up to the back one place toward the tail, then drops the
        // back item into index; index must lie between head and the back.
        int num = this.tail - 1;
        T0[] array = this.items;
        if (num < 0)
        {
            num = array.Length - 1;
        }
        T0 local = array[num];
        while (true)
        {
            int num2 = num - 1;
            if (num2 < 0)
            {
                num2 = array.Length - 1;
            }
            array[num] = array[num2];
            if (num2 == index)
            {
                break;
            }
            num = num2;
        }
        array[index] = local;
    }
    internal T0 PeekFront()
    {
        return this.items[this.head];
    }
    internal T0 PeekBack()
    {
        int num = this.tail - 1;
        if (num < 0)
        {
            num = this.items.Length - 1;
        }
        return this.items[num];
    }
    internal T0 Dequeue()
    {
        // Nothing checks for an empty queue, so Count must be above zero before calling.
        int num = this.head++;
        if (this.head == this.items.Length)
        {
            this.head = 0;
        }
        this.Count--;
        return this.items[num];
    }
    internal T0 AcquireSlot()
    {
        int num4;
        int count = this.Count;
        int num5 = this.items.Length;
        if (count == num5)
        {
            // When full, grow to max(count+3, 2*count+1), e.g. 0 gives 3 and 4 gives 9; live items
            // are unrolled from head into slots 0..count-1 so the ring restarts at 0.
            T0[] localArray = new T0[num5 = Math.Max(count + 3, (count * 2) + 1)];
            int num = count;
            int head = this.head;
            while (num > 0)
            {
                int length = Math.Min(this.items.Length - head, num);
                Array.Copy(this.items, head, localArray, count - num, length);
                num -= length;
                head = 0;
            }
            // Only the new tail slots get fresh instances; slots are reused afterwards, so callers
            // get back objects that may hold old state.
            for (num4 = count; num4 < num5; num4++)
            {
                localArray[num4] = new T0();
            }
            this.items = localArray;
            this.head = 0;
            this.tail = count;
        }
        T0 local = this.items[this.tail++];
        if (this.tail == num5)
        {
            this.tail = 0;
        }
        this.Count++;
        return local;
    }
}
