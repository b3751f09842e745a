// Stand-in for the script editor's attributes (Ellelix.Scripting): the editor reads them by
// reflection to list the script functions, so each keeps the string it is given.
using System;

namespace Ellelix.Scripting
{
    /// <summary>Names the group a script function is listed under.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class FunctionCategoryAttribute : Attribute
    {
        public FunctionCategoryAttribute(string category) { Category = category; }

        public string Category { get; }
    }

    /// <summary>Names the help topic of a script function.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpIdAttribute : Attribute
    {
        public HelpIdAttribute(string helpId) { HelpId = helpId; }

        public string HelpId { get; }
    }

    /// <summary>The sample text the editor offers for a script function.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CodeSnippetAttribute : Attribute
    {
        public CodeSnippetAttribute(string snippet) { Snippet = snippet; }

        public string Snippet { get; }
    }
}
