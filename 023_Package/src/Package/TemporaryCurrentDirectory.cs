/*
 * Switches the process working directory for the life of a using block and restores the earlier
 * one on Dispose.
 */
using System;
using System.IO;

namespace Package
{
    class TemporaryCurrentDirectory : IDisposable
    {
        private readonly string m_OldCurrentDirectory;
        public TemporaryCurrentDirectory(string newDirectory)
        {
            // Captured before the change so that Dispose can restore it; the change applies to the
            // whole process, not just the calling thread.
            m_OldCurrentDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(newDirectory);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(m_OldCurrentDirectory);
        }
    }
}
