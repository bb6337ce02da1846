/*
 * Removes and returns the list item at an index.
 */
using System.Collections.Generic;

internal static class ListExtension
{
    public static T PopAt<T>(this List<T> list, int index)
    {
        T item = list[index];
        list.RemoveAt(index);
        return item;
    }
}
