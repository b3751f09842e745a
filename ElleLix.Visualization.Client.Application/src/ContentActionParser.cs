using ElleLix.Client.Navigation;
using ElleLix.Client.Navigation.Action;
using ElleLix.Visualization.Client.Common;
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Rules for parsing the display type identifier in
    /// to assembly name, namespace and type name
    /// </summary>
    public static class ContentActionParser
    {
        /// <summary>
        /// Keyword to identify contents of type of display
        /// </summary>
        public const string DisplayModuleTypeName = "DisplayModule";

        /// <summary>
        /// Prefix separator
        /// </summary>
        private const string PrefixSeparator = "|";

        /// <summary>
        /// Comma character "," 
        /// </summary>
        private const char Comma = ',';

        /// <summary>
        /// Dot character "."
        /// </summary>
        private const char Dot = '.';

        /// <summary>
        /// semi colon character ";"
        /// </summary>
        private const char AssemblyFileNameSeparator = ';';

        /// <summary>
        /// Token for GRAPHICS MODULE TYPES
        /// </summary>
        private const string GTBSource = "GTBBrowseV3";

        /// <summary>
        /// The value IndexOf and LastIndexOf return when the character is absent.
        /// </summary>
        private const int InvalidIndex = -1;

        /// <summary>
        /// Adds prefix to the content identifier
        /// </summary>
        /// <param name="parentName">Name of the parent</param>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>Preix added content identifier</returns>
        public static string PrefixParentName(string parentName, string contentIdentifier)
        {
            // Any ';' file-name suffix is dropped before joining. For example, "Area1" with
            // "Ns.Disp, Asm;file.dll" gives "Area1|Ns.Disp, Asm".
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(parentName, nameof(parentName));
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            contentIdentifier = RemoveAssemblyFileName(contentIdentifier);

            return string.Join(PrefixSeparator, new string[] { parentName, contentIdentifier });
        }

        /// <summary>
        /// Removes Parent prefix if any form content identifier
        /// </summary>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>Content identifier with out prefix</returns>
        public static string RemoveParentPrefix(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            contentIdentifier = RemoveAssemblyFileName(contentIdentifier);

            var contentParts = SplitByPrefix(contentIdentifier);

            // With no '|' the whole identifier is returned, and with one '|' the part after it.
            // With more '|' characters the second piece is returned and later pieces are dropped.
            return contentParts.Length == 1 ? contentParts[0] : contentParts[1];
        }

        /// <summary>
        /// Check whether parent prefix is there in prefixed content identifier
        /// </summary>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>true if there is prefix or else false</returns>
        public static bool HasParentPrefix(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            contentIdentifier = RemoveAssemblyFileName(contentIdentifier);
            var contentParts = SplitByPrefix(contentIdentifier);

            // Only exactly one '|' counts as a prefix, so "a|b|c" gives false.
            return contentParts.Length == 2;
        }

        /// <summary>
        /// Gets the content short name
        /// </summary>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>Short name of the content, which is type name</returns>
        public static string GetContentShortName(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            contentIdentifier = RemoveAssemblyFileName(contentIdentifier);

            // Fetch the content name from the contentIdentifier : TypeName
            var contentInfoPrefix = ParseContentIdentifier(contentIdentifier);
            // Takes the text before the first comma, which is the type's full name. For example,
            // "P|Ns.Sub.Disp, Asm" gives "Ns.Sub.Disp", then "Disp". An empty remainder, as from
            // "P|", leaves no entry and the indexing throws.
            string typeFullName = contentInfoPrefix.Item2.Split(new char[] { Comma }, StringSplitOptions.RemoveEmptyEntries)[0];

            // Prefer the short type name if available
            var shortTypeNamePosition = typeFullName.LastIndexOf(Dot);
            if (shortTypeNamePosition == InvalidIndex)
            {
                return typeFullName;
            }

            return typeFullName.Substring(shortTypeNamePosition + 1);
        }

        /// <summary>
        /// Parses the content identifier to extract the parent
        /// </summary>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>Parent Name and content identifier with out prefix</returns>
        public static Tuple<string, string> ParseContentIdentifier(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            contentIdentifier = RemoveAssemblyFileName(contentIdentifier);

            string parent = string.Empty;
            string contentIdentifierWithOutPrefix = string.Empty;
            var parts = SplitByPrefix(contentIdentifier);
            // With more than one '|' neither branch runs, and both tuple parts come back empty.
            if (parts.Length == 1)
            {
                contentIdentifierWithOutPrefix = parts[0];
            }

            if (parts.Length == 2)
            {
                parent = parts[0];
                contentIdentifierWithOutPrefix = parts[1];
            }

            return Tuple.Create(parent, contentIdentifierWithOutPrefix);
        }

        /// <summary>
        /// Method to parse import parameter
        /// </summary>
        /// <param name="displayTypeIdentifier">String representation of display
        /// identifier</param>
        /// <returns>Returns the display type identifier parser result tuple</returns>
        [Export("DisplayTypeIdentifierParser", typeof(Func<string, (bool isValid, string identifier, string typeName, string typeNamespace, string assemblyName, bool isWinformsControl)>))]
        public static (bool isValid, string identifier, string typeName, string typeNamespace, string assemblyName, bool isWinformsControl) ParseDisplayTypeIdentifier(string displayTypeIdentifier)
        {
            // Only null throws here. Empty or malformed text returns the invalid tuple instead.
            ThrowHelper.ThrowIfArgumentNull<string>(displayTypeIdentifier, nameof(displayTypeIdentifier));

            string[] identifierParts = displayTypeIdentifier.Split(new[] { PrefixSeparator }, StringSplitOptions.None);

            // Requires exactly one '|', a non-blank identifier before it and a comma after it. Any
            // other input gives (false, empty strings, false).
            if (identifierParts.Length == 2)
            {
                string identifier = identifierParts[0];
                // GTB Items are loaded after the graphics are loaded, so the check here cannot be done as Identifier will be ""
                if (!string.IsNullOrWhiteSpace(identifier))
                {
                    int firstComma = identifierParts[1].IndexOf(Comma);

                    if (firstComma != InvalidIndex)
                    {
                        // For example, "Plant1|Ns.Disp, MyAsm" gives typeName "Disp", namespace
                        // "Ns" and assembly "MyAsm". A type name with no dot gets an empty
                        // namespace.
                        var typeFullName = identifierParts[1].Substring(0, firstComma);

                        // Prefer short name if available
                        string typeName = string.Empty;
                        string typeNamespace = string.Empty;
                        var shortTypeNamePosition = typeFullName.LastIndexOf(Dot);
                        if (shortTypeNamePosition != InvalidIndex)
                        {
                            typeName = typeFullName.Substring(shortTypeNamePosition + 1);
                            typeNamespace = typeFullName.Substring(0, shortTypeNamePosition);
                        }
                        else
                        {
                            typeName = typeFullName;
                        }

                        var assemblyName = identifierParts[1].Substring(firstComma + 1).Trim();

                        // The Windows Forms check loads the assembly, so every valid parse can
                        // trigger an assembly load.
                        return (true, identifier, typeName, typeNamespace, assemblyName, IsWinformsControl(typeFullName, assemblyName));
                    }
                }
            }

            return (false, string.Empty, string.Empty, string.Empty, string.Empty, false);
        }

        /// <summary>
        /// True only when the type derives from System.Windows.Forms.Control. Any load or lookup
        /// failure returns false rather than throwing.
        /// </summary>
        private static bool IsWinformsControl(string typeFullName, string assemblyName)
        {
            try
            {
                var assembly = System.Reflection.Assembly.Load(assemblyName);
                // Keeps only the text before the first comma of the assembly name.
                var assemblyNameWithoutPublicKey = assemblyName.Split(new char[] { ',' }, 2)[0];

                var type = Type.GetType($"{typeFullName}, {assemblyNameWithoutPublicKey}");

                // IsSubclassOf is false for Control itself, and a type that is not found gives
                // false.
                return type?.IsSubclassOf(typeof(Control)) ?? false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Rename the Content Name
        /// </summary>
        /// <param name="action">Navigation action</param>
        /// <param name="newName"> New Name</param>
        public static void Rename(this NavigationAction action, string newName)
        {
            // A display module keeps its content id and takes as parent only the text before the
            // first dot of the new name. For example, "Area2.View" gives "Area2|<content id>".
            // Other content is rebuilt from PathUtil's parent path plus the new name, or from the
            // new name alone when the parent path is blank.
            if (action.ContentCategory == DisplayModuleTypeName)
            {
                string contentID = ParseContentIdentifier(action.Value).Item2;
                action.Value = PrefixParentName(newName.Split('.')[0], contentID);
            }
            else
            {
                var oldPath = PathUtil.GetParentPath(action.Value);

                action.Value = string.IsNullOrWhiteSpace(oldPath) ? newName : PathUtil.BuildPath(oldPath, newName);
            }
        }

        /// <summary>
        /// Gets Shorter name to Disply module
        /// </summary>
        /// <param name="contentName">Content name</param>
        /// <returns>Short name of the Dispaly</returns>
        public static string GetFriendlyNameForDisplayModule(string contentName)
        {
            // Returns null, not empty, when the name does not parse. For example, "Plant1|Ns.Disp,
            // MyAsm" gives "Plant1.Disp".
            string friendlyName = null;
            var contentDetails = ParseDisplayTypeIdentifier(contentName);

            if (contentDetails.isValid)
            {
                friendlyName = $"{contentDetails.identifier}.{contentDetails.typeName}";
            }

            return friendlyName;
        }

        /// <summary>
        /// Removes the Assembly Filename from the content identifier so that 
        /// the name lookups work in the maps.
        /// </summary>
        /// <param name="contentIdentifier">Content Identifier in Display type.</param>
        /// <returns>new content identifier without assembly file name.</returns>
        private static string RemoveAssemblyFileName(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            //The assembly filename is appended with a ';' to the content identifier in the
            //layout, contentNavModes, contents maps.
            string[] delimiter = { AssemblyFileNameSeparator.ToString() };
            // Empty entries are removed, so a leading ';' skips to the next piece. For example,
            // "Ns.Disp, Asm;file.dll" gives "Ns.Disp, Asm". Input made only of ';' leaves no
            // parts, and the indexing throws.
            var parts = contentIdentifier.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
            return parts[0];
        }

        /// <summary>
        /// Splits the string by prefix separator
        /// </summary>
        /// <param name="contentIdentifier">String representation of content</param>
        /// <returns>Contains Prefix and Content identifier</returns>
        private static string[] SplitByPrefix(string contentIdentifier)
        {
            ThrowHelper.ThrowIfArgumentNullOrWhiteSpace(contentIdentifier, nameof(contentIdentifier));

            // StringSplitOptions.None keeps empty pieces, so "P|" splits into two parts and counts
            // as prefixed.
            return contentIdentifier.Split(new[] { PrefixSeparator }, StringSplitOptions.None);
        }
    }
}
