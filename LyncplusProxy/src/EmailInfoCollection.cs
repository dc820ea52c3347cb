/*
 * Defines a serializable list type that holds EmailInfo entries.
 */
using System;
using System.Collections.Generic;

namespace LyncplusProxy
{
    [Serializable]
    public class EmailInfoCollection : List<EmailInfo>
    {
    }
}
