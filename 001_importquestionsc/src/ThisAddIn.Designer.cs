namespace import_questions_c
{
    /// <summary>
    /// VSTO 生成的部分：Word 加载插件时传入 Word 和 VSTO 的工厂
    /// </summary>
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
        internal Microsoft.Office.Interop.Word.Application Application;

        public ThisAddIn(Microsoft.Office.Tools.Word.ApplicationFactory factory, Microsoft.Office.Interop.Word.Application application)
        {
            this.Application = application;
            Globals.ThisAddIn = this;
            Globals.Factory = factory;
            this.CustomTaskPanes = new Microsoft.Office.Tools.CustomTaskPaneCollection();
        }

        public override void FinishInitialization()
        {
            this.InternalStartup();
            base.FinishInitialization();
        }
    }

    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn;

        internal static Microsoft.Office.Tools.Word.ApplicationFactory Factory;
    }
}
