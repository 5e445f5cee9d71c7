/*
 * Pairs a control type with the assembly compiled for it and, when disposed, deletes that
 * assembly's file from disk through Win32 calls. ReleaseResources reads the assembly's location
 * before dropping both references, resets the file's attributes, and then deletes it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DataDynamics.ActiveReports
{
    internal class CompiledControlEntry : IDisposable
    {
        [DllImport("kernel32", EntryPoint = "DeleteFile")]
        private static extern uint DeleteFile(string fileName);
        [DllImport("kernel32", EntryPoint = "GetLastError")]
        private static extern uint GetLastError();
        [DllImport("kernel32", EntryPoint = "GetFileAttributes")]
        private static extern uint GetFileAttributes(string fileName);
        [DllImport("kernel32", EntryPoint = "SetFileAttributes")]
        private static extern uint SetFileAttributes(string fileName, uint ptr);

        private Assembly m_compiledAssembly = null;
        private Type m_wrappedType = null;
        /// <summary>
        /// Guards ReleaseResources so that only the first call tries to delete the file.
        /// </summary>
        private bool disposed = false;

        public CompiledControlEntry(Type wrappedType, Assembly compiledAssembly)
        {
            m_compiledAssembly = compiledAssembly;
            m_wrappedType = wrappedType;
        }

        public Assembly CompiledAssembly
        {
            get
            {
                return m_compiledAssembly;
            }
        }
        public Type WrappedType
        {
            get
            {
                return m_wrappedType;
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            ReleaseResources(true);
        }

        #endregion
        
        protected void ReleaseResources(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // With disposing false, nothing is released and the entry is only marked disposed.
                if (disposing)
                {
                    m_wrappedType = null;
                    // The location must be read before m_compiledAssembly is nulled, because it is
                    // the only path to the file.
                    string asmloc = m_compiledAssembly.Location;
                    m_compiledAssembly = null;
                    // Return values are not inspected and exceptions are swallowed, so disposal
                    // completes even if the file remains.
                    try
                    {
                        // 0x80 is the Win32 normal attribute, and resetting to it lets a read-only
                        // file be deleted.
                        SetFileAttributes(asmloc, 0x80);
                        DeleteFile(asmloc);
                    }
                    catch (Exception)
                    {
                    }
                }
                // Note dispose has been done.
                disposed = true;
            }
        }

    }
}
