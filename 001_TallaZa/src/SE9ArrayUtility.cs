/*
 * Grows or shrinks arrays through ref parameters, so the caller's variable ends up holding a
 * resized array; a null array counts as empty when adding.
 */
using System;

public static class SE9ArrayUtility
{
    public static void Add<T>(ref T[] array, T item) {
        int newSize;
        if (array != null) {
            newSize = array.Length + 1;
            Array.Resize(ref array, newSize);
        } else {
            newSize = 1;
            array = new T[1];
        }

        // The item goes in the last slot: an array of length 3 grows to 4 and the item lands at
        // index 3.
        array[newSize - 1] = item;
    }

    public static void AddRange<T>(ref T[] array, T[] items) {
        int length;
        if (array != null) {
            length = array.Length;
            Array.Resize(ref array, array.Length + items.Length);
        } else {
            length = 0;
            array = new T[items.Length];
        }

        for (int i = 0; i < items.Length; i++) {
            // Offsetting by the old length keeps the existing items first, with the new ones
            // appended in order after them.
            array[i + length] = items[i];
        }
    }

    public static void Remove<T>(ref T[] array, T item) {
        if (array == null) {
            return;
        }

        int index = -1;
        for (int i = 0; i < array.Length; i++) {
            if (object.Equals(array[i], item)) {
                index = i;
                break;
            }
        }

        if (index == -1) {
            return;
        }

        // Only the first match is removed: later elements shift left by one, and the resize then
        // drops the duplicated last slot.
        for (int i = index; i < array.Length - 1; i++) {
            array[i] = array[i + 1];
        }

        Array.Resize(ref array, array.Length - 1);
    }
}
