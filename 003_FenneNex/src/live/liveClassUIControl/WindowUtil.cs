/*
 * Empties a fixed set of grids of the live class window, keeping labels, so the layout code can
 * fill them again on the next entry.
 */
using System.Windows.Controls;

namespace FenneNex.live.liveClassUIControl
{
    public static class WindowUtil
    {
        /// <summary>
        /// 退出课堂后清空课堂画面里各区域放入的控件，下一次进入课堂重新布局（大小和显示由布局设置）
        /// </summary>
        public static void initGrid(LiveClassWindow liveClassWindow)
        {
            // The order of this list does not matter; a grid not named here keeps its children.
            Grid[] grids = { liveClassWindow.baseWebContent, liveClassWindow.VdContent1, liveClassWindow.VdContent1Aux, liveClassWindow.VdContent2,
                liveClassWindow.VdContent3, liveClassWindow.VdContent4, liveClassWindow.VdContent5, liveClassWindow.VdContent6, liveClassWindow.VdContent7,
                liveClassWindow.VdContent7Aux, liveClassWindow.vdMainContent, liveClassWindow.vdMainContentFullScreenCtrl, liveClassWindow.vdMainContentClose,
                liveClassWindow.webMainContent };
            foreach (Grid grid in grids)
            {
                // vdMainContentFullScreenCtrl 里的课次名称 Label 留着
                for (int i = grid.Children.Count - 1; i >= 0; i--)
                {
                    // Any Label in any listed grid survives, not only the title label. The loop
                    // runs from the end so that RemoveAt does not shift a child not yet checked:
                    // with children [A, Label, B] it removes B at 2, keeps the Label at 1, then
                    // removes A at 0.
                    if (!(grid.Children[i] is Label))
                    {
                        grid.Children.RemoveAt(i);
                    }
                }
            }
        }
    }
}
