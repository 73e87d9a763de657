using System.Windows.Forms;

namespace import_questions_c
{
    public partial class OpertionControl : UserControl
    {
        private void StaticInit()
        {
        }
    }
}
