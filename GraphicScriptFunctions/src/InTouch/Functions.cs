/*
 * Exposes script-callable functions, each tagged with a category and a help id for the
 * Ellelix.Scripting host, and forwards each call to a P/Invoke wrapper in FileMgrFunctions,
 * IntouchRelated, Misc, Security, System or TSEFunctions. Before a call, tag-name arguments have
 * the "InTouch:" text removed. Wider native results are cast to Int32, and native ANSI string
 * pointers are turned into managed strings with Marshal.PtrToStringAnsi. PlaySound goes through
 * PlaySoundScriptAPI, which resolves a sound name to a .wav path from profile settings and then
 * plays it with a SoundPlayer in the mode chosen by the Flag enum.
 */
using System;
using System.Text;
using Ellelix.Scripting;
using System.IO;
using ElleLix.Visualization.GraphicScriptTypes;
using InTouch;
using System.Runtime.InteropServices;
using System.Media;
using System.Text.RegularExpressions;

namespace InTouch
{
    /// ------------------------------------------------------------------------------------ 
    ///  Description	: InTouch Function Classs
    /// 					
    /// ------------------------------------------------------------------------------------ 
    public class Functions
    {
        #region FileMgr Routines

        /// <summary>
        /// Regex.Replace removes every case-insensitive occurrence of "InTouch:" anywhere in the
        /// tag, so "intouch:Done1" becomes "Done1". A null tag makes Regex.Replace throw
        /// ArgumentNullException before the native call is reached. The native int result is
        /// returned unchanged.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9227")]
        public static Int32 FileCopy(String SourceFile, String DestFile, String DoneTag)
        {
            DoneTag = Regex.Replace(DoneTag, "InTouch:", "", RegexOptions.IgnoreCase);
            return FileMgrFunctions.FileCopy(SourceFile, DestFile, DoneTag);
        }

        /// <summary>
        /// Only a file name is passed here, so no tag prefix is removed; the cast narrows the
        /// native Int64 result to Int32.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9224")]
        public static Int32 FileDelete(String Filename)
        {
            return (Int32)FileMgrFunctions.FileDelete(Filename);
        }

        /// <summary>
        /// Removes the prefix from DoneTag in the same way as FileCopy and returns the native
        /// result unchanged.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9228")]
        public static Int32 FileMove(String SourceFile, String DestFile, String DoneTag)
        {
            DoneTag = Regex.Replace(DoneTag, "InTouch:", "", RegexOptions.IgnoreCase);
            return FileMgrFunctions.FileMove(SourceFile, DestFile, DoneTag);
        }

        /// <summary>
        /// Only StartTag is cleaned; the offset and the field count go through unchanged.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9226")]
        public static Int32 FileReadFields(String Filename, Int32 FileOffset,
                                                String StartTag, Int32 NumberOfFields)
        {
            StartTag = Regex.Replace(StartTag, "InTouch:", "", RegexOptions.IgnoreCase);
            return FileMgrFunctions.FileReadFields(Filename, FileOffset, StartTag, NumberOfFields);
        }

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9225")]
        public static Int32 FileWriteFields(String Filename, Int32 FileOffset,
                                                String StartTag, Int32 NumberOfFields)
        {
            StartTag = Regex.Replace(StartTag, "InTouch:", "", RegexOptions.IgnoreCase);
            return FileMgrFunctions.FileWriteFields(Filename, FileOffset, StartTag, NumberOfFields);
        }
        #endregion

        #region FileIO Routines


        /// <summary>
        /// The script argument order (tag, then count) is rearranged to the native order (count,
        /// then tag), and the Int64 result is narrowed to Int32.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9223")]
        public static Int32 FileReadMessage(String Filename, Int32 FileOffset, String Message_Tag, UInt32 CharsToRead)
        {
            String TagName = Regex.Replace(Message_Tag, "InTouch:", "", RegexOptions.IgnoreCase);
            return (Int32)FileMgrFunctions.FileReadMessage(Filename, FileOffset, CharsToRead, TagName);

        }


