/*
 * Drives SymbolPackage through PackageSite the way the configuration host does. A site holds the
 * attributes of one graphic object, plus a host and the library graphics. Each test sets a
 * definition through SetHandler or raises the validate event, then reads back the attributes the
 * package wrote. The helpers build sites, convert definitions to and from the site's value types
 * and read 1-based arrays. All registry values and files live under one temporary root that the
 * static constructor empties, so the package's folder lookups resolve there.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using ElleLix.ASBConfigServiceWrapper;
using ElleLix.Core;
using ElleLix.GlobalSettings.GDCTypes;
using ElleLix.GraphicHost;
using ElleLix.Visualization.GraphicObjects;
using Microsoft.Win32;
using Xunit;

/// <summary>The graphic package as the configuration host drives it, on the stand-in site.</summary>
public class GraphicPackageTests
{
    /// <summary>
    /// Every folder the tests use (bin, intouch, AddOns, Galaxy) is created under this root.
    /// </summary>
    private static readonly string Root = Path.Combine(Path.GetTempPath(), "ElleLix.Tests");
    /// <summary>
    /// These are the code bases handed to AddGraphicObject: Library for the library symbol sites,
    /// and Instance for object sites such as Tank1 and templates such as $Tank.
    /// </summary>
    private const string Library = "ElleLix.Symbol.Tank", Instance = "ElleLix.Application.Tank";

    /// <summary>The package reads RootPath and InstallPath from HKLM; Mono keeps HKLM under
    /// MONO_REGISTRY_PATH, set here before the first registry access.</summary>
    static GraphicPackageTests()
    {
        // Deleting the previous run's root means each run starts with no files or registry values
        // left behind.
        if (Directory.Exists(Root))
            Directory.Delete(Root, true);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\ElleLix\Framework"))
            key.SetValue("RootPath", Path.Combine(Root, "bin"));
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Galleto\InTouch\Installation"))
            key.SetValue("InstallPath", Path.Combine(Root, "intouch") + Path.DirectorySeparatorChar);
    }

    /// <summary>
    /// This is the library that sites search for embedded or linked symbols: one symbol,
    /// "Symbol:Pump", sized 40 by 40, with an absolute reference to Tank5.Flow and a relative one
    /// to Me.Speed. Embedded in Tank1, its Me.Speed shows up as Tank1.Speed.
    /// </summary>
    private static GalaxyGraphics Graphics()
    {
        GalaxyGraphics graphics = new GalaxyGraphics();
        graphics.Add("Symbol:Pump", Encoding.UTF8.GetBytes("graphic\nsize Auto 40 40\nattr Tank5.Flow\nrel Me.Speed\n"));
        return graphics;
    }

    /// <summary>
    /// Builds a site holding one graphic object. A non-empty primitive prefixes the attribute
    /// names, e.g. "Sym1._VisualElementDefinition". The default host is a PackageHost over Root,
    /// and the default graphics are the library above.
    /// </summary>
    private static PackageSite Site(string tagname, string codeBase, GalaxyGraphics graphics = null, bool template = false, string primitive = "", object host = null)
    {
        PackageSite site = new PackageSite(host ?? new PackageHost(Root), graphics ?? Graphics());
        site.AddGraphicObject(tagname, codeBase, template, 2, primitive);
        return site;
    }

    private static SymbolPackage Package(PackageSite site)
    {
        // Initialize binds the package to the site before any handler or event call.
        SymbolPackage package = new SymbolPackage();
        package.Initialize(2, site);
        return package;
    }

    private static void Set(IPrimitivePackage package, PackageSite site, string attribute, string definition, int structId = 1)
    {
        // A definition is set by handle, wrapped as a custom struct of the given struct id (1 by
        // default) and the UTF-8 bytes of the text.
        AttributeHandle handle = site.GetAttributeHandle(attribute);
        package.SetHandler(ref handle, PackageSite.Definition(structId, Encoding.UTF8.GetBytes(definition)));
    }

    private static byte[] Bytes(PackageSite site, string name)
    {
        int structId;
        byte[] bytes = null;
        // The bytes stay null when the attribute was never written, as
        // SetDefinitionFromThePackageServerStoresItAsGiven relies on.
        site[name].GetCustomStructVB(out structId, ref bytes);
        return bytes;
    }

    private static string Text(PackageSite site, string name) => Encoding.UTF8.GetString(Bytes(site, name));

    private static string[] List(PackageSite site, string name)
    {
        MxValueClass array = site[name];
        int size;
        array.GetDimensionSize(out size);
        // Elements are numbered from 1, so the indexes run from 1 to size.
        return Enumerable.Range(1, size).Select(i => { MxValueClass e = new MxValueClass(); array.GetElement(i, e); return e.GetString(); }).ToArray();
    }

    private static MxValueClass Array(params string[] items)
    {
        MxValueClass array = new MxValueClass();
        // Uses the same 1-based numbering that List reads.
        for (int i = 0; i < items.Length; i++)
            array.PutElement(i + 1, PackageSite.Value(items[i]));
        return array;
    }

    private static Size ImageSize(byte[] png)
    {
        // Decodes the stored PNG so the tests can check the sizes the package rendered.
        using (Bitmap image = new Bitmap(new MemoryStream(png)))
            return image.Size;
    }

    [Theory]
    [InlineData("Kc9e6679-7425-40de-944b-e07fc1f90ae7", true)]
    [InlineData("DD3f2504-e4c0-4f7a-8a2b-9c2d1e0f3a4b", true)] // "0D3f...": the second character equals the first
    [InlineData("Plant", false)]
    public void IsModernAppDecodesTheFirstCharacter(string galaxy, bool expected)
    {
        // In these cases the GUID-shaped galaxy names count as modern apps and the plain name
        // "Plant" does not.
        Assert.Equal(expected, GalaxyHelper.IsModernApp(galaxy));
    }

    [Fact]
    public void InitializeNamesTheGraphicAndItsOwner()
    {
        // For instance Tank1 with primitive Sym1, the GRM name joins tagname and primitive. The
        // embedded Pump's relative Me.Speed resolves against Tank1.
        PackageSite instance = Site("Tank1", Instance, primitive: "Sym1");
        using (SymbolPackage package = Package(instance))
            Set(package, instance, "Sym1._VisualElementDefinition", "graphic\nembed Symbol:Pump\n");
        Assert.StartsWith("GRM 2\nname Tank1.Sym1\n", Text(instance, "Sym1._VisualElementDefinitionGRM"));
        Assert.Equal(new[] { "Tank1.Speed" }, List(instance, "Sym1._AttributeReferenceList"));

        // A library symbol without a primitive is named by its tagname alone.
        PackageSite library = Site("TankSymbol", Library);
        using (SymbolPackage package = Package(library))
            Set(package, library, "_VisualElementDefinition", "graphic\n");
        Assert.StartsWith("GRM 2\nname TankSymbol\n", Text(library, "_VisualElementDefinitionGRM"));
    }

    [Fact]
    public void SetDefinitionCompilesAndWritesWhatItDerives()
    {
        PackageSite site = Site("TankSymbol", Library);
        using (SymbolPackage package = Package(site))
        {
            // Each line feeds one derived attribute. size gives the preview size and content the
            // content type. The attr lines give references plus a warning for "Tank 9". lib gives
            // a runtime dependency, embed a visual element reference, and script an external
            // namespace.
            Set(package, site, "_VisualElementDefinition", "graphic\nsize Fixed 120 60\ncontent Alarm, Graphic,alarm\nattr intouch:Tag1\n" +
                "attr Tank9.Temp\nattr Tank 9\nlib Math.dll\nembed Symbol:Pump\nscript S System.Xml=System.Xml, Version=4.0.0.0\n");
            Assert.Equal(new[] { "System.Xml [System.Xml]" }, package.GetExternalNamespaces().Cast<string>());
            // The single warning for "Tank 9" makes validation return ePackageWarning.
            Assert.Equal(EPACKAGESTATUS.ePackageWarning, package.Validate());
        }
        Assert.Contains("'Tank 9' is not a valid reference", site.Warnings.Single());
        // Only Tank9.Temp counts as an attribute reference. intouch:Tag1 and the invalid "Tank 9"
        // are left out here but stay in the cross reference list, joined with ";".
        Assert.Equal(new[] { "Tank9.Temp" }, List(site, "_AttributeReferenceList"));
        // A lib name resolves under Root/AddOns/QScript2Lib.
        Assert.Equal(new[] { Path.Combine(Root, "AddOns", "QScript2Lib", "Math.dll") }, site.RuntimeDependencies);
        Assert.Equal(new[] { "Symbol:Pump" }, List(site, "_VisualElementReferenceList"));
        // "Alarm, Graphic,alarm" is stored as "Alarm$Graphic": the entries are trimmed, the
        // repeated alarm is dropped and the rest are joined by "$".
        Assert.Equal("Alarm$Graphic", site["_ContentType"].GetString());
        Assert.Equal("intouch:Tag1;Tank9.Temp;Tank 9;Symbol:Pump", site["_CrossReferenceList"].GetString());
        // An embed line gets the index of its entry in the visual element reference list appended,
        // here #0 for Symbol:Pump.
        Assert.Contains("embed Symbol:Pump #0\n", Text(site, "_VisualElementDefinition"));
        // The GRM is a header with the name and mode 1, followed by the saved definition itself.
        Assert.Equal("GRM 2\nname TankSymbol\nmode 1\n" + Text(site, "_VisualElementDefinition"), Text(site, "_VisualElementDefinitionGRM"));
        Assert.Equal(new Size(120, 60), ImageSize(Bytes(site, "_Preview")));
        // The thumbnail of the 120 by 60 preview is 32 by 16, keeping the 2:1 ratio.
        Assert.Equal(new Size(32, 16), ImageSize(Bytes(site, "_Thumbnail")));
    }

    [Fact]
    public void SetDefinitionFromThePackageServerStoresItAsGiven()
    {
        PackageSite site = Site("TankSymbol", Library, host: new PackageServerHost(Root, "Plant", Guid.NewGuid()));
        using (SymbolPackage package = Package(site))
            Set(package, site, "_VisualElementDefinition", "graphic\nattr Tank9.Temp\n");
        // Through the package server host the definition is stored exactly as given: no size line
        // is added and no GRM is written.
        Assert.Equal("graphic\nattr Tank9.Temp\n", Text(site, "_VisualElementDefinition"));
        Assert.Null(Bytes(site, "_VisualElementDefinitionGRM"));
    }

    [Fact]
    public void ViewAppReferencesResolveThroughEitherHost()
    {
        string galaxy = Path.Combine(Root, "Galaxy");
        // Only Plant and Line2 get folders; Nowhere has none.
        foreach (string viewApp in new[] { "Plant", "Line2" })
            Directory.CreateDirectory(Path.Combine(galaxy, "ViewApps", viewApp));
        string definition = "graphic\nviewapp Plant\nviewapp Nowhere\nviewapp Line2\n";
        string[] expected = { Path.Combine(galaxy, "ViewApps", "Plant"), Path.Combine(galaxy, "ViewApps", "Line2") };

        PackageSite runtime = Site("TankSymbol", Library, host: new PackageHost(galaxy));
        using (SymbolPackage package = Package(runtime))
            Set(package, runtime, "_VisualElementDefinition", definition);
        // Each viewapp line resolves to its folder under Galaxy/ViewApps, in definition order.
        // Nowhere has no folder, so it is dropped.
        Assert.Equal(expected, List(runtime, "_AttributeReferenceList"));

        PackageSite server = Site("$Tank", Instance, template: true, host: new PackageServerHost(galaxy, "Plant", Guid.NewGuid()));
        // On the server host the definition is preset and compiled by the validate event rather
        // than by SetHandler; both paths must give the same list.
        server.SetValue("_VisualElementDefinition", PackageSite.Definition(1, Encoding.UTF8.GetBytes(definition)));
        using (SymbolPackage package = Package(server))
            package.HandleEvent((short)aaObjectEvent.OnObjectValidate, null);
        Assert.Equal(expected, List(server, "_AttributeReferenceList"));
    }

    [Fact]
    public void EditorSaveStoresTheDefinitionAndTakesWarningsAndDependencies()
    {
        PackageSite site = Site("TankSymbol", Library);
        // These are warnings and dependencies the editor left on the site; the empty warning is
        // dropped when the save is taken.
        site.SetValue("_ConfigWarnings", Array("Pump is missing", ""));
        site.SetValue("_RuntimeDependencies", Array("Math.dll"));
        using (SymbolPackage package = Package(site))
        {
            // This is an editor save, through _GraphicDefinitionInternal instead of
            // _VisualElementDefinition.
            Set(package, site, "_GraphicDefinitionInternal", "graphic\nattr Me.Level\n");
            Assert.Equal(EPACKAGESTATUS.ePackageWarning, package.Validate());
        }
        // The editor's text is stored without the size line that the compile path adds, and the
        // GRM header gets mode 0 instead of 1.
        Assert.Equal("graphic\nattr Me.Level\n", Text(site, "_VisualElementDefinition"));
        Assert.StartsWith("GRM 2\nname TankSymbol\nmode 0\n", Text(site, "_VisualElementDefinitionGRM"));
        // The editor save also sets GDCConfig.OperatingMode to 1, a static value that other tests
        // share.
        Assert.Equal(1, GDCConfig.OperatingMode);
        Assert.Equal(new[] { "Pump is missing" }, site.Warnings);
        // Dependencies are taken as given, not resolved under AddOns as lib lines are.
        Assert.Equal(new[] { "Math.dll" }, site.RuntimeDependencies);

        // An editor save of an empty value fails to load; the next change is compiled still.
        using (SymbolPackage package = Package(site))
        {
            // An empty MxValueClass is the failing editor save.
            AttributeHandle handle = site.GetAttributeHandle("_GraphicDefinitionInternal");
            package.SetHandler(ref handle, new MxValueClass());
            Set(package, site, "_VisualElementDefinition", "graphic\nattr Tank9.Temp\n");
        }
        // The failed empty save does not stop the later change from being compiled: its reference
        // list is written.
        Assert.Equal(new[] { "Tank9.Temp" }, List(site, "_AttributeReferenceList"));
    }

    [Fact]
    public void ValidateEventOfATemplateLocksAndResavesTheDefinition()
    {
        // A template ($Tank) with a preset definition, which is compiled only when the validate
        // event arrives.
        PackageSite site = Site("$Tank", Instance, template: true);
        site.SetValue("_VisualElementDefinition", PackageSite.Definition(1, Encoding.UTF8.GetBytes("graphic\nattr Tank9.Temp\nattr 9\n")));
        using (SymbolPackage package = Package(site))
        {
            package.HandleEvent((short)aaObjectEvent.OnObjectValidate, null);
            Assert.Equal(EPACKAGESTATUS.ePackageWarning, package.Validate());
        }
        // Handling the validate event locks both of these attributes.
        Assert.Equal(aaObjectLockLevel.aaLockLocked, site.GetLock("_VisualElementDefinitionChanged"));
        Assert.Equal(aaObjectLockLevel.aaLockLocked, site.GetLock("_ConfigWarnings"));
        Assert.Contains("'9' is not a valid reference", site.Warnings.Single());
        Assert.Equal(new[] { "Tank9.Temp" }, List(site, "_AttributeReferenceList"));
        // The resaved definition gains the default size line, Auto 100 100, because it had none.
        Assert.Equal("graphic\nsize Auto 100 100\nattr Tank9.Temp\nattr 9\n", Text(site, "_VisualElementDefinition"));
    }

    [Fact]
    public void ValidateEventOfAnInstanceAppliesTheObjectWizardOverride()
    {
        PackageSite site = Site("Tank1", Instance, primitive: "Sym1");
        // The object wizard override redirects references to Tank9.Temp inside Sym1 to Tank1.Temp.
        site.AddAttribute("_SymbolOverrides", 1, 6, PackageSite.Value(
            "<SymbolOverrides><Symbol Name='Sym1'><Reference From='Tank9.Temp' To='Tank1.Temp'/></Symbol></SymbolOverrides>"));
        using (SymbolPackage package = Package(site))
        {
            Set(package, site, "Sym1._VisualElementDefinition", "graphic\nattr Tank9.Temp\n");
            package.HandleEvent((short)aaObjectEvent.OnObjectValidate, null);
        }
        // The override applies only to the derived reference list; the stored definition keeps
        // Tank9.Temp.
        Assert.Equal(new[] { "Tank1.Temp" }, List(site, "Sym1._AttributeReferenceList"));
        Assert.Contains("attr Tank9.Temp\n", Text(site, "Sym1._VisualElementDefinition"));
    }

    [Fact]
    public void LinkedDefinitionTakesTheLinkedSymbol()
    {
        PackageSite site = Site("Tank1", Instance);
        // With struct id 9999 the package takes the symbol named in _VisualElementReferenceList
        // instead of compiling the given text.
        site.SetValue("_VisualElementReferenceList", Array("Symbol:Pump"));
        using (SymbolPackage package = Package(site))
            Set(package, site, "_VisualElementDefinition", "link", 9999);
        // The linked Pump supplies the reference Tank5.Flow and, below, the 40 by 40 preview. The
        // change type becomes 1, and the stored text stays "link".
        Assert.Equal(new[] { "Tank5.Flow" }, List(site, "_AttributeReferenceList"));
        Assert.Equal(1, site["_GraphicChangeType"].GetInteger());
        Assert.Equal("link", Text(site, "_VisualElementDefinition"));
        Assert.Equal(new Size(40, 40), ImageSize(Bytes(site, "_Preview")));

        PackageSite external = Site("Web1", Instance);
        external.SetValue("_VisualElementReferenceList", Array("ExternalContent:Web"));
        using (SymbolPackage package = Package(external))
        {
            // With an ExternalContent reference the payload is the four bytes BitConverter gives
            // for -1. The stored bytes are the ones the assert lists, not those given.
            AttributeHandle handle = external.GetAttributeHandle("_VisualElementDefinition");
            package.SetHandler(ref handle, PackageSite.Definition(9999, BitConverter.GetBytes(-1)));
        }
        Assert.Equal(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE }, Bytes(external, "_VisualElementDefinition"));
    }

    [Fact]
    public void SymbolSizeIsSetOnSaveAndReadFromADefinition()
    {
        PackageSite site = Site("TankSymbol", Library);
        using (SymbolPackage package = Package(site))
        {
            package.SetSymbolSize("fixed", 300, 200);
            // The size set by SetSymbolSize just before replaces the size line of this save,
            // written as "Fixed" whatever the definition carried.
            Set(package, site, "_VisualElementDefinition", "graphic\nsize Auto 10 10\n");
            Assert.StartsWith("graphic\nsize Fixed 300 200\n", Text(site, "_VisualElementDefinition"));

            // GetSymbolSize parses the definition passed to it, not the one stored on the site.
            string mode;
            int width, height;
            package.GetSymbolSize(out mode, out width, out height, PackageSite.Definition(1, Encoding.UTF8.GetBytes("graphic\nsize Auto 64 48\n")));
            Assert.Equal(("Auto", 64, 48), (mode, width, height));
        }
    }

    [Fact]
    public void LibrarySymbolNumbersReferencesAndKeepsRelativeOnesForItsUsers()
    {
        GalaxyGraphics graphics = Graphics();
        PackageSite library = Site("Gauge", Library, graphics);
        // Symbol:Pump and Symbol:pump share #0, so names match without regard to case. Both
        // include Valve lines share #1, listed as Symbol:Valve, and showdisplay Overview is #2,
        // listed as Display:Overview. Me.Popup stays unnumbered and yields "relve
        // Display:Me.Popup"; attr Me.Level yields "rel Me.Level". Both are appended after the
        // body, and a default size line goes at the top.
        using (SymbolPackage package = Package(library))
            Set(package, library, "_VisualElementDefinition", "graphic\nattr Me.Level\nattr MyViewApp.Mode\nembed Symbol:Pump\nembed Symbol:pump\n" +
                "include Valve\ninclude Valve\nshowdisplay Overview\nshowdisplay Me.Popup\n");
        string saved = Text(library, "_VisualElementDefinition");
        Assert.Equal("graphic\nsize Auto 100 100\nattr Me.Level\nattr MyViewApp.Mode\nembed Symbol:Pump #0\nembed Symbol:pump #0\ninclude Valve #1\n" +
            "include Valve #1\nshowdisplay Overview #2\nshowdisplay Me.Popup\nrel Me.Level\nrelve Display:Me.Popup\n", saved);
        // The Me reference is left out of the library's own attribute list, while MyViewApp.Mode
        // is kept.
        Assert.Equal(new[] { "MyViewApp.Mode" }, List(library, "_AttributeReferenceList"));
        Assert.Equal(new[] { "Symbol:Pump", "Symbol:Valve", "Display:Overview" }, List(library, "_VisualElementReferenceList"));

        // The saved library symbol is added to the graphics so that an instance can embed it.
        graphics.Add("Symbol:Gauge", Encoding.UTF8.GetBytes(saved));
        PackageSite instance = Site("Tank1", Instance, graphics);
        using (SymbolPackage package = Package(instance))
            Set(package, instance, "_VisualElementDefinition", "graphic\nembed Symbol:Gauge\n");
        // Embedded in Tank1, the library's rel and relve lines resolve against Tank1.
        Assert.Equal(new[] { "Tank1.Level" }, List(instance, "_AttributeReferenceList"));
        Assert.Equal(new[] { "Symbol:Gauge", "Display:Tank1.Popup" }, List(instance, "_VisualElementReferenceList"));
    }

    [Theory]
    [InlineData("bin")]
    [InlineData("bin/MicrosoftExtensionsPCSVersion")]
    [InlineData("intouch/ViewAppFramework/Content/GRM")]
    public void ResolvesAssembliesFromTheProductFolders(string folder)
    {
        // A unique name means the assembly cannot already be loaded or be found in another folder.
        string name = "Probe" + Guid.NewGuid().ToString("N");
        string directory = Path.Combine(Root, folder);
        Directory.CreateDirectory(directory);
        // AssemblyBuilderAccess.Save with a directory writes the dll into the folder under test.
        AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, directory);
        builder.DefineDynamicModule(name, name + ".dll").DefineType("Probe", TypeAttributes.Public).CreateType();
        builder.Save(name + ".dll");

        // While a SymbolPackage exists, loading the assembly by name must find it in that folder.
        // The three cases cover bin, a subfolder of bin and the InTouch content folder.
        using (new SymbolPackage())
            Assert.Equal(Path.Combine(directory, name + ".dll"), Assembly.Load(name).Location);
    }
}
