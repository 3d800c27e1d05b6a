/*
 * Calls the form's private install steps directly through reflection. They cover build choice, the
 * install folder, password handling, ZIP extraction and desktop shortcuts. xUnit makes a new
 * instance for each test, so each test gets its own form and temp folder from the field
 * initialisers, and Dispose removes both afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using CC4000Loader.Helpers;
using CC4000Loader.Models;
using Xunit;

namespace CC4000Loader.Tests
{
    /// <summary>The steps that follow a valid licence, called on the form itself.</summary>
    public class InstallStepsTests : IDisposable
    {
        private readonly Cc4Loader _form = new Cc4Loader();
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            _form.Dispose();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Finds a non-public instance method by name and invokes it on the form. It rethrows the
        /// step's own exception, so tests can assert on its type and message rather than on
        /// TargetInvocationException. A name that is not found makes GetMethod return null, and the
        /// call then fails with a NullReferenceException.
        /// </summary>
        private object Step(string name, params object[] arguments)
        {
            try
            {
                return typeof(Cc4Loader).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_form, arguments);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        [Fact]
        public void ClosestBuildIsPicked()
        {
            var builds = new List<Build>
            {
                new Build { BuildId = 1, ProgramVersion = 4000 },
                new Build { BuildId = 2, ProgramVersion = 4200 },
                new Build { BuildId = 3, ProgramVersion = 4100 }
            };
            // 4100 and 4200 both lie 50 from 4150, and the expected pick is build 3 with 4100. A
            // change in how the step treats ties or higher versions shows up here.
            Assert.Equal(3, ((Build)Step("GetClosestPossibleBuild", builds, 4150)).BuildId);

            // An empty list throws a plain Exception, and Assert.Throws needs that exact type.
            var error = Assert.Throws<Exception>(() => Step("GetClosestPossibleBuild", new List<Build>(), 4150));
            Assert.Equal("API Did not return any data", error.Message);
        }

        [Fact]
        public void InstallFolderIsChosen()
        {
            var workingFolder = Environment.CurrentDirectory;
            // The working folder is restored in finally, so later tests see the original one.
            Environment.CurrentDirectory = _folder;
            try
            {
                var dbInfo = new DatabaseConnectionInfo { CompanyName = "OÜ Kask Puu", DatabaseName = "kask" };
                // Three calls with the same input give three folders in turn: plain Kontor, then
                // one suffixed with the company name "OÜ Kask Puu" turned into KaskPuu, then one
                // suffixed with the database name. The last folder is then checked to exist on
                // disk.
                Assert.Equal("C:\\cc4000\\Kontor", Step("GetFolderLocation", dbInfo));
                Assert.Equal("C:\\cc4000\\Kontor_KaskPuu", Step("GetFolderLocation", dbInfo));
                Assert.Equal("C:\\cc4000\\Kontor_kask", Step("GetFolderLocation", dbInfo));
                Assert.True(Directory.Exists("C:\\cc4000\\Kontor_kask"));
            }
            finally
            {
                Environment.CurrentDirectory = workingFolder;
            }
        }

        [Fact]
        public void DatabasePasswordIsDecryptedAndCrypted()
        {
            // Round trip: a value encrypted with the same passphrase bytes that Decrypt uses must
            // come back as the plain text.
            var encrypted = Cipher.Encrypt("db-secret", Encoding.UTF8.GetBytes(DatabaseConnectionHelper.PasswordPassphrase));
            var password = DatabaseConnectionHelper.Decrypt(encrypted);
            Assert.Equal("db-secret", password);

            // A buffer of 1024 NUL characters and its size are passed for GetCryptedPassword to
            // fill. The test checks only that the call succeeds and that the result is neither
            // empty nor the plain password.
            var outputString = new string('\0', 1024);
            Assert.True(Cc4Loader.GetCryptedPassword(password, 1024, ref outputString));
            Assert.NotEqual("", outputString);
            Assert.NotEqual(password, outputString);
        }

        [Fact]
        public void ZipIsExtractedBesideItself()
        {
            // The entry sits in a Data subfolder, so extraction must create Data beside the ZIP,
            // in its own folder.
            var zipLocation = Path.Combine(_folder, "Kontor.zip");
            using (var zip = ZipFile.Open(zipLocation, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("Data/ShareDesktop.exe").Open()))
            {
                writer.Write("share");
            }

            Step("ExtractZip", zipLocation);

            Assert.Equal("share", File.ReadAllText(Path.Combine(_folder, "Data", "ShareDesktop.exe")));
        }

        [Fact]
        public void ShortcutsAreMadeForExistingTargets()
        {
            var desktop = Directory.CreateDirectory(Path.Combine(_folder, "Desktop")).FullName;
            var install = Directory.CreateDirectory(Path.Combine(_folder, "Kontor", "Data")).Parent.FullName;
            var exeLocation = Path.Combine(install, "CC4000.exe");
            File.WriteAllText(exeLocation, "");
            File.WriteAllText(Path.Combine(install, "Data", "ShareDesktop.exe"), "");
            // The test relies on the desktop folder being read from XDG_DESKTOP_DIR, which sends
            // the shortcuts into the temp folder.
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);

            Step("MakeShortcutsToDesktop", exeLocation);

            // Only CC4000.exe and Data/ShareDesktop.exe exist, and only Kontor.lnk and
            // Kaughooldus.lnk are expected. A shortcut whose target is absent is therefore
            // skipped.
            Assert.Contains("TargetPath=" + exeLocation, File.ReadAllText(Path.Combine(desktop, "Kontor.lnk")));
            Assert.True(File.Exists(Path.Combine(desktop, "Kaughooldus.lnk")));
            Assert.False(File.Exists(Path.Combine(desktop, "WelvenexQS.lnk")));
        }
    }
}
