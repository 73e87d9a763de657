/*
 * Plain data holder pairing an integer ID with a name; Student links to it through its Class
 * property.
 */
namespace import_questions_c.util
{
    public class Class
    {
        private int iD;

        public int ID
        {
            get { return iD; }
            set { iD = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
