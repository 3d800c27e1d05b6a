// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary): only the
// members the installer calls. A saved shortcut is a small text file at the link
// path that names its target and its working folder.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string _pathLink;

            public WshShortcut(string pathLink)
            {
                _pathLink = pathLink;
            }

            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllLines(_pathLink, new[] { "TargetPath=" + TargetPath, "WorkingDirectory=" + WorkingDirectory });
            }
        }
    }
}
