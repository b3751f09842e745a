/*
 * Sets up a fresh work folder and writes the tag store, profile, user list and ALSA config there,
 * pointing environment variables at each file. It then calls file, information, runtime-control,
 * sound, security and terminal-session functions in turn, printing each result. Tags are read and
 * written directly as name=value lines in the tags file: Seed writes inputs before a call, and
 * Show reads named tags back after it. Every helper depends on work, and the tag helpers also on
 * tags, both set at the start of Main. The calls run in order because later ones read, move or
 * delete files that earlier ones created.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using InTouch;

namespace ScriptFunctions
{
    /// <summary>
    /// Plays the script engine: sets up the runtime stand-in's tag store, profile and user list in
    /// a work folder, then calls script functions of every kind and prints their results.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Absolute path of the work folder, which every file path in the run is built from.
        /// </summary>
        private static string work;
        /// <summary>
        /// Path of the tag store that Seed rewrites and Tag reads; it is set before any call that
        /// touches tags.
        /// </summary>
        private static string tags;

        private static int Main(string[] args)
        {
            // The first argument, if given, names the folder; otherwise a subfolder of the temp
            // path is used. GetFullPath makes the ApplicationDirectory written to the ini
            // absolute.
            work = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ScriptFunctionsExample"));
            // The folder is deleted recursively, contents included, so each run starts with no
            // leftover files. This also applies to a folder named on the command line.
            if (Directory.Exists(work))
                Directory.Delete(work, true);
            Directory.CreateDirectory(work);
            // ALSA must see the null device before the first SoundPlayer, so this comes first.
            Env("ALSA_CONFIG_PATH", "alsa.conf", "pcm.!default { type null }\n");
            // Two starting tags. Tag splits each line at its first '=' only, so a value may itself
            // contain '='.
            tags = Env("INTOUCH_TAGS", "tags.txt", "Msg=Batch 7 started\n$Window.WindowViewer=Viewer\n");
            // The sounds entry maps Alarm to alert.wav, which is written later, just before
            // Play("Alarm") looks it up.
            Env("INTOUCH_INI", "intouch.ini", "[InTouch]\nApplicationDirectory=" + work + "\nHomeWindows=Overview\n[sounds]\nAlarm=" + Path.Combine(work, "alert.wav") + "\n");
            // The colon-separated fields match the security calls below: operator/secret/PLANT for
            // the logon, Operators for QueryGroupMembership, and the locked admin line for
            // GetAccountStatus. The last line is for the account running the process and has an
            // empty second field.
            Env("INTOUCH_USERS", "users.txt", "operator:secret:PLANT:Operator,Viewer:Operators:active\n"
                + "admin:root1:PLANT:Admin:Administrators:locked\n" + Environment.UserName + "::LOCAL:Viewer:Users:active\n");
            Environment.SetEnvironmentVariable("USERPROFILE", work);
            // Pump1's third field is quoted because it contains a comma.
            string data = Write("data.csv", "Pump1,42,\"Running, ok\"\nPump2,17,Stopped\n");

            Console.WriteLine("== File functions");
            // The call names InTouch:CopyDone, but Tag compares whole names, so the tag is read
            // back under the unprefixed name CopyDone.
            Show("FileCopy(data.csv, copy.csv, InTouch:CopyDone)", Functions.FileCopy(data, Path.Combine(work, "copy.csv"), "InTouch:CopyDone"), "CopyDone");
            Show("FileMove(copy.csv, moved.csv, MoveDone)", Functions.FileMove(Path.Combine(work, "copy.csv"), Path.Combine(work, "moved.csv"), "MoveDone"), "MoveDone");
            // The result is kept so it can be passed back as the start offset of the second read
            // of the same file.
            int offset = Functions.FileReadFields(Path.Combine(work, "moved.csv"), 0, "InTouch:Field1", 3);
            Show("FileReadFields(moved.csv, 0, Field1, 3)", offset, "Field1", "Field2", "Field3");
            Show("FileReadFields(moved.csv, " + offset + ", Field1, 3)", Functions.FileReadFields(Path.Combine(work, "moved.csv"), offset, "Field1", 3), "Field1", "Field2", "Field3");
            Show("FileWriteFields(out.csv, -1, Field1, 3)", Functions.FileWriteFields(Path.Combine(work, "out.csv"), -1, "Field1", 3));
            Console.WriteLine("  out.csv: " + File.ReadAllText(Path.Combine(work, "out.csv")).Trim());
            Show("FileWriteMessage(log.txt, -1, Msg, 1)", Functions.FileWriteMessage(Path.Combine(work, "log.txt"), -1, "Msg", 1));
            Show("FileReadMessage(log.txt, 6, Line, 7)", Functions.FileReadMessage(Path.Combine(work, "log.txt"), 6, "InTouch:Line", 7), "Line");
            Show("FileDelete(moved.csv)", Functions.FileDelete(Path.Combine(work, "moved.csv")));
            Console.WriteLine("  moved.csv exists: " + File.Exists(Path.Combine(work, "moved.csv")));

            Console.WriteLine("== Information functions");
            Show("InfoInTouchAppDir()", Functions.InfoInTouchAppDir());
            Show("InTouchVersion(0)", Functions.InTouchVersion(0));
            Show("InfoAppTitle(ScriptFunctions.exe)", Functions.InfoAppTitle("ScriptFunctions.exe"));
            // GetNodeName's return is not used. Passing "" to Show prints only the call and the
            // tag it set.
            Functions.GetNodeName("InTouch:Node", 0);
            Show("GetNodeName(InTouch:Node, 0)", "", "Node");
            Show("InfoDisk(C, 2, 0) free bytes", Functions.InfoDisk("C", 2, 0));
            Show("InfoFile(data.csv, 2, 0) size", Functions.InfoFile(data, 2, 0));
            // By this point copy.csv has been moved and moved.csv deleted, so the *.csv pattern
            // covers data.csv and out.csv: two files.
            Show("InfoFile(*.csv, 4, 0) count", Functions.InfoFile(Path.Combine(work, "*.csv"), 4, 0));

            Console.WriteLine("== Runtime control");
            Functions.ShowHome();
            Show("ShowHome()", "", "$CurrentWindow");
            Functions.EnableDisableKeys(0, 1, 0);
            Show("EnableDisableKeys(0, 1, 0)", "", "$AltKey", "$EscKey", "$WinKey");
            Show("PrintScreen(1, 2)", Functions.PrintScreen(1, 2), "$PrintScreen");
            Show("LaunchTagViewer()", Functions.LaunchTagViewer(), "$Posted.WindowViewer");
            Functions.SwitchDisplayLanguage(1031);
            Show("SwitchDisplayLanguage(1031)", "", "$Language");
            string flag = Path.Combine(work, "started.flag");
            // The command path is quoted in case the work folder contains spaces. The started
            // process is not waited on, hence the polling below.
            Show("StartApp(touch started.flag)", Functions.StartApp("touch \"" + flag + "\""));
            // Polls at most 50 times, 100 ms apart, giving up after about 5 seconds.
            for (int i = 0; i < 50 && !File.Exists(flag); i++)
                Thread.Sleep(100);
            Console.WriteLine("  started.flag exists: " + File.Exists(flag));

            Console.WriteLine("== PlaySound");
            // alert.wav is the file the profile's Alarm entry names; tone.wav is played by its
            // path.
            WriteWav(Path.Combine(work, "tone.wav"));
            WriteWav(Path.Combine(work, "alert.wav"));
            // Flags 1 (async) and 9 (loop) are left out: under Mono they load the same player twice
            // at once on pool threads, which can end the process.
            Play(Path.Combine(work, "tone.wav"), 0);
            // A sound name rather than a path; Path.GetFileName leaves it unchanged in the printed
            // line.
            Play("Alarm", 0);
            Play("", 0);

            Console.WriteLine("== Security functions");
            // The wrong password is tried first, so $Operator is shown both after a failed logon
            // and after a successful one.
            Show("AttemptInvisibleLogon(operator, wrong, PLANT)", Functions.AttemptInvisibleLogon("operator", "wrong", "PLANT"), "$Operator");
            Show("AttemptInvisibleLogon(operator, secret, PLANT)", Functions.AttemptInvisibleLogon("operator", "secret", "PLANT"), "$Operator");
            Show("IsAssignedRole(Operator)", Functions.IsAssignedRole("Operator"));
            Show("IsAssignedRole(Admin)", Functions.IsAssignedRole("Admin"));
            Show("QueryGroupMembership(PLANT, Operators)", Functions.QueryGroupMembership("PLANT", "Operators"));
            Show("AddPermission(PLANT, Operators, 5000)", Functions.AddPermission("PLANT", "Operators", 5000), "$AccessLevel");
            Show("GetAccountStatus(PLANT, admin)", Functions.GetAccountStatus("PLANT", "admin"));
            Show("InvisibleVerifyCredentials(admin, root1, PLANT)", Functions.InvisibleVerifyCredentials("admin", "root1", "PLANT"));
            Seed("$Dialog.Password", "secret");
            Seed("$Dialog.NewPassword", "better");
            Show("ChangePassword()", Functions.ChangePassword());
            Seed("$Dialog.User", "operator");
            // "better" is the new password seeded for ChangePassword above, so this logon uses the
            // changed password.
            Seed("$Dialog.Password", "better");
            Seed("$Dialog.Domain", "PLANT");
            Show("PostLogonDialog() with the new password", Functions.PostLogonDialog(), "$Operator");
            Show("LogonCurrentUser()", Functions.LogonCurrentUser(), "$Operator");

            Console.WriteLine("== Terminal-session functions");
            Show("TseGetClientId()", Functions.TseGetClientId());
            Show("TseGetClientNodeName()", Functions.TseGetClientNodeName());
            Show("TseQueryRunningOnConsole()", Functions.TseQueryRunningOnConsole());
            Show("TseQueryRunningOnClient()", Functions.TseQueryRunningOnClient());
            return 0;
        }

        /// <summary>
        /// Overwrites any existing file of that name in the work folder and returns its full path.
        /// </summary>
        private static string Write(string name, string text)
        {
            string path = Path.Combine(work, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Writes the file, then points the environment variable at it for the rest of the process.
        /// </summary>
        private static string Env(string variable, string name, string text)
        {
            string path = Write(name, text);
            Environment.SetEnvironmentVariable(variable, path);
            return path;
        }

        private static void Seed(string tag, string value)
        {
            // Rewrites the whole file, dropping every line for the tag (compared
            // case-insensitively) and appending the new one at the end. For example, seeding
            // $Dialog.Password=better replaces the earlier secret line, so the tag appears once.
            File.WriteAllLines(tags, File.ReadAllLines(tags)
                .Where(l => !l.StartsWith(tag + "=", StringComparison.OrdinalIgnoreCase))
                .Concat(new[] { tag + "=" + value }));
        }

        private static string Tag(string name)
        {
            // Returns the value of the first line whose name matches case-insensitively, or null
            // if none matches. A line without '=' is skipped.
            return File.ReadAllLines(tags).Select(l => l.Split(new[] { '=' }, 2))
                .Where(p => p.Length == 2 && string.Equals(p[0], name, StringComparison.OrdinalIgnoreCase))
                .Select(p => p[1]).FirstOrDefault();
        }

        private static void Show(string call, object result, params string[] tagNames)
        {
            // Only a result that is exactly the empty string drops the " -> " part. A null result
            // still prints the arrow, and a missing tag prints as "name=" with nothing after it.
            Console.WriteLine("  " + call + (result as string == "" ? "" : " -> " + result)
                + string.Concat(tagNames.Select(t => "  " + t + "=" + Tag(t))));
        }

        private static void Play(string name, int flags)
        {
            // The elapsed wall-clock time shows whether PlaySound returned at once or only after
            // the sound finished.
            DateTime start = DateTime.Now;
            Functions.PlaySound(name, flags);
            Console.WriteLine("  PlaySound(" + Path.GetFileName(name) + ", " + flags + ") returned after "
                + (int)(DateTime.Now - start).TotalMilliseconds + " ms");
        }

        /// <summary>Writes a short 8 kHz mono 8-bit tone.</summary>
        private static void WriteWav(string path)
        {
            // 4000 samples at 8000 Hz make half a second of sound.
            const int rate = 8000, samples = 4000;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                // The RIFF size is 36 header bytes after this field plus 4000 data bytes. Each
                // char array is written as 4 ASCII bytes.
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVEfmt ".ToCharArray());
                // Fmt chunk of 16 bytes, PCM format 1, one channel. The byte rate equals the
                // sample rate because each sample is one byte.
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate);
                w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(samples);
                // Alternates 10 samples at 100 and 10 at 156 around the unsigned 8-bit midpoint of
                // 128: a 20-sample period, or a 400 Hz square wave at 8000 Hz.
                for (int i = 0; i < samples; i++)
                    w.Write((byte)(i % 20 < 10 ? 100 : 156));
            }
        }
    }
}