        /// <summary>
        /// Removes the prefix from the tag; Offset and LinefeedFlag go through unchanged, and the
        /// Int64 result is narrowed to Int32.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9222")]
        public static Int32 FileWriteMessage(String Filename, Int32 Offset, String Message_Tag, Int32 LinefeedFlag)
        {
            Message_Tag = Regex.Replace(Message_Tag, "InTouch:", "", RegexOptions.IgnoreCase);
            return (Int32)FileMgrFunctions.FileWriteMessage(Filename, Offset, Message_Tag, LinefeedFlag);
        }
        #endregion

        #region IntouchRelated
        /// <summary>
        /// PtrToStringAnsi copies the ANSI characters up to the first null into a new managed
        /// string, and a zero pointer gives null.
        /// </summary>
        [Ellelix.Scripting.FunctionCategory("InTouch")]
        [Ellelix.Scripting.HelpId("9221")]
        public static String InfoInTouchAppDir()
        {
            return Marshal.PtrToStringAnsi(IntouchRelated.InfoInTouchAppDirectory());
        }

        /// <summary>
        /// VersionType is passed unchanged to ItCommonUI.dll, and the returned pointer is converted
        /// in the same way as InfoInTouchAppDir.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11114")]
        public static String InTouchVersion(Int32 VersionType)
        {
            return Marshal.PtrToStringAnsi(IntouchRelated.InTouchVersion(VersionType));
        }

        /// <summary>
        /// The IntPtr returned by the view.exe export is discarded.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("678408")]
        public static void ShowHome()
        {
            IntouchRelated.ShowHome();
        }

        #endregion

        #region Misc
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("70013")]
        public static void EnableDisableKeys(Int32 AltKey, Int32 EscKey, Int32 WinKey)
        {
            Misc.EnableDisableKeys(AltKey, EscKey, WinKey);
        }

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7000")]
        public static bool PrintScreen(Int32 ScreenOption, Int32 PrintOption)
        {
            return Misc.PrintScreen(ScreenOption, PrintOption);
        }

