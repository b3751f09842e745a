/*
 * Calls the script functions against files and environment variables prepared by the ScriptRuntime
 * fixture, then checks return values and the name=value tag file. One fixture instance serves
 * every test in the class, so tags and files carry over between tests. For that reason each test
 * seeds the tags it reads and rewrites the profile or user list before the call that needs it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using InTouch;
using Xunit;

namespace GraphicScriptFunctions.Tests
{
    /// <summary>
    /// Calls the script functions as the script engine does, over the runtime stand-in set up by
    /// <see cref="ScriptRuntime"/>.
    /// </summary>
    public class ScriptFunctionTests : IClassFixture<ScriptRuntime>
    {
        private readonly ScriptRuntime rt;

        public ScriptFunctionTests(ScriptRuntime runtime)
        {
            rt = runtime;
        }

        private string P(string name) => Path.Combine(rt.Dir, name);

        [Fact]
        public void TagPrefixIsStrippedWhateverItsCase()
        {
            rt.Write("prefix.csv", "a,b\n");
            Assert.Equal(1, Functions.FileCopy(P("prefix.csv"), P("prefix2.csv"), "iNtOuCh:PrefixDone"));
            // The return is the offset after the line read: "a,b\n" is 4 bytes, so reading from 0
            // gives 4, and a and b land in Col1 and Col2.
            Assert.Equal(4, Functions.FileReadFields(P("prefix.csv"), 0, "INTOUCH:Col1", 2));
            Assert.Equal(new[] { "1", "a", "b" }, new[] { rt.Tag("PrefixDone"), rt.Tag("Col1"), rt.Tag("Col2") });
            // No stored line may keep the prefix in any case, so the prefix is stripped from the
            // name before the tag is written.
            Assert.DoesNotContain(File.ReadAllLines(rt.Tags), l => l.StartsWith("intouch:", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void FileFunctionsCopyMoveDeleteAndMoveFieldsAndMessagesBetweenFilesAndTags()
        {
            rt.Write("src.csv", "Pump1,42,\"Running, ok\"\nPump2,17,Stopped\n");
            Assert.Equal(1, Functions.FileCopy(P("src.csv"), P("copy.csv"), "InTouch:CopyDone"));
            Assert.Equal(File.ReadAllText(P("src.csv")), File.ReadAllText(P("copy.csv")));
            Assert.Equal(1, Functions.FileMove(P("copy.csv"), P("moved.csv"), "MoveDone"));
            Assert.True(!File.Exists(P("copy.csv")) && File.Exists(P("moved.csv")));
            Assert.Equal(new[] { "1", "1" }, new[] { rt.Tag("CopyDone"), rt.Tag("MoveDone") });

            // The first line is 23 bytes: the quoted field holding a comma counts as one field,
            // plus the newline. Reading from 23 takes "Pump2,17,Stopped\n" and returns 23 + 17 =
            // 40, filling Field1 to Field3.
            Assert.Equal(40, Functions.FileReadFields(P("moved.csv"), 23, "Field1", 3));
            Assert.Equal(new[] { "Pump2", "17", "Stopped" }, new[] { rt.Tag("Field1"), rt.Tag("Field2"), rt.Tag("Field3") });
            Assert.Equal(23, Functions.FileReadFields(P("moved.csv"), 0, "Field1", 3));
            // Offset -1 appends; out.csv is new, so the first line is written at 0 and its end,
            // 23, is returned, with the comma field quoted again.
            Assert.Equal(23, Functions.FileWriteFields(P("out.csv"), -1, "Field1", 3));
            Assert.Equal("Pump1,42,\"Running, ok\"\n", File.ReadAllText(P("out.csv")));

            rt.Seed("Msg", "Batch 7 started");
            // Each append writes the 15-character message plus a newline, so the end offset goes
            // 16, then 32.
            Assert.Equal(16, Functions.FileWriteMessage(P("log.txt"), -1, "Msg", 1));
            Assert.Equal(32, Functions.FileWriteMessage(P("log.txt"), -1, "Msg", 1));
            // Length 7 from byte 6 skips "Batch " and takes "7 start", returning 6 + 7 = 13.
            Assert.Equal(13, Functions.FileReadMessage(P("log.txt"), 6, "Line", 7));
            Assert.Equal("7 start", rt.Tag("Line"));
            // Length 0 reads a whole line, here the second message, returning the offset past its
            // newline.
            Assert.Equal(32, Functions.FileReadMessage(P("log.txt"), 16, "Line", 0));
            Assert.Equal("Batch 7 started", rt.Tag("Line"));

            Assert.Equal(1, Functions.FileDelete(P("moved.csv")));
            Assert.False(File.Exists(P("moved.csv")));
            // The source is gone, so the copy returns 0 and writes -1, not 1, to the done tag.
            Assert.Equal(0, Functions.FileCopy(P("moved.csv"), P("again.csv"), "CopyDone"));
            Assert.Equal("-1", rt.Tag("CopyDone"));
        }

        [Fact]
        public void InformationFunctionsComeFromTheMachineAndTheInput()
        {
            File.WriteAllText(rt.Ini, "[InTouch]\nApplicationDirectory=" + rt.Dir + "\n");
            Assert.Equal(rt.Dir, Functions.InfoInTouchAppDir());
            // Part 0 is the three parts 1 to 3 joined with dots.
            Assert.Equal(Functions.InTouchVersion(1) + "." + Functions.InTouchVersion(2) + "." + Functions.InTouchVersion(3), Functions.InTouchVersion(0));
            // The running program's name is the first NUL-separated argument in
            // /proc/self/cmdline.
            string self = Path.GetFileName(File.ReadAllText("/proc/self/cmdline").Split('\0')[0]);
            Assert.Contains(self, Functions.InfoAppTitle(self));
            Assert.Equal("", Functions.InfoAppTitle("no-such-program.exe"));

            Functions.GetNodeName("InTouch:Node", 0);
            Assert.Equal(Environment.MachineName, rt.Tag("Node"), StringComparer.OrdinalIgnoreCase);
            // Mode 1 gives total space and mode 2 free space; both a drive letter and a folder
            // path are accepted.
            double total = Functions.InfoDisk("C", 1, 0), free = Functions.InfoDisk(rt.Dir, 2, 0);
            Assert.True(total > 0 && free > 0 && free <= total);

            string file = rt.Write("info.txt", "12345");
            File.SetLastWriteTimeUtc(file, new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
            // InfoFile modes as traced: mode 1 gives 1 for a file and 2 for a folder, mode 2 the
            // 5-byte size, mode 3 the last write time as Unix seconds of the UTC time just set,
            // and mode 4 the count of names matching the wildcard, one here.
            Assert.Equal(new[] { 1, 2, 5, 1577934245, 1 }, new[] { Functions.InfoFile(file, 1, 0),
                Functions.InfoFile(rt.Dir, 1, 0), Functions.InfoFile(file, 2, 0), Functions.InfoFile(file, 3, 0),
                Functions.InfoFile(P("info.*"), 4, 0) });
        }

        [Fact]
        public void RuntimeControlsReachTheRuntimeAndStartApp()
        {
            File.WriteAllText(rt.Ini, "[InTouch]\nHomeWindows=Overview\n");
            Functions.ShowHome();
            Assert.Equal("Overview", rt.Tag("$CurrentWindow"));
            Functions.EnableDisableKeys(0, 1, 0);
            Assert.Equal(new[] { "0", "1", "0" }, new[] { rt.Tag("$AltKey"), rt.Tag("$EscKey"), rt.Tag("$WinKey") });
            Assert.True(Functions.PrintScreen(2, 1));
            Assert.Equal("2,1", rt.Tag("$PrintScreen"));
            Functions.SwitchDisplayLanguage(1031);
            Assert.Equal("1031", rt.Tag("$Language"));

            // LaunchTagViewer returns 1 even without a $Window.WindowViewer tag but posts nothing
            // until that tag exists.
            Assert.Equal(1, Functions.LaunchTagViewer());
            Assert.Null(rt.Tag("$Posted.WindowViewer"));
            rt.Seed("$Window.WindowViewer", "Viewer");
            Assert.Equal(1, Functions.LaunchTagViewer());
            Assert.Equal("5000,0,0", rt.Tag("$Posted.WindowViewer"));

            // StartApp returns once the command is started, so the test polls for the touched file
            // up to 100 × 50 ms.
            Assert.Equal(1, Functions.StartApp("touch \"" + P("started flag") + "\""));
            for (int i = 0; i < 100 && !File.Exists(P("started flag")); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(P("started flag")));
            Assert.Equal(0, Functions.StartApp("no-such-program-here"));
        }

        [Fact]
        public void PlaySoundPlaysAWavFileAndTakesOtherNamesFromTheSoundsSectionElseFromTheApplicationDirectoryAndStopsOnEmpty()
        {
            // Only the sync flag is played here: under Mono, flags 1 and 9 (LoadAsync then Play)
            // load the same player twice at once on pool threads, which can end the process.
            var sound = rt.Feed("tone.WAV");
            Functions.PlaySound(sound.Path, 0);
            Assert.True(sound.Fed());

            var alert = rt.Feed("alert.wav");
            File.WriteAllText(rt.Ini, "[sounds]\nAlarm=" + alert.Path + "\n");
            // An empty name stops playback rather than playing Alarm, so that pipe is not read
            // within 500 ms.
            Functions.PlaySound("", 0);
            Assert.False(alert.Fed(500));
            alert = rt.Feed("alert2.wav");
            File.WriteAllText(rt.Ini, "[sounds]\nAlarm=" + alert.Path + "\n");
            // A name with no wav ending is looked up in the [sounds] section of the profile.
            Functions.PlaySound("Alarm", 0);
            Assert.True(alert.Fed());

            var fromWinIni = rt.Feed("Alarm.wav");
            File.WriteAllText(rt.Ini, "");
            // The code joins USERPROFILE and "\\windows\\win.ini" as one name, which is one file here.
            File.WriteAllText(Environment.GetEnvironmentVariable("USERPROFILE") + "\\windows\\win.ini", "[Intouch]\nApplicationDirectory=" + rt.Dir + "\n");
            // With that section gone, the name resolves to Alarm.wav in the ApplicationDirectory
            // from win.ini.
            Functions.PlaySound("Alarm", 0);
            Assert.True(fromWinIni.Fed());
        }

        [Fact]
        public void SignInLetsOnlyRightPasswordsOfActiveAccountsIn()
        {
            // Fields run user:password:domain:roles:groups:status; the last line gives the test's
            // own user an empty password.
            File.WriteAllText(rt.Users, "operator:secret:PLANT:Operator:Operators:active\nadmin:root1:PLANT:Admin:Administrators:locked\n"
                + Environment.UserName + "::LOCAL:Viewer:Users:active\n");
            rt.Seed("$Operator", "None");
            Assert.False(Functions.AttemptInvisibleLogon("operator", "wrong", "PLANT"));
            Assert.False(Functions.AttemptInvisibleLogon("admin", "root1", "PLANT"));
            Assert.Equal("None", rt.Tag("$Operator"));
            // Verification is case-sensitive on the password and rejects locked accounts without
            // logging anyone on.
            Assert.Equal(new[] { 1, 0, 0 }, new[] { Functions.InvisibleVerifyCredentials("operator", "secret", "PLANT"),
                Functions.InvisibleVerifyCredentials("operator", "Secret", "PLANT"), Functions.InvisibleVerifyCredentials("admin", "root1", "PLANT") });
            // Account status is 0 when active, 2 when locked and -1 for an unknown user.
            Assert.Equal(new[] { 0, 2, -1 }, new[] { Functions.GetAccountStatus("PLANT", "operator"),
                Functions.GetAccountStatus("PLANT", "admin"), Functions.GetAccountStatus("PLANT", "nobody") });
            Assert.Equal("None", rt.Tag("$Operator"));

            Assert.True(Functions.AttemptInvisibleLogon("operator", "secret", "PLANT"));
            Assert.Equal("operator", rt.Tag("$Operator"));
            rt.Seed("$Dialog.Password", "secret");
            rt.Seed("$Dialog.NewPassword", "better");
            Assert.Equal(1, Functions.ChangePassword());
            Assert.Equal(1, Functions.LogonCurrentUser());
            Assert.Equal(Environment.UserName, rt.Tag("$Operator"));

            rt.Seed("$Dialog.User", "operator");
            rt.Seed("$Dialog.Domain", "PLANT");
            rt.Seed("$Dialog.Password", "secret");
            // After ChangePassword the old password fails with 0 and the new one succeeds, so the
            // change was stored.
            Assert.Equal(0, Functions.PostLogonDialog());
            rt.Seed("$Dialog.Password", "better");
            Assert.Equal(1, Functions.PostLogonDialog());
            Assert.Equal("operator", rt.Tag("$Operator"));
        }

        [Fact]
        public void OperatorRolesGroupsAndPermissionsFollowTheUserList()
        {
            File.WriteAllText(rt.Users, "op:pw:PLANT:Operator,Viewer:Operators:active\n");
            Assert.True(Functions.AttemptInvisibleLogon("op", "pw", "PLANT"));
            Assert.True(Functions.IsAssignedRole("Viewer"));
            Assert.False(Functions.IsAssignedRole("Admin"));
            Assert.True(Functions.QueryGroupMembership("PLANT", "Operators"));
            Assert.False(Functions.QueryGroupMembership("PLANT", "Administrators"));
            Assert.Equal(1, Functions.AddPermission("PLANT", "Operators", 5000));
            Assert.Equal("5000", rt.Tag("$AccessLevel"));
        }

        [Fact]
        public void TerminalSessionFunctionsTellConsoleFromRemoteClient()
        {
            // Environment variables are process-wide, so both SSH values are saved and restored in
            // finally for other tests.
            string client = Environment.GetEnvironmentVariable("SSH_CLIENT"), connection = Environment.GetEnvironmentVariable("SSH_CONNECTION");
            try
            {
                Environment.SetEnvironmentVariable("SSH_CONNECTION", null);
                Environment.SetEnvironmentVariable("SSH_CLIENT", null);
                Assert.Equal(new object[] { 1, 0, "0", Environment.MachineName.ToLowerInvariant() }, new object[] { Functions.TseQueryRunningOnConsole(),
                    Functions.TseQueryRunningOnClient(), Functions.TseGetClientId(), Functions.TseGetClientNodeName().ToLowerInvariant() });
                // SSH_CLIENT is host, client port, server port; the node name is the first field,
                // the client id the second.
                Environment.SetEnvironmentVariable("SSH_CLIENT", "opstation 50000 22");
                Assert.Equal(new object[] { 0, 1, "opstation", "50000" }, new object[] { Functions.TseQueryRunningOnConsole(),
                    Functions.TseQueryRunningOnClient(), Functions.TseGetClientNodeName(), Functions.TseGetClientId() });
            }
            finally
            {
                Environment.SetEnvironmentVariable("SSH_CLIENT", client);
                Environment.SetEnvironmentVariable("SSH_CONNECTION", connection);
            }
        }
    }
}
