/*
 * Checks, by reflection over the catalog class's public static methods, the metadata the script
 * editor reads: the number of functions, one shared category on every one, and sample help-id and
 * code-snippet attributes, including one function that carries no snippet.
 */
using System.Linq;
using System.Reflection;
using Ellelix.Scripting;
using Xunit;
using CatalogFunctions = ElleLix.Visualization.GraphicScriptFunctions.Functions;

namespace GraphicScriptFunctions.Tests
{
    public class CatalogTests
    {
        [Fact]
        public void EditorListsEachGraphicClientFunctionWithItsHelpIdAndSnippet()
        {
            // ToDictionary throws on a repeated key, so this also fails if any function name is
            // overloaded.
            var functions = typeof(CatalogFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static)
                .ToDictionary(m => m.Name);

            Assert.Equal(13, functions.Count);
            Assert.All(functions.Values, m =>
                Assert.Equal("Graphic Client", m.GetCustomAttribute<FunctionCategoryAttribute>().Category));
            Assert.Equal("507692", functions["ShowContent"].GetCustomAttribute<HelpIdAttribute>().HelpId);
            Assert.Equal("Dim contentInfo as aaContent.ContentInfo;\ncontentInfo.Content = \"<ContentName>\";\n",
                functions["HideContent"].GetCustomAttribute<CodeSnippetAttribute>().Snippet);
            Assert.Null(functions["Logoff"].GetCustomAttribute<CodeSnippetAttribute>());
        }
    }
}
