/*
 * Shuffles any list in place with a Fisher–Yates pass, drawing every swap index from a
 * cryptographic random generator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public static class ListExtensions
{
    public static void Shuffle<T>(this IList<T> list)
    {
        var provider = new System.Security.Cryptography.RNGCryptoServiceProvider();
        int n = list.Count;
        while (n > 1)
        {
            byte[] box = new byte[4];
            // Draws are kept only when below the largest multiple of n, so k = value % n is
            // uniform over 0..n-1.
            do provider.GetBytes(box);
            while (!(BitConverter.ToUInt32(box, 0) < n * (UInt32.MaxValue / (uint)n)));
            int k = (int)(BitConverter.ToUInt32(box, 0) % n);
            n--;
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
