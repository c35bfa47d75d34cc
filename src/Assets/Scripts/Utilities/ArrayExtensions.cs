namespace Assets.Scripts.Utilities
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Add a value to the end of the array and return it for chaining
        /// </summary>
        public static T[] Add<T>(this T[] array, T item)
        {
            // Always allocates a new array of length + 1; the input array is left unchanged.
            T[] newArray = new T[array.Length + 1];
            for (int i = 0; i < array.Length; ++i)
            {
                newArray[i] = array[i];
            }
            newArray[newArray.Length - 1] = item;
            return newArray;
        }
        
        /// <summary>
        /// Remove an instance of type T in the array that has member (reference) equality with the passed in value and return it for chaining
        /// </summary>
        public static T[] Remove<T>(this T[] array, T item) where T: class
        {
            if (array.Length == 0)
            {
                return array;
            }

            // Only the first reference-equal match is removed. When nothing matches, the same
            // input instance is returned.
            T[] newArray = new T[array.Length - 1];
            int newArrayIndex = 0;
            for(int i = 0; i <= newArray.Length; i++)
            {
                // Reaching the last element with nothing skipped and no match means the item is
                // absent.
                if (newArrayIndex == 0 && i == newArray.Length && array[i] != item)
                {
                    // if we still haven't matched one and we reach the end of the new array, the item wasn't found, just return
                    return array;
                }
                // Once a match has been skipped, every later element shifts left by one.
                if (newArrayIndex == 1 || array[i] != item)
                {
                    newArray[i - newArrayIndex] = array[i];
                } else
                {
                    newArrayIndex = 1; // skip setting.
                }
            }
            return newArray;
        }

        /// <summary>
        /// Resize an array and either copy over the existing elements of an array or those up to the new size (if shrinking) or default them.
        /// </summary>
        public static T[] Resize<T>(this T[] array, int newSize, T defaultValue = default(T))
        {
            // A null input is treated as empty, so the result is all defaultValue.
            if (array == null)
            {
                array = new T[0];
            }

            // For example, [1,2] resized to 4 with default 0 gives [1,2,0,0]. Resized to 1 it
            // gives [1]. A negative size throws.
            T[] newArray = new T[newSize];
            for (int i = 0; i < newSize; ++i)
            {
                if (i < array.Length)
                {
                    newArray[i] = array[i];
                }
                else
                {
                    newArray[i] = defaultValue;
                }
            }

            return newArray;
        }
    }
}
