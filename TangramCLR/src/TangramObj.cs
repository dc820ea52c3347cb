/*
 * Defines the node-type values and three non-generic enumerators, over a node collection, a top
 * window and a manager. Each enumerator keeps its target and an item count fixed at construction,
 * and starts before the first item. MoveNext only advances an index against that count. Only the
 * node enumerator returns items, by indexing the collection. The other two return null as Current
 * at every position.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace TangramCLR
{
    /// <summary>
    /// Each value is a distinct power of two, so several can be ORed into one mask without
    /// overlapping bits.
    /// </summary>
    public enum TangramNodeType
    {
        TNT_Blank		=	1,
        TNT_ActiveX		=	2,
        TNT_Splitter	=	4,
        TNT_Tabbed		=	8,
        TNT_CLR_Control	=	16,
        TNT_CLR_Form	=	32,
        TNT_CLR_Window	=	64,
        TNT_View		=	128
    }

    #region NodeCollectionEnumerator

    class NodeCollectionEnumerator : IEnumerator
    {
        int index;
        /// <summary>
        /// Captured once at construction. The collection's size is never re-read, so Current
        /// indexes by this count.
        /// </summary>
        int nCount;
        TangramNodeCollection m_pT;
        public NodeCollectionEnumerator(TangramNodeCollection v, int iCount)
        {
            m_pT = v;
            nCount = iCount;
            Reset();
        }
        /// <summary>
        /// Valid only after MoveNext returned true. With nCount 2, MoveNext moves index to 0, then
        /// 1, then 2 and returns false. Index -1 before the first call, or 2 at the end, throws
        /// InvalidOperationException.
        /// </summary>
        public virtual object Current
        {
            get
            {
                int i = index;
                if (i >= 0 && i < nCount)
                {
                    return m_pT[i];
                }
                throw new System.InvalidOperationException();
            }
        }
        public virtual bool MoveNext()
        {
            // Further calls after reaching the end keep incrementing index and keep returning
            // false.
            return (++index < nCount);
        }
        public virtual void Reset()
        {
            index = -1;
        }
    }
    #endregion

    #region TopWindowEnumerator

    class TopWindowEnumerator : IEnumerator
    {
        int index;
        int nCount;
        TangramTopWindow m_pT;
        public TopWindowEnumerator(TangramTopWindow v, int iCount)
        {
            m_pT = v;
            nCount = iCount;
            Reset();
        }
        /// <summary>
        /// Returns null at every position, so a foreach over this enumerator sees nCount null
        /// items.
        /// </summary>
        public virtual object Current
        {
            get
            {
                return null;
            }
        }
        public virtual bool MoveNext()
        {
            return (++index < nCount);
        }
        public virtual void Reset()
        {
            index = -1;
        }
    }
    #endregion

    #region ManagerEnumerator

    class ManagerEnumerator : IEnumerator
    {
        int index;
        int nCount;
        TangramManager m_pT;
        public ManagerEnumerator(TangramManager v, int iCount)
        {
            m_pT = v;
            nCount = iCount;
            Reset();
        }
        public virtual object Current
        {
            get
            {
                return null;
            }
        }
        public virtual bool MoveNext()
        {
            return (++index < nCount);
        }
        public virtual void Reset()
        {
            index = -1;
        }
    }

    #endregion
}
