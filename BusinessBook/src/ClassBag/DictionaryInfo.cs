/*
 * Shared static state: a string-keyed MethodInfo table and an integer flag starting at 0.
 */
using System.Collections.Generic;
using System.Reflection;

namespace BusinessBook.ClassBag
{
    public static class DictionaryInfo
    {
        public static Dictionary<string, MethodInfo> dicMemberInfo = new Dictionary<string, MethodInfo>();

        public static int mfState = 0;
    }
}