        /// <summary>
        /// Looks up a top-level window by class name "WindowViewer" and posts message
        /// WM_Talviza_LaunchTagViewer to it with both parameters zero. PostMessage queues the
        /// message and does not wait for it to be handled, and this method returns 1 whatever
        /// PostMessage reports.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("13001")]
        public static Int32 LaunchTagViewer()
        {
            Misc.PostMessage(Misc.FindWindow("WindowViewer", null), Misc.WM_Talviza_LaunchTagViewer, 0, IntPtr.Zero);
            return 1;
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11510")]
        public static void SwitchDisplayLanguage(Int32 LocaleID)
        {
            Misc.SwitchDisplayLanguage(LocaleID);
        }


        /// <summary>
        /// Returns the native int from StartApplication unchanged.
        /// </summary>
        [Ellelix.Scripting.FunctionCategory("InTouch")]
        [Ellelix.Scripting.HelpId("4182")]
        public static Int32 StartApp(String AppName)
        {
            return Misc.StartApplication(AppName);
        }


        /// <summary>
        /// Converts the ANSI string pointer returned for the given program name into a managed
        /// string, with null for a zero pointer.
        /// </summary>
        [Ellelix.Scripting.FunctionCategory("InTouch")]
        [Ellelix.Scripting.HelpId("9219")]
        public static String InfoAppTitle(String ProgramEXEName)
        {
            return Marshal.PtrToStringAnsi(Misc.InfoApplicationTitle(ProgramEXEName));
        }



        [Ellelix.Scripting.FunctionCategory("InTouch")]
        [Ellelix.Scripting.HelpId("4194")]
        public static void PlaySound(String SoundName, Int32 Flags)
        {
            // Each call builds a new PlaySoundScriptAPI with its own SoundPlayer, so no player is
            // kept between script calls.
            new PlaySoundScriptAPI().PlaySound(SoundName, Flags);
        }


        #endregion

        #region Security
        /// <summary>
        /// The security wrappers pass arguments straight through; user ids, passwords, domains and
        /// group names are marshaled as ANSI strings by the imports in Security.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7001")]
        public static Int32 AddPermission(String Domain, String Group, Int32 AccessLevel)
        {
            return Security.AddPermission(Domain, Group, AccessLevel);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9507")]
        public static Int32 ChangePassword()
        {
            // PasswordEntry is imported as a 64-bit long, and the cast narrows it to Int32.
            return (Int32)Security.PasswordEntry();
        }

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11142")]
        public static Int32 LogonCurrentUser()
        {
            return Security.LogonCurrentUser();
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7003")]
        public static bool AttemptInvisibleLogon(String UserId, String Password, String Domain)
        {
            return Security.AttemptInvisibleLogon(UserId, Password, Domain);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7006")]
        public static Int32 InvisibleVerifyCredentials(String UserId, String Password, String Domain)
        {

            return Security.InvisibleVerifyCredentials(UserId, Password, Domain);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11110")]
        public static Int32 GetAccountStatus(String Domain, String UserId)
        {
            return Security.GetAccountStatus(Domain, UserId);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7012")]
        public static Boolean IsAssignedRole(String RoleName)
        {
            return Security.IsAssignedRole(RoleName);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7014")]
        public static Boolean QueryGroupMembership(String Domain, String Group)
        {
            return Security.QueryGroupMembership(Domain, Group);
        }

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("7013")]
        public static Int32 PostLogonDialog()
        {
            return Security.PostLogonDialog();
        }
        #endregion

        #region SystemRelated
        /// <summary>
        /// The tag name is cleaned, then an empty string is passed as the native NodeName argument
        /// and NodeNum is passed in the native MaxLength position.
        /// </summary>
        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("4196")]
        public static void GetNodeName(String Tagname,Int32 NodeNum)
        {

            String strNodeName = "";
            Tagname = Regex.Replace(Tagname, "InTouch:", "", RegexOptions.IgnoreCase);
            System.GetNodeName(strNodeName, NodeNum, Tagname);
        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9216")]
        public static double InfoDisk(String Drive, Int32 InfoType, Int32 Trigger)
        {
            // The double from the native call is returned unchanged.
            return System.InfoDisk(Drive, InfoType, Trigger);

        }


        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("9217")]
        public static Int32 InfoFile(String Filename, Int32 InfoType, Int32 Trigger)
        {
            // InfoFile is imported as UInt32, so with the default unchecked arithmetic, values
            // above Int32.MaxValue become negative after this cast.
            return (Int32)System.InfoFile(Filename, InfoType, Trigger);
        }
        #endregion

        #region TerminalEmu
        //	Gets ClientId 

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11512")]
        public static string TseGetClientId()
        {
            // The native ANSI string pointer becomes a managed string, or null if the pointer is
            // zero; TseGetClientNodeName below converts its result the same way.
            return Marshal.PtrToStringAnsi(TSEFunctions.TseGetClientId());
        }
        //	Gets ClientNodeName 

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11519")]
        public static string TseGetClientNodeName()
        {
            return Marshal.PtrToStringAnsi(TSEFunctions.TseGetClientNodeName());
        }
        //	Queries if client  is running on the console

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11516")]
        public static Int32 TseQueryRunningOnConsole()
        {
            return TSEFunctions.TseQueryRunningOnConsole();
        }
        //	Queries if client  is running on a terminal services client

        [Ellelix.Scripting.FunctionCategoryAttribute("InTouch")]
        [Ellelix.Scripting.HelpId("11514")]
        public static Int32 TseQueryRunningOnClient()
        {
            return TSEFunctions.TseQueryRunningOnClient();
        }
        #endregion



    }

    /// <summary>
    /// Plays a sound named by a script, either a .wav path or a name that is resolved through
    /// profile settings, with one SoundPlayer per instance.
    /// </summary>
    public class PlaySoundScriptAPI
    {
        /// <summary>
        /// The constructor creates this player, and PlaySound and stopPlay both use it.
        /// </summary>
        public SoundPlayer player;

        public PlaySoundScriptAPI()
        {
            player = new SoundPlayer();
        }

        /// <summary>
        /// Resolves a script sound name to a file path. An empty name is returned as is. A name
        /// ending in ".wav" (any case) is returned unchanged. For any other name, the "sounds"
        /// profile entry for that name is read first, then the ApplicationDirectory fallback is
        /// tried, and if both are empty the name itself is returned.
        /// </summary>
        private String GetSoundFilePath(String Filename, Int32 Flag)
        {
            String ReturnString = Filename;
            // An empty result tells PlaySound to stop playback instead of playing.
            if (ReturnString.Length == 0)
                return ReturnString;
            // Verify if file name has right extension
            if (!Filename.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                // is there a sound defined in the win.ini? Do this only after confirm default doesn't exist
                // [sounds]
                //  alert = c:\intouch\alert.wav

                global::System.Text.StringBuilder buffer = new global::System.Text.StringBuilder(1000);
                // First this reads the name's entry from the sounds section.
                Misc.wwGetProfileString("sounds", Filename, "", buffer, 1000);
                // Only when no sound is configured for the name does it try a user-profile win.ini.
                if (buffer.Length == 0)
                {
                    // is there Intouch Application Directory Defined
                    // in Win.ini  Not need this for .net ini

                    //    [INtouch]
                    //    ApplicationDirectory = c:\InTouch

                    String winIniPath = global::System.Environment.GetEnvironmentVariable("USERPROFILE");
                    if (winIniPath.Length > 0)
                    {
                        // The win.ini path is built under the user profile directory, so only that
                        // file is read here.
                        winIniPath = winIniPath + "\\windows\\win.ini";
                        // This reads the ApplicationDirectory value into the same buffer. If it is
                        // found, the sound path is the name's .wav file in that directory.
                        Misc.GetPrivateProfileString("Intouch", "ApplicationDirectory", "", buffer, 1000, winIniPath);
                        if (buffer.Length > 0)
                        {
                            String directory = buffer.ToString();
                            // The directory read into buffer is replaced by the combined path;
                            // with ApplicationDirectory set to D, the name "alert" becomes
                            // D\alert.wav.
                            buffer.Clear().Append(global::System.IO.Path.Combine(directory, Filename + ".wav"));
                        }
                    }
                }
                // If there is configured Sound use it.
                // If not try intouch win.ini or default name win.ini
                if (buffer.Length > 0)
                {
                    // The buffer holds either the configured "sounds" entry or the path built from
                    // ApplicationDirectory.
                    ReturnString = buffer.ToString();
                }
            }
            return ReturnString;
        }


        /// <summary>
        /// Resolves the name, stops playback if it resolves to empty, otherwise sets SoundLocation
        /// and plays in the mode given by Flags. Any exception from resolving, loading or playing
        /// is caught and ignored, so the script call always returns normally.
        /// </summary>
        public void PlaySound(String FileName, Int32 Flags)
        {
            try
            {

                FileName = GetSoundFilePath(FileName, Flags);
                if (FileName.Length == 0)
                {

                    stopPlay();
                    return;
                }
                // Set the file name of the sound you want to play
                player.SoundLocation = FileName;
                // Only the three Flag values are handled; any other value sets SoundLocation but
                // plays nothing.
                switch (Flags)
                {
                    // Load reads the whole file first, and PlaySync then blocks the calling thread
                    // until the sound finishes.
                    case (Int32)Flag.Sync:
                        player.Load();
                        player.PlaySync();
                        break;

                    // LoadAsync starts loading in the background, and Play returns at once while
                    // the sound plays on another thread.
                    case (Int32)Flag.Async:
                        player.LoadAsync();
                        player.Play();
                        break;

                    // PlayLooping repeats the sound until Stop is called on this same player.
                    case (Int32)Flag.Loop:
                        player.LoadAsync();
                        player.PlayLooping();
                        break;
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Stops whatever this instance's player is playing.
        /// </summary>
        public void stopPlay()
        {

            player.Stop();
        }
    }

    /// <summary>
    /// Maps the numeric Flags values accepted by PlaySound to a playback mode: 0 sync, 1 async, 9
    /// loop.
    /// </summary>
    internal enum Flag : int
    {
        Sync = 0,
        Async = 1,
        Loop = 9,
    }


}
