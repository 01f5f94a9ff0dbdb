/*
 * Gives access to named streams: an existence check, direct retrieval, and a Try variant that
 * reports success and returns the stream through an out parameter.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Mivimex.IO
{
    public interface IStreamProvider : IDisposable
    {
        bool ExistsStream(String name);

        Stream GetStream(String name);

        Boolean TryGetStream(String name, out Stream stream);
    }
}
