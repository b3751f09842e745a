using System;
using ElleLix.Visualization.GraphicScriptTypes;


namespace ElleLix.Visualization.GraphicScriptFunctions
{
    /// ------------------------------------------------------------------------------------ 
    ///  Description	: InTouch Function Classs
    /// 					
    /// ------------------------------------------------------------------------------------ 
    public class Functions
    {

        //############################################################################################
        //          
        // ShowGraphic
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("247109")]
        [Ellelix.Scripting.CodeSnippetAttribute("Dim graphicInfo as aaGraphic.GraphicInfo;\n"
                                                  + "graphicInfo.Identity = \"<Identity>\";\n"
                                                  + "graphicInfo.GraphicName = \"<SymbolName>\";\n")]
        public static void ShowGraphic(aaGraphic.GraphicInfo graphicInfo)
        {
        }



        //############################################################################################
        //          
        // ShowLoginDialog
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("362253")]
        public static void ShowLoginDialog()
        {            
        }


        //############################################################################################
        //          
        // Logoff
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("362269")]
        public static void Logoff()
        {      
        }


        //############################################################################################
        //          
        // GetCPQuality
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("247080")]
        public static Int32 GetCPQuality(System.String CPName)
        {
            // This body always returns 0. The graphic client supplies the real value at run time.
            return 0;
        }


        //############################################################################################
        //          
        // GetCPTimeStamp
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("247081")]
        public static System.DateTime GetCPTimeStamp(System.String CPName)
        {
            // The editor-side body returns the current local time, not a custom-property
            // timestamp.
            return System.DateTime.Now;
        }



        //############################################################################################
        //          
        // HideGraphic
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("247082")]
        public static void HideGraphic(System.String identity)
        {
        }


        //############################################################################################
        //          
        // HideSelf
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("247083")]
        public static void HideSelf()
        {
        }

        
        //############################################################################################
        //          
        // ShowContent
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("507692")]
        [Ellelix.Scripting.CodeSnippetAttribute("Dim contentInfo as aaContent.ContentInfo;\n"
                                                  + "contentInfo.Content = \"<ContentName>\";\n")]
        public static void ShowContent(aaContent.ContentInfo contentInfo)
        {
        }

        
        //############################################################################################
        //          
        // HideContent
        // 
        //############################################################################################
        [Ellelix.Scripting.FunctionCategoryAttribute("Graphic Client")]
        [Ellelix.Scripting.HelpIdAttribute("685075")]
        [Ellelix.Scripting.CodeSnippetAttribute("Dim contentInfo as aaContent.ContentInfo;\n"
                                                  + "contentInfo.Content = \"<ContentName>\";\n")]
        public static void HideContent(aaContent.ContentInfo contentInfo)
        {
        }
    }
}
