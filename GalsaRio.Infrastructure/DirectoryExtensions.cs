/*
 * Creates directories on demand and checks whether a directory accepts new files.
 * IsDirectoryWritable can first create the directory through EnsureDirectory and then tests it by
 * creating a temporary file. AssertDirectoryWritable turns a failed test into a
 * DirectoryNotWritableException.
 */
using System;
using System.IO;

namespace GalsaRio.Infrastructure
{
    /// <summary>
    /// Derives from UnauthorizedAccessException, so handlers that catch that type also catch this
    /// one.
    /// </summary>
    public class DirectoryNotWritableException : UnauthorizedAccessException
    {
        public DirectoryNotWritableException(string directory) : base($"Directory \"{directory}\" is not wWritable")
        {
            Directory = directory;
        }

        public string Directory { get; }
    }

    public static class DirectoryExtensions
    {
        /// <summary>
        /// Returns its input so calls can be chained. Null or whitespace input is returned
        /// unchanged and nothing is created.
        /// </summary>
        public static string EnsureDirectory(this string directory)
        {
            if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        public static bool IsDirectoryWritable(this string directory, bool ensureDirectory = true)
        {
            // The test file uses a one-byte buffer and DeleteOnClose, so it is removed when the
            // using block ends. Any exception, including a null or invalid path or a failed
            // directory creation, gives false.
            try
            {
                if (ensureDirectory)
                {
                    directory.EnsureDirectory();
                }

                // Create a random file that is deleted on close
                using (
                    var stream = File.Create(Path.Combine(directory, Path.GetRandomFileName()), 1,
                        FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch
            { }

            return false;
        }

        public static string AssertDirectoryWritable(this string directory)
        {
            // Uses the default ensureDirectory, so an assertion can create a directory that does
            // not exist yet.
            if (!directory.IsDirectoryWritable())
            {
                throw new DirectoryNotWritableException(directory);
            }

            return directory;
        }
    }
}
