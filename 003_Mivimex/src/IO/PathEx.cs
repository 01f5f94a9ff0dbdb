/*
 * GetTempDirectoryName creates and returns a new directory under the system temp path, named by a
 * 32-hex-digit GUID, and retries with a fresh GUID while the name exists or creation did not take.
 */
using System;
using System.IO;

namespace Mivimex.IO
{
    public static class PathEx
    {
        public static string GetTempDirectoryName()
        {
            string path;

            do
            {
                path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

                if (Directory.Exists(path))
                    continue;

                Directory.CreateDirectory(path);

                if (Directory.Exists(path))
                    break;
            } while (true);

            return path;
        }
    }
}
