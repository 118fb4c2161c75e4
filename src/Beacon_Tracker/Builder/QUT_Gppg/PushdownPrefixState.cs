namespace QUT.Gppg
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    internal class PushdownPrefixState<T>
    {
        private int tos; // an index into the array that points at the first
                         // free cell on the end of the array.

        private T[] array = new T[8];

        public PushdownPrefixState()
        {
        }

        public T this[int index]
        {
            get
            {
                return array[index];
            }
        }

        public int Depth
        {
            get { return tos; }
        }

        internal void Push(T value)
        {
            if (tos >= array.Length)
            {
                // assert: we need to grow the stack
                T[] newarray = new T[array.Length * 2];
                System.Array.Copy(array, newarray, tos);
                array = newarray;
            }
            array[tos++] = value;
        }

        internal T Pop()
        {
            tos--;
            T r = array[tos];
            array[tos] = default(T);  // so value doesn't look like a leak to GC
            return r;
        }

        internal T TopElement()
        {
            return array[tos - 1];
        }

        internal bool IsEmpty()
        {
            return tos == 0;
        }
    }
}
