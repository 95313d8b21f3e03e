/*
 * Cleans before it writes: first the whole destination when asked, then each listed directory
 * under it. After that it writes every file unless the overwrite mode skips it.
 */
using System.Collections.Generic;
using System.IO;

namespace Generation
{
    /// <summary>
    /// Writes rendered files under a destination as the file management options say.
    /// </summary>
    internal class OutputWriter
    {
        private readonly GenerationOptions options;

        public OutputWriter(GenerationOptions options)
        {
            this.options = options;
        }

        public void Write(string destinationPath, Dictionary<string, string> files)
        {
            if (options.CleansDestination)
            {
                Clean(destinationPath);
            }

            foreach (var directory in options.DirectoriesToClean)
            {
                Clean(Path.Combine(destinationPath, directory));
            }

            foreach (var file in files)
            {
                var path = Path.Combine(destinationPath, file.Key);
                var exists = File.Exists(path);
                // Always never skips, and a missing file is always written. WhenNew skips any
                // existing file, and WhenChanged skips one whose text already equals the rendered
                // text.
                if (exists && (options.Overwrite == OverwriteMode.WhenNew
                               || (options.Overwrite == OverwriteMode.WhenChanged && File.ReadAllText(path) == file.Value)))
                {
                    options.Log("Skipped " + file.Key);
                    continue;
                }

                // Creates the file's folder first, so a key such as models/pet.py works on a fresh
                // destination.
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.WriteAllText(path, file.Value);
                options.Log("Written " + file.Key);
            }
        }

        private void Clean(string directory)
        {
            if (!Directory.Exists(directory))
            {
                // A directory that does not exist is left alone rather than raising an error.
                return;
            }

            foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
            {
                File.Delete(file);
                options.Log("Deleted " + file);
            }

            // Files go first, across all levels, then the subdirectories; the directory itself
            // stays.
            foreach (var subdirectory in Directory.GetDirectories(directory))
            {
                Directory.Delete(subdirectory, true);
            }
        }
    }
}
