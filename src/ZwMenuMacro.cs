/*
 * Data types that describe ribbon macros and elements for the customization UI. A menu macro pairs
 * a UID with a ZwCustomMacro, whose name text is what lists show through ToString and what help
 * search matches against.
 */
namespace ZwRibbonControls
{
    public class ZwMenuMacro
    {
        public string UID { get; set; }
        public ZwCustomMacro Macro { get; set; }

        public override string ToString()
        {
            // Throws NullReferenceException when Macro is null, and returns null when the name
            // text was never set.
            return Macro.Name.sText;
        }
    }

    public class ZwCustomMacro
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string KeyTip { get; set; }
        public string DisplayMode { get; set; }
        public string type { get; set; }
        public int MinWidth { get; set; }
        public string sSource { get; set; }
        public string Command { get; set; }
        /// <summary>
        /// Starts as an empty ZwMacroText, so Name.sText can be read or set without a null check on
        /// Name.
        /// </summary>
        public ZwMacroText Name { get; set; } = new ZwMacroText();
        public ZwMacroText HelpString { get; set; } = new ZwMacroText();
    }

    public class ZwMacroText
    {
        public string sText { get; set; }
    }

    public class ZwRibbonElement
    {
        public string CtrName { get; set; }
    }

    /// <summary>
    /// The data of an application tab's group: the command its dialog launcher runs.
    /// </summary>
    public class ZwAppGroup
    {
        public string LauncherCommand { get; set; }
    }

    public enum ProdType
    {
        Prod_NONE
    }
}
