/*
 * Checks model-layer helpers of the client application one fact at a time: settings and
 * layout-blob persistence through in-memory streams, parsing and renaming of content identifiers,
 * object-name validation, enum description conversion, configuration and splash-image lookup,
 * resource completeness and exception serialization. Each test builds its own input, so the tests
 * share no state except the singleton from ConfigSettings.GetInstance and the Branding folder that
 * the splash test creates and removes.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using ElleLix.Client.Navigation.Action;
using ElleLix.Visualization.Client.Application.Model;
using ElleLix.Visualization.Client.Application.Properties;
using Xunit;

namespace ElleLix.Visualization.Client.Application.Tests
{
    /// <summary>
    /// Gives the description converter one member for each source it reads: a resource key through
    /// CustomDescription, a literal Description attribute, and no attribute, where the member name
    /// itself is expected.
    /// </summary>
    public enum Shade
    {
        [CustomDescription("InitialScreen_Name")]
        First,
        [Description("Second one")]
        Second,
        Third
    }

    public class ModelTests
    {
        [Fact]
        public void ViewAppSettings_SaveAndLoad_RoundTrips()
        {
            // The whitespace-only SelectedScreenProfile is expected back as an empty string, and
            // the unset ViewAppReadOnly and ViewAppInstanceName as false and empty, so the
            // assertion covers defaults as well as the values set here.
            var settings = new ViewAppSettings("Plant") { RepositoryName = "Repo", RepositoryNodeName = "Node", SelectedScreenProfile = " ", ScreenProfileReferenceIndex = 7 };
            var stream = new MemoryStream();
            settings.Save(stream);

            var loaded = new ViewAppSettings();
            // Loading reads from a fresh stream over the saved bytes, so the round trip does not
            // depend on rewinding the stream that Save wrote to.
            loaded.Load(new MemoryStream(stream.ToArray()));

            Assert.Equal(new object[] { "Plant", "Repo", "Node", string.Empty, 7, false, string.Empty },
                new object[] { loaded.Name, loaded.RepositoryName, loaded.RepositoryNodeName, loaded.SelectedScreenProfile, loaded.ScreenProfileReferenceIndex, loaded.ViewAppReadOnly, loaded.ViewAppInstanceName });
        }

        [Fact]
        public void ViewAppSettings_BrokenFile_ThrowsIOException()
        {
            var stream = new MemoryStream();
            new ViewAppSettings("Plant") { RepositoryName = "Repo", RepositoryNodeName = "Node" }.Save(stream);
            // Keeping only the first 12 bytes of a valid file gives a truncated config, which Load
            // is expected to report as an IOException whose message starts with the fixed prefix.
            var broken = new MemoryStream(stream.ToArray().Take(12).ToArray());

            var ex = Assert.Throws<IOException>(() => new ViewAppSettings().Load(broken));
            Assert.StartsWith("Invalid config file", ex.Message);
        }

        [Fact]
        public void LayoutBlobs_SaveAndLoad_RoundTripsAndLeavesStreamOpen()
        {
            var stream = new MemoryStream();
            // The empty navigation array is expected to load back as null rather than as an empty
            // array.
            LayoutSerializer.SaveBlobs(stream, new byte[] { 1, 2 }, new byte[0], new byte[] { 3 });
            stream.Position = 0;

            Assert.True(LayoutSerializer.LoadBlobs(stream, out var layout, out var navigation, out var content));
            Assert.Equal(new byte[] { 1, 2 }, layout);
            Assert.Null(navigation);
            Assert.Equal(new byte[] { 3 }, content);
            // LoadBlobs must not dispose the caller's stream; CanRead turns false once a
            // MemoryStream is disposed.
            Assert.True(stream.CanRead);
        }

        /// <summary>
        /// Writes each value as a four-byte little-endian int, so a blob file can be spelled as
        /// numbers: Blobs(1, 4, 10) is version 1, a layout length of 4, and then the four bytes of
        /// 10 as the layout itself.
        /// </summary>
        private static MemoryStream Blobs(params int[] values)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (var value in values)
            {
                writer.Write(value);
            }

            stream.Position = 0;
            return stream;
        }

        [Fact]
        public void LayoutBlobs_Load_ReadsByVersion()
        {
            // Version 1 holds only the layout, version 2 adds navigation.
            Assert.True(LayoutSerializer.LoadBlobs(Blobs(1, 4, 10), out var layout, out var navigation, out var content));
            Assert.Equal(BitConverter.GetBytes(10), layout);
            Assert.Null(navigation);
            // Here the layout length is 0, so layout loads as null, and the navigation blob is the
            // four bytes of 11.
            Assert.True(LayoutSerializer.LoadBlobs(Blobs(2, 0, 4, 11), out layout, out navigation, out content));
            Assert.Null(layout);
            Assert.Equal(BitConverter.GetBytes(11), navigation);
            Assert.Null(content);

            // A newer version is not read; a stream ending early gives false but keeps what was read.
            Assert.False(LayoutSerializer.LoadBlobs(Blobs(4, 4, 10), out layout, out navigation, out content));
            Assert.Null(layout);
            Assert.False(LayoutSerializer.LoadBlobs(Blobs(3, 4, 10), out layout, out navigation, out content));
            Assert.Equal(BitConverter.GetBytes(10), layout);
        }

        [Fact]
        public void ContentIdentifiers_PrefixesAndShortNames()
        {
            // The parent name is joined to the identifier with a bar, and the part after the
            // semicolon is dropped from the result.
            Assert.Equal("Area1|Ns.Disp, Asm", ContentActionParser.PrefixParentName("Area1", "Ns.Disp, Asm;file.dll"));
            Assert.Equal("Ns.Disp, Asm", ContentActionParser.RemoveParentPrefix("Area1|Ns.Disp, Asm;file.dll"));
            Assert.Equal("Ns.Disp, Asm", ContentActionParser.RemoveParentPrefix("Ns.Disp, Asm"));
            // Exactly one bar counts as a prefix; two bars make the identifier unrecognised, and
            // ParseContentIdentifier then returns an empty pair instead of throwing.
            Assert.True(ContentActionParser.HasParentPrefix("a|b"));
            Assert.False(ContentActionParser.HasParentPrefix("a|b|c"));
            Assert.Equal(Tuple.Create("P", "Ns.Disp, Asm"), ContentActionParser.ParseContentIdentifier("P|Ns.Disp, Asm"));
            Assert.Equal(Tuple.Create(string.Empty, string.Empty), ContentActionParser.ParseContentIdentifier("a|b|c"));
            // The short name drops the parent prefix, the file part, the assembly name and every
            // namespace segment, leaving only the type name; a bare name comes back unchanged.
            Assert.Equal("Disp", ContentActionParser.GetContentShortName("P|Ns.Sub.Disp, Asm;f.dll"));
            Assert.Equal("Disp", ContentActionParser.GetContentShortName("Disp"));
            Assert.Throws<ArgumentException>(() => ContentActionParser.HasParentPrefix(" "));
        }

        [Fact]
        public void DisplayTypeIdentifiers_ParseAndFriendlyNames()
        {
            // The tuple holds validity, parent, type name, namespace, assembly name and the
            // WinForms flag; without a dot the namespace is empty, and no space is needed after
            // the comma.
            Assert.Equal((true, "Plant1", "Disp", "Ns", "MyAsm", false), ContentActionParser.ParseDisplayTypeIdentifier("Plant1|Ns.Disp, MyAsm"));
            Assert.Equal((true, "P", "Disp", string.Empty, "MyAsm", false), ContentActionParser.ParseDisplayTypeIdentifier("P|Disp,MyAsm"));
            // A blank parent or a missing assembly name makes the identifier invalid, while null
            // throws with the parameter name.
            Assert.False(ContentActionParser.ParseDisplayTypeIdentifier(" |Ns.Disp, MyAsm").isValid);
            Assert.False(ContentActionParser.ParseDisplayTypeIdentifier("P|Ns.Disp").isValid);
            Assert.Equal("displayTypeIdentifier", Assert.Throws<ArgumentNullException>(() => ContentActionParser.ParseDisplayTypeIdentifier(null)).ParamName);

            var winForms = typeof(System.Windows.Forms.Control).Assembly.FullName;
            // Button, a type derived from Control, is flagged, while Control itself is not.
            Assert.True(ContentActionParser.ParseDisplayTypeIdentifier("P|System.Windows.Forms.Button, " + winForms).isWinformsControl);
            Assert.False(ContentActionParser.ParseDisplayTypeIdentifier("P|System.Windows.Forms.Control, " + winForms).isWinformsControl);

            // The friendly name is the parent and the type name joined by a dot, and null when
            // there is no parent prefix.
            Assert.Equal("Plant1.Disp", ContentActionParser.GetFriendlyNameForDisplayModule("Plant1|Ns.Disp, MyAsm"));
            Assert.Null(ContentActionParser.GetFriendlyNameForDisplayModule("Ns.Disp, MyAsm"));
        }

        [Theory]
        [InlineData(ContentActionParser.DisplayModuleTypeName, "Area1|Ns.Disp, Asm", "Area2.View", "Area2|Ns.Disp, Asm")]
        [InlineData("Display", "Folder\\Sub\\Old", "New", "Folder\\Sub\\New")]
        [InlineData("Display", "Old", "New", "New")]
        public void Rename_RebuildsActionValue(string category, string value, string newName, string expected)
        {
            // For display modules the text of the new name before the dot becomes the new parent,
            // so "Area2.View" turns "Area1|Ns.Disp, Asm" into "Area2|Ns.Disp, Asm"; for other
            // categories only the last backslash-separated segment is replaced and the folder path
            // is kept.
            var action = new NavigationAction { ContentCategory = category, Value = value };
            action.Rename(newName);
            Assert.Equal(expected, action.Value);
        }

        /// <summary>
        /// The length limit is 32 characters: the 33-character name is too long, and the same name
        /// one character shorter is valid. Names made only of digits, starting with $, or holding a
        /// space are rejected, while "1a" and "#Ünit_$" are accepted.
        /// </summary>
        [Theory]
        [InlineData(null, ObjectNameValidationResult.Empty)]
        [InlineData("abcdefghijklmnopqrstuvwxyz0123456", ObjectNameValidationResult.LongName)]
        [InlineData("abcdefghijklmnopqrstuvwxyz012345", ObjectNameValidationResult.Valid)]
        [InlineData("123", ObjectNameValidationResult.IllegalCharacters)]
        [InlineData("1a", ObjectNameValidationResult.Valid)]
        [InlineData("$a", ObjectNameValidationResult.IllegalCharacters)]
        [InlineData("#Ünit_$", ObjectNameValidationResult.Valid)]
        [InlineData("a b", ObjectNameValidationResult.IllegalCharacters)]
        public void ObjectNames_AreValidated(string name, ObjectNameValidationResult expected)
        {
            Assert.Equal(expected, ObjectNameValidator.IsObjectNameValid(name));
        }

        [Fact]
        public void EnumDescriptions_FromResourcesAndAttributes()
        {
            // First's resource key is expected to resolve to "Screen1", Second uses its attribute
            // text and Third falls back to its name, all in declaration order.
            Assert.Equal(new[] { "Screen1", "Second one", "Third" }, EnumDescriptionConverter.GetAllValuesAndDescriptions<Shade>().Select(d => d.Description));
            Assert.Equal(Shade.Second, EnumDescriptionConverter.GetEnumValue(typeof(Shade), "Second one"));
            Assert.Equal(Shade.Third, EnumDescriptionConverter.GetEnumValue(typeof(Shade), "Third"));
            // A description that matches no member comes back as the input string, not as an enum
            // value or an exception.
            Assert.Equal("Fourth", EnumDescriptionConverter.GetEnumValue(typeof(Shade), "Fourth"));

            var converter = new EnumDescriptionConverter(typeof(Shade));
            Assert.Equal(Shade.First, converter.ConvertFrom("Screen1"));
            Assert.Equal("Screen1", converter.ConvertTo(Shade.First, typeof(string)));
            // ConvertTo also accepts a member name given as a string and maps it to that member's
            // description.
            Assert.Equal("Second one", converter.ConvertTo("Second", typeof(string)));
        }

        [Fact]
        public void ConfigSettings_ReadSwitchesFromAppConfig()
        {
            var settings = ConfigSettings.GetInstance();
            // GetInstance must return the same object on every call.
            Assert.Same(settings, ConfigSettings.GetInstance());
            Assert.True(settings.IsReorderingEnabled);
            Assert.False(settings.IsLazyAssemblyLoadingEnabled);
        }

        [Fact]
        public void SplashPath_PrefersCultureThenBranding()
        {
            var branding = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Branding");
            var neutral = Path.Combine(branding, "Splash.png");
            var german = Path.Combine(branding, "de-DE", "Splash.png");
            // Creating the culture folder up front also creates Branding, so the first lookup sees
            // an empty folder and the finally block always has a folder to delete.
            Directory.CreateDirectory(Path.GetDirectoryName(german));
            try
            {
                // With no image in either place the result is null; the neutral image is used
                // until a culture-specific one exists, and another culture or an empty one falls
                // back to the neutral image.
                Assert.Null(SplashScreenUtil.GetSplashScreenImagePath("de-DE"));
                File.WriteAllBytes(neutral, new byte[1]);
                Assert.Equal(neutral, SplashScreenUtil.GetSplashScreenImagePath("de-DE"));
                File.WriteAllBytes(german, new byte[1]);
                Assert.Equal(german, SplashScreenUtil.GetSplashScreenImagePath("de-DE"));
                Assert.Equal(neutral, SplashScreenUtil.GetSplashScreenImagePath("fr-FR"));
                Assert.Equal(neutral, SplashScreenUtil.GetSplashScreenImagePath(string.Empty));
            }
            finally
            {
                // The recursive delete removes both images, so a later run starts again from the
                // null case.
                Directory.Delete(branding, true);
            }
        }

        [Theory]
        [InlineData(typeof(ApplicationResources))]
        [InlineData(typeof(XAMLResources))]
        [InlineData(typeof(Resources))]
        public void Resources_HoldEveryDeclaredName(Type resources)
        {
            // The non-public flag is included so that internal resource accessors are checked too,
            // and filtering on the string type leaves out other static properties.
            var properties = resources.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(p => p.PropertyType == typeof(string)).ToList();
            // Without this check an empty list would let Assert.All pass vacuously.
            Assert.NotEmpty(properties);
            // The property name is the failure message, so a failing run names the missing entry.
            Assert.All(properties, p => Assert.False(string.IsNullOrEmpty((string)p.GetValue(null)), p.Name));
        }

        [Fact]
        public void ServiceNotFoundException_KeepsServiceNameThroughSerialization()
        {
            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            // The round trip checks that the exception keeps enough state for its message to name
            // the service type after deserialization.
            formatter.Serialize(stream, new ServiceNotFoundException(typeof(ScreenProfile)));
            stream.Position = 0;

            var message = ((ServiceNotFoundException)formatter.Deserialize(stream)).Message;
            Assert.Contains("Service '" + typeof(ScreenProfile).FullName + "' was not found.", message);
        }
    }
}
