/*
 * Abstracts a disposable byte source that is opened, read at an offset for a given size into an
 * output buffer, then closed.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PrinoVex.IO
{
    public interface ISysReader : IDisposable
    {
        bool Open();
        bool Read(out byte[] dataBuffer, long offset, int size);
        bool Close();
        string Name { get; }
        long Size { get; }
    }
}
