using System;
using System.Linq;
using Ellelix.Scripting;
using ElleLix.Visualization.GraphicScriptTypes;

namespace ElleLix.Visualization.GraphicScriptFunctions
{
    /// <summary>
    /// Each method declares one script function to the editor: FunctionCategory groups it, HelpId
    /// selects its help topic, and CodeSnippet is the sample text offered for it. Several methods
    /// share HelpId 247109 or 247082, so they open the same topic. Snippet strings use \n for line
    /// breaks and end each script statement with ';'.
    /// </summary>
    public class Functions
    {
        /// <summary>
        /// Shows the graphic by the graphic name provided.
        /// </summary>
        /// <remarks>Launches browser if any of the graphics in collection is launched in browser</remarks>
        /// <param name="graphicInfo">Information about the Graphic to be shown</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("247109")]
        [CodeSnippet("Dim graphicInfo as aaGraphic.GraphicInfo;\ngraphicInfo.Identity = \"<Identity>\";\ngraphicInfo.GraphicName = \"<SymbolName>\";\n")]
        public static void ShowGraphic(aaGraphic.GraphicInfo graphicInfo)
        {
        }

        /// <summary>
        /// Shows the Login dialog.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("362253")]
        public static void ShowLoginDialog()
        {
        }

        /// <summary>
        /// Logoff from security service and logs off from Application service.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("362269")]
        public static void Logoff()
        {
        }

        /// <summary>
        /// Gets the quality of the communication parameter.
        /// </summary>
        /// <param name="CPName">"ReferenceString" of the CP<QDRINS>@<QDRSUBTAGEXT> in "InTouchTag format."</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("247080")]
        public static int GetCPQuality(string CPName)
        {
            // The int return type is what scripts see for the quality value. This body returns 0
            // for every name, including null or empty.
            return 0;
        }

        /// <summary>
        /// Gets the time stamp of the communication parameter.
        /// </summary>
        /// <param name="CPName">"ReferenceString" of the CP<QDRINS>@<QDRSUBTAGEXT> in "InTouchTag format."</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("247081")]
        public static DateTime GetCPTimeStamp(string CPName)
        {
            // This returns the local clock at call time, with DateTime.Kind Local, whatever CPName
            // is passed.
            return DateTime.Now;
        }

        /// <summary>
        /// Hides the graphic instance on current runtime window.
        /// </summary>
        /// <param name="identity">Current instance identity</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("247082")]
        public static void HideGraphic(string identity)
        {
        }

        /// <summary>
        /// Hides the symbol on current runtime window.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("247083")]
        public static void HideSelf()
        {
        }

        /// <summary>
        /// Shows the content by the content name provided.
        /// </summary>
        /// <remarks>Has no effect if the content is hidden by preferences</remarks>
        /// <param name="contentInfo">Information about the Content to show</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("507692")]
        [CodeSnippet("Dim contentInfo as aaContent.ContentInfo;\ncontentInfo.Content = \"<ContentName>\";\n")]
        public static void ShowContent(aaContent.ContentInfo contentInfo)
        {
        }

        /// <summary>
        /// Hides the content on current runtime window.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("685075")]
        [CodeSnippet("Dim contentInfo as aaContent.ContentInfo;\ncontentInfo.Content = \"<ContentName>\";\n")]
        public static void HideContent(aaContent.ContentInfo contentInfo)
        {
        }

        /// <summary>
        /// Shows the graphic embedded in the graphic instance by the embedded graphic name provided.
        /// </summary>
        /// <remarks>Launches browser if any of the graphics in collection is launched in browser</remarks>
        /// <param name="graphicInfo">Information about the Graphic to be embedded</param>
        [FunctionCategory("Graphic Client")]
        [HelpId("247109")]
        [CodeSnippet("Dim graphicInfo as aaGraphic.GraphicInfo;\ngraphicInfo.Identity = \"<Identity>\";\ngraphicInfo.GraphicName = \"<SymbolName>\";\n")]
        public static void EmbedContent(aaGraphic.GraphicInfo graphicInfo)
        {
        }


        /// <summary>
        /// Removes the graphic instance from the embedded display on current runtime window.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("247082")]
        public static void RemoveEmbeddedContent(string identity)
        {
        }

        /// <summary>
        /// Shows the graphics listed in the graphicCollection.Does not close any current graphic instances.
        /// </summary>
        [FunctionCategory("Graphic Client")]
        [HelpId("247109")]
        [CodeSnippet("Dim graphicCollection as aaGraphic.GraphicCollection;\ngraphicCollection = new aaGraphic.GraphicCollection(); \nDim graphicInfo1 as aaGraphic.GraphicInfo;\ngraphicInfo1.Identity = \"<Identity>\";\ngraphicInfo1.GraphicName = \"<SymbolName>\";\nDim graphicInfo2 as aaGraphic.GraphicInfo;\ngraphicInfo2.Identity = \"<Identity>\";\ngraphicInfo2.GraphicName = \"<SymbolName>\";\ngraphicCollection.Add(graphicInfo1);\ngraphicCollection.Add(graphicInfo2);\n")]
        public static void EmbedMultipleContents(aaGraphic.GraphicCollection graphicCollection)
        {
        }

        /// <summary>
        /// Gets the graphics current mouse point.
        /// </summary>
        /// <returns>Current MousePoint</returns>
        [FunctionCategory("Graphic Client")]
        [HelpId("247109")]
        public static aaGraphic.aaPoint GetMousePoint()
        {
            // Each call builds a new aaPoint whose values come from its default constructor and do
            // not depend on where the pointer is.
            return new aaGraphic.aaPoint();
        }
    }
}
