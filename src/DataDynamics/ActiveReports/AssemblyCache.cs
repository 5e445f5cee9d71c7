/*
 * Keeps a list pairing each control type with an assembly compiled for it, so a later request for
 * the same type can reuse that assembly. CacheAssembly appends an entry and FindAssembly scans the
 * entries in insertion order. Both lock on the AssemblyCache type, which is shared by every
 * instance. Disposing the cache disposes each entry, which deletes that assembly's file, and then
 * empties the list.
 */
using System;
using System.Collections;

namespace DataDynamics.ActiveReports
{    
    internal class AssemblyCache: IDisposable
    {
        /// <summary>
        /// Holds CompiledControlEntry objects, and only Dispose removes them.
        /// </summary>
        ArrayList m_entries;
        private bool disposed = false;

        public AssemblyCache()
        {
            m_entries = new ArrayList();
        }

        /// <summary>
        /// This function returns the assembly if the product already saw the control type. 
        /// Otherwise, null is returned.
        /// </summary>
        public System.Reflection.Assembly FindAssembly(Type controlType)
        {
            lock (typeof(AssemblyCache))
            {
                int size = m_entries.Count;
                CompiledControlEntry aHolder;
                // This is a linear scan: if a type was cached more than once, the earliest entry
                // wins.
                for (int i = 0; i < size; i++)
                {
                    aHolder = (CompiledControlEntry)m_entries[i];
                    if (aHolder.WrappedType == controlType)
                        return aHolder.CompiledAssembly;
                }
            }
            return null;
        }

        public void CacheAssembly(System.Reflection.Assembly assembly, Type controlType)
        {
            lock (typeof(AssemblyCache))
            {
                // There is no duplicate check, so caching a type again adds an entry that
                // FindAssembly never reaches.
                m_entries.Add(new CompiledControlEntry(controlType, assembly));
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // With disposing false, the entries and their files are left alone and the cache
                // is only marked disposed.
                if (disposing && m_entries != null)
                {
                    foreach (CompiledControlEntry entry in m_entries)
                    {
                        entry.Dispose();
                    }
                    m_entries.Clear();
                }
                // Note dispose has been done.
                disposed = true;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
