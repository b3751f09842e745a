using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace GraphicScriptFunctions.Tests
{
    /// <summary>
    /// Sets up what the script functions run on before any test: the runtime stand-in's tag store,
    /// profile and user list in a fresh folder, named by the variables the stand-in reads, a user
    /// profile folder, and ALSA pointed at a null device so SoundPlayer never waits for a card.
    /// </summary>
    public sealed class ScriptRuntime : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "GraphicScriptFunctions.Tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Tags, Ini, Users;

        public ScriptRuntime()
        {
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", Write("alsa.conf", "pcm.!default { type null }\n"));
            Environment.SetEnvironmentVariable("INTOUCH_TAGS", Tags = Write("tags.txt", ""));
            Environment.SetEnvironmentVariable("INTOUCH_INI", Ini = Write("intouch.ini", ""));
            Environment.SetEnvironmentVariable("INTOUCH_USERS", Users = Write("users.txt", ""));
            Environment.SetEnvironmentVariable("USERPROFILE", Path.Combine(Dir, "profile"));
            File.WriteAllBytes(Path.Combine(Dir, "tone.wav"), Array.ConvertAll("RIFF\x2c\0\0\0WAVEfmt \x10\0\0\0\x01\0\x01\0\x40\x1f\0\0\x40\x1f\0\0\x01\0\x08\0data\x08\0\0\0\x70\x90\x70\x90\x70\x90\x70\x90".ToCharArray(), c => (byte)c));
        }

        public string Write(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text, new System.Text.UTF8Encoding(false));
            return path;
        }

        public string Tag(string name)
        {
            return File.ReadAllLines(Tags).Select(l => l.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && string.Equals(p[0], name, StringComparison.OrdinalIgnoreCase))
                .Select(p => p[1]).FirstOrDefault();
        }

        public void Seed(string name, string value)
        {
            File.WriteAllLines(Tags, File.ReadAllLines(Tags)
                .Where(l => !l.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .Concat(new[] { name + "=" + value }));
        }

        /// <summary>
        /// Makes a named pipe and a process that writes tone.wav into it; the write only ends once a
        /// reader opened the pipe, so <see cref="Feeder.Fed"/> tells whether the sound was read.
        /// </summary>
        public Feeder Feed(string name)
        {
            string path = Path.Combine(Dir, name);
            Process.Start("mkfifo", "'" + path + "'").WaitForExit();
            var sh = new ProcessStartInfo("sh", "-c \"exec cat '" + Path.Combine(Dir, "tone.wav") + "' > '" + path + "'\"") { UseShellExecute = false };
            return new Feeder { Path = path, Writer = Process.Start(sh) };
        }

        public sealed class Feeder
        {
            public string Path;
            public Process Writer;

            public bool Fed(int milliseconds = 10000)
            {
                bool done = Writer.WaitForExit(milliseconds);
                if (!done)
                    Writer.Kill();
                return done;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
