/*
 * Stores an encoded byte block with its order array and key, and returns the rebuilt bytes from
 * Data() when the IsPopulated flag is set. Like its Apple counterpart it is fully static.
 */
using System;

namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        /// <summary>
        /// Data() checks this flag first; when false, it returns null and skips decoding.
        /// </summary>
        public static readonly bool IsPopulated = true;
        private static byte[] data = System.Convert.FromBase64String("lidnorzZ5iP89nBdvccXJN/B2lLXwmRfEqL7q5UelxAytgGRnnjGwzNF0/4EVbJBV1oUM3CsHo09cocfGyuaJ5qNwqqVP0XPE28jgdeGcL7cX1FebtxfVFzcX19e9a1juEaSoy3iAdyqMTiPiKGNCZGCqo+altr6edozkrVxqag+1VAMoBMpeUy5B5FPkThpkzsgiA6GWXesDbmnuf9NvLKZOvvIPENkE8TEu0C9N5IiTQtH/YwmUF6j1x1K1CGne2LNK0qO6gs0UOodfai/4Ut/V6J0p4zLwkzxBW7cX3xuU1hXdNgW2KlTX19fW15dJnSX8XH/0zThE1MaShtVzjn3KlkZY3KBP1x0OVW2EeYXnWyke00sC5j+6+8PrabMg1xdX15f");
        private static int[] order = new int[] { 7,2,4,3,4,5,13,10,9,12,13,13,13,13,14 };
        private static int key = 94;

        public static byte[] Data() {
            // Callers of Data() must be ready to receive null rather than an empty array.
            if (!IsPopulated) {
                return null;
            }
            return Obfuscator.DeObfuscate(GooglePlayTangle.data, GooglePlayTangle.order, GooglePlayTangle.key);
        }
    }
}
