// Does the configuration host's part for the graphic package: a site holding a library symbol,
// the symbol package created and initialised on it, given a new definition through SetHandler and
// validated; then prints the attributes the package wrote.
// Usage: GraphicPackageHost.exe [definition file]   (the text format of stubs/ElleLix.GraphicHost)
using System;
using System.IO;
using System.Text;
using ElleLix.Core;
using ElleLix.GraphicHost;
using ElleLix.Visualization.GraphicObjects;

/// <summary>
/// Builds a graphic site holding one library symbol and runs a new definition through a symbol
/// package. The package is disposed before the site's attributes are printed, so the output shows
/// what the package left on the site.
/// </summary>
internal static class Program
{
    /// <summary>
    /// Used only when no file is named on the command line. It includes an attr line with a space
    /// in it, and an embed line for Symbol:Pump that appears twice.
    /// </summary>
    private const string DefaultDefinition =
        "graphic\nsize Fixed 160 90\ncontent Graphic, Alarm\nattr Me.Level\nattr Tank9.Temperature\nattr Bad Reference\n" +
        "lib TankMath.dll\nembed Symbol:Pump\nembed Symbol:Pump\ninclude Valve\nshowdisplay Overview\n" +
        "script OnShow System.Xml=System.Xml, Version=4.0.0.0, Culture=neutral\n";

    private static int Main(string[] args)
    {
        // A named file is read as raw bytes, while the default text is encoded as UTF-8 first.
        byte[] definition = args.Length > 0 ? File.ReadAllBytes(args[0]) : Encoding.UTF8.GetBytes(DefaultDefinition);

        GalaxyGraphics galaxyGraphics = new GalaxyGraphics();
        // Symbol:Pump is registered with its own small definition before the site is built over
        // the galaxy graphics, so the definition's embed lines name a symbol the site can supply.
        galaxyGraphics.Add("Symbol:Pump", Encoding.UTF8.GetBytes("graphic\nsize Auto 40 40\nattr Me.Speed\n"));
        PackageSite site = new PackageSite(new PackageHost(Path.Combine(Path.GetTempPath(), "GraphicPackageHost")), galaxyGraphics);
        site.AddGraphicObject("TankSymbol", "ElleLix.Symbol.Tank", false, 2, "");

        using (SymbolPackage package = new SymbolPackage())
        {
            package.Initialize(2, site);

            // Initialize has already run on the site, so the definition attribute's handle is
            // taken from it and passed by reference with the wrapped definition bytes.
            AttributeHandle handle = site.GetAttributeHandle("_VisualElementDefinition");
            package.SetHandler(ref handle, PackageSite.Definition(1, definition));

            package.HandleEvent((short)aaObjectEvent.OnObjectValidate, null);
            // The validate event is raised before Validate is called, and the site's warnings are
            // printed after both.
            Console.WriteLine("Validate: " + package.Validate());
            foreach (string warning in site.Warnings)
                Console.WriteLine("  warning: " + warning);
            Console.WriteLine("External namespaces: " + string.Join(", ", package.GetExternalNamespaces().ToArray()));
        }

        foreach (string name in new[] { "_AttributeReferenceList", "_VisualElementReferenceList", "_ContentType", "_CrossReferenceList", "_Thumbnail", "_Preview" })
            Console.WriteLine(name + ": " + site[name]);
        Console.WriteLine("Runtime dependencies: " + string.Join(", ", site.RuntimeDependencies));
        Console.WriteLine("_VisualElementDefinition:\n" + Text(site["_VisualElementDefinition"]));
        Console.WriteLine("_VisualElementDefinitionGRM:\n" + Text(site["_VisualElementDefinitionGRM"]));
        return 0;
    }

    /// <summary>
    /// Reads the custom-struct bytes out of a value and decodes them as UTF-8. A value with no
    /// bytes prints as "(none)", and the struct id is ignored.
    /// </summary>
    private static string Text(MxValueClass value)
    {
        int structId;
        byte[] bytes = null;
        value.GetCustomStructVB(out structId, ref bytes);
        return bytes == null ? "(none)" : Encoding.UTF8.GetString(bytes);
    }
}
