/*
 * Walks every index tuple of an array of any rank, starting at all zeros, with the first dimension
 * changing fastest.
 */
using System;

namespace System.ArrayExtensions
{
    // Helper class to traverse an array of any dimensions
    internal class ArrayTraverse
    {
        public int[] Position;
        private int[] maxLengths;

        public ArrayTraverse(Array array)
        {
            maxLengths = new int[array.Rank];
            for (int i = 0; i < array.Rank; ++i)
            {
                maxLengths[i] = array.GetLength(i) - 1;
            }
            Position = new int[array.Rank];
        }

        /// <summary>
        /// Works like an odometer: it increments the lowest dimension that is below its maximum and
        /// resets the ones before it. For a 2x3 array, [0,0] goes to [1,0] and then to [0,1], and
        /// the call returns false after [1,2].
        /// </summary>
        public bool Step()
        {
            for (int i = 0; i < Position.Length; ++i)
            {
                if (Position[i] < maxLengths[i])
                {
                    Position[i]++;
                    for (int j = 0; j < i; j++)
                    {
                        Position[j] = 0;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
