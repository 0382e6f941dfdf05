using System;
using System.IO;

namespace caltevia.Common.Core.Helper
{
    /// <summary>
    /// A unique path in the temp folder; the file itself is left to whoever writes it and is
    /// deleted on Dispose.
    /// </summary>
    public class TemporaryFile : IDisposable
    {
        public TemporaryFile(string extension)
        {
            // ChangeExtension takes the extension with or without its dot.
            Filename = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), extension);
        }

        public string Filename { get; private set; }

        public void Dispose()
        {
            File.Delete(Filename);
        }
    }
}
